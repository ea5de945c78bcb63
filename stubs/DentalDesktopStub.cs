// Stand-in for the dental desktop application's web service (/DentalDesktop/WebService/<Verb>):
// a plain replacement that lets LinkDll run. It holds one client on this machine, the patients it
// is sent, and turns each CreateCase request into a scanned case with a small PNG snapshot when its
// status is asked. Calls without the right Basic authorization are refused. State is in memory.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public class DentalDesktopStub : StubServer
    {
        private const string Prefix = "/DentalDesktop/WebService/";

        private readonly string _authorization;
        private readonly string _clientId = Guid.NewGuid().ToString();
        private readonly Dictionary<string, JObject> _patients = new Dictionary<string, JObject>();
        private readonly Dictionary<string, JObject> _requests = new Dictionary<string, JObject>();
        private readonly List<JObject> _cases = new List<JObject>();
        private readonly Dictionary<string, byte[]> _snapshots = new Dictionary<string, byte[]>();

        /// <summary> False: requests stay pending, as when the client never answers </summary>
        public bool AnswersRequests { get; set; } = true;
        public string SelectedCaseId { get; private set; }
        public IReadOnlyDictionary<string, JObject> Patients { get { return _patients; } }

        public DentalDesktopStub(int port, string user, string password) : base(port)
        {
            _authorization = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(user + ":" + password));
        }

        protected override int Handle(HttpListenerRequest request, byte[] body, out JToken answer)
        {
            answer = null;
            if (request.Headers["Authorization"] != _authorization)
            {
                return 401;
            }
            if (!request.Url.AbsolutePath.StartsWith(Prefix))
            {
                return 404;
            }

            string verb = request.Url.AbsolutePath.Substring(Prefix.Length);
            if (verb == "GetAvailableClientList")
            {
                answer = new JArray(new JObject { ["Id"] = _clientId, ["HostName"] = Dns.GetHostName() });
                return 200;
            }

            JObject input = ParseBody(body);
            JObject found;
            switch (verb)
            {
                case "CreatePatient":
                    string patientId = (string)input["PatientId"];
                    if (string.IsNullOrWhiteSpace(patientId))
                    {
                        return 400;
                    }
                    _patients[patientId] = input;
                    answer = new JObject { ["Success"] = true };
                    return 200;
                case "RequestProcessPatient":
                    string requestId = (string)input["RequestId"];
                    if ((string)input["ClientId"] != _clientId || !_patients.ContainsKey((string)input["PatientId"] ?? string.Empty))
                    {
                        return 404;
                    }
                    if ((string)input["Process"] != "CreateCase" || string.IsNullOrEmpty(requestId) || _requests.ContainsKey(requestId))
                    {
                        return 400;
                    }
                    _requests[requestId] = new JObject { ["PatientId"] = input["PatientId"], ["Status"] = "Pending" };
                    answer = new JObject { ["Success"] = true };
                    return 200;
                case "GetRequestStatusById":
                    if (!_requests.TryGetValue((string)input["RequestId"] ?? string.Empty, out found))
                    {
                        return 404;
                    }
                    if (AnswersRequests && (string)found["Status"] == "Pending")
                    {
                        found["CaseId"] = ScanNewCase((string)found["PatientId"]);
                        found["Status"] = "Completed";
                    }
                    answer = new JObject { ["Status"] = found["Status"], ["CaseId"] = found["CaseId"] };
                    return 200;
                case "RemoveRequestById":
                    if (!_requests.Remove((string)input["RequestId"] ?? string.Empty))
                    {
                        return 404;
                    }
                    answer = new JObject { ["Success"] = true };
                    return 200;
                case "GetCasesForPatient":
                    string casePatientId = (string)input["PatientId"] ?? string.Empty;
                    if (!_patients.ContainsKey(casePatientId))
                    {
                        return 404;
                    }
                    answer = new JArray(_cases.Where(c => (string)c["PatientId"] == casePatientId));
                    return 200;
                case "GetAttachedImage":
                    byte[] snapshot;
                    if (!_snapshots.TryGetValue((string)input["CaseId"] ?? string.Empty, out snapshot))
                    {
                        return 404;
                    }
                    answer = new JObject { ["Image"] = Convert.ToBase64String(snapshot) };
                    return 200;
                case "SelectCase":
                    if ((string)input["ClientId"] != _clientId || !_snapshots.ContainsKey((string)input["CaseId"] ?? string.Empty))
                    {
                        return 404;
                    }
                    SelectedCaseId = (string)input["CaseId"];
                    answer = new JObject { ["Success"] = true };
                    return 200;
                default:
                    return 404;
            }
        }

        /// <summary> The client creates the case and scans it: a small PNG snapshot </summary>
        private string ScanNewCase(string patientId)
        {
            string caseId = Guid.NewGuid().ToString();
            long created = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
            _cases.Add(new JObject { ["CaseId"] = caseId, ["PatientId"] = patientId, ["CreateDateTime"] = created, ["State"] = "Scanned" });

            using (var bitmap = new Bitmap(8, 8))
            using (var graphics = Graphics.FromImage(bitmap))
            using (var png = new MemoryStream())
            {
                graphics.Clear(Color.FromArgb(caseId.GetHashCode() | unchecked((int)0xFF000000)));
                bitmap.Save(png, ImageFormat.Png);
                _snapshots[caseId] = png.ToArray();
            }
            return caseId;
        }
    }
}
