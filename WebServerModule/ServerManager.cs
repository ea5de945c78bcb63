using System;
using System.Configuration;
using System.Net.Http;
using System.Text;
using LogModule;
using Newtonsoft.Json.Linq;

namespace WebServerModule
{
    /// <summary>
    /// Calls to the image server. Its address comes from the application settings
    /// (OneServerIp, OneServerPort).
    /// </summary>
    public class ServerManager
    {
        private static readonly ServerManager _handle = new ServerManager();
        public static ServerManager Handle { get { return _handle; } }

        private readonly HttpClient _client = new HttpClient() { Timeout = TimeSpan.FromSeconds(30) };

        public string ServerIp { get; set; }
        public string ServerPort { get; set; }

        public ServerManager()
        {
            ServerIp = ConfigurationManager.AppSettings["OneServerIp"] ?? "127.0.0.1";
            ServerPort = ConfigurationManager.AppSettings["OneServerPort"] ?? "8080";
        }

        /// <summary>
        /// Asks the image server whether the password is the user's; true only on StatusCode 1.
        /// </summary>
        public bool CheckPassword(string password)
        {
            try
            {
                string uri = string.Format("http://{0}:{1}/oov/svc/native/1.0/user/json/check/password", ServerIp, ServerPort);
                var body = new JObject { ["Password"] = password }.ToString();
                using (var response = _client.PostAsync(uri, new StringContent(body, Encoding.UTF8, "application/json")).Result)
                {
                    JObject o = JObject.Parse(response.Content.ReadAsStringAsync().Result);
                    return (int?)o["StatusCode"] == 1;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return false;
            }
        }
    }
}
