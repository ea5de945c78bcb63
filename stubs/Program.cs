// Starts the stand-ins for the dental desktop's web service and the image server on loopback, for
// running LinkDll and its example on a machine without them.
using System;
using System.Threading;

namespace Stubs
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string[] credentials = args.Length == 4 ? args[2].Split(new[] { ':' }, 2) : null;
            if (credentials == null || credentials.Length != 2)
            {
                Console.Error.WriteLine("Usage: Stubs.exe <desktop port> <image server port> <desktop user>:<desktop password> <image server password>");
                return 2;
            }

            using (new DentalDesktopStub(int.Parse(args[0]), credentials[0], credentials[1]))
            using (new ImageServerStub(int.Parse(args[1]), args[3]))
            {
                Console.WriteLine("Dental desktop stand-in on http://127.0.0.1:{0}/, image server stand-in on http://127.0.0.1:{1}/", args[0], args[1]);
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
