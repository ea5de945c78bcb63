using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace _3ShapeLinkDll
{
    static class Common
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Asks the dental desktop for its clients and keeps the id of the one running on
        /// LinkDll.HostName in LinkDll.ClientId, which stays empty when there is none.
        /// </summary>
        public static void GetAvailableClientList()
        {
            LinkDll.ClientId = string.Empty;
            JArray clients = JArray.Parse(CallDesktop("GetAvailableClientList", null));
            JToken client = clients.FirstOrDefault(c => string.Equals((string)c["HostName"], LinkDll.HostName, StringComparison.OrdinalIgnoreCase));
            if (client != null)
            {
                LinkDll.ClientId = (string)client["Id"];
            }
        }

        /// <summary> Milliseconds since 1970-01-01 UTC </summary>
        public static long ToQtMSSinceEpochUtc(DateTime dateTime)
        {
            return (long)(dateTime - Epoch).TotalMilliseconds;
        }

        public static DateTime FromQtMSSinceEpochUtc(long milliseconds)
        {
            return Epoch.AddMilliseconds(milliseconds);
        }

        /// <summary>
        /// Calls one verb of the dental desktop's web service: a GET without a body, else a POST of
        /// the body as JSON. Returns the answer's text; a refused call throws a WebException.
        /// </summary>
        public static string CallDesktop(string verb, JObject body)
        {
            string uri = string.Format("http://{0}:{1}/DentalDesktop/WebService/{2}", LinkDll.HostIp, LinkDll.Port, verb);
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            request.Headers.Add("Authorization", "Basic " + LinkDll.Authorization);
            request.ContentType = "application/json";
            request.Method = body == null ? "GET" : "POST";
            request.Timeout = 30000;

            if (body != null)
            {
                byte[] byteArray = Encoding.UTF8.GetBytes(body.ToString());
                using (Stream sendStream = request.GetRequestStream())
                {
                    sendStream.Write(byteArray, 0, byteArray.Length);
                }
            }

            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
