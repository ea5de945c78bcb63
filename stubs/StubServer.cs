// Stand-in support: the small HTTP listener both stand-ins (the dental desktop's web service and
// the image server) run on, bound to a loopback port. Not part of the product.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    /// <summary>
    /// Serves loopback HTTP requests one at a time on a background thread: each body is read whole,
    /// passed to Handle while holding _lock, and answered as JSON; a thrown exception becomes
    /// status 400 with its message under Error, and Dispose stops the loop.
    /// </summary>
    public abstract class StubServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Thread _thread;
        protected readonly object _lock = new object();

        public int Port { get; }

        protected StubServer(int port)
        {
            Port = port;
            _listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            _listener.Start();
            _thread = new Thread(Serve) { IsBackground = true };
            _thread.Start();
        }

        /// <summary> Answers one request: the status code and the JSON answer, or null for none </summary>
        protected abstract int Handle(HttpListenerRequest request, byte[] body, out JToken answer);

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                int status;
                JToken answer;
                try
                {
                    byte[] body;
                    using (var buffer = new MemoryStream())
                    {
                        context.Request.InputStream.CopyTo(buffer);
                        body = buffer.ToArray();
                    }
                    lock (_lock)
                    {
                        status = Handle(context.Request, body, out answer);
                    }
                }
                catch (Exception ex)
                {
                    status = 400;
                    answer = new JObject { ["Error"] = ex.Message };
                }

                byte[] bytes = Encoding.UTF8.GetBytes(answer == null ? string.Empty : answer.ToString());
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        protected static JObject ParseBody(byte[] body)
        {
            return JObject.Parse(Encoding.UTF8.GetString(body));
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
