// Stand-in for the image server's /oov/svc/native/1.0/... endpoints that LinkDll's Sync and
// WebServerModule's ServerManager call: a small working replacement holding patients, studies,
// series and uploaded instances in memory, with real uids and checks. Answers carry StatusCode 1
// on success and another code on bad input or unknown uids.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Numerics;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public class ImageServerStub : StubServer
    {
        private const string Prefix = "/oov/svc/native/1.0/";
        private const int Success = 1;
        private const int Refused = 2;
        private const int Duplicated = 30000;

        private readonly string _password;
        private readonly Dictionary<string, JObject> _patients = new Dictionary<string, JObject>();
        private readonly Dictionary<string, JObject> _studies = new Dictionary<string, JObject>();
        private readonly Dictionary<string, JObject> _series = new Dictionary<string, JObject>();
        private readonly Dictionary<string, byte[]> _instances = new Dictionary<string, byte[]>();

        public IReadOnlyDictionary<string, JObject> Patients { get { return _patients; } }
        public IReadOnlyDictionary<string, JObject> Series { get { return _series; } }
        public IReadOnlyDictionary<string, byte[]> Instances { get { return _instances; } }

        public ImageServerStub(int port, string password) : base(port)
        {
            _password = password;
        }

        protected override int Handle(HttpListenerRequest request, byte[] body, out JToken answer)
        {
            answer = null;
            string path = request.Url.AbsolutePath;
            if (!path.StartsWith(Prefix))
            {
                return 404;
            }
            path = path.Substring(Prefix.Length);
            string chartId = request.QueryString["param"];

            if (path == "patient/json/search/all")
            {
                answer = new JObject { ["StatusCode"] = Success, ["Result"] = new JArray(_patients.Values) };
            }
            else if (path == "patient/json/check/duplicated/chart/id")
            {
                answer = Status(FindByChartId(chartId) != null ? Duplicated : Success);
            }
            else if (path == "patient/json/search/chart/id")
            {
                JObject patient = FindByChartId(chartId);
                answer = new JObject { ["StatusCode"] = patient != null ? Success : Refused, ["Result"] = patient ?? new JObject { ["UniqueID"] = string.Empty } };
            }
            else if (path == "patient/json/register")
            {
                answer = RegisterPatient(ParseBody(body));
            }
            else if (path.StartsWith("study/json/register/patient/uid/"))
            {
                string patientUid = path.Substring("study/json/register/patient/uid/".Length);
                answer = _patients.ContainsKey(patientUid) ? Register(_studies, ParseBody(body), "PatientUID", patientUid) : Status(Refused);
            }
            else if (path.StartsWith("series/json/register/study/uid/"))
            {
                string studyUid = path.Substring("series/json/register/study/uid/".Length);
                answer = _studies.ContainsKey(studyUid) ? Register(_series, ParseBody(body), "StudyUID", studyUid) : Status(Refused);
            }
            else if (path.StartsWith("upload_instance/instance/uid/"))
            {
                string instanceUid = path.Substring("upload_instance/instance/uid/".Length);
                int dot = instanceUid.LastIndexOf('.');
                bool accepted = dot > 0 && _series.ContainsKey(instanceUid.Substring(0, dot)) && body.Length > 0;
                if (accepted)
                {
                    _instances[instanceUid] = body;
                }
                answer = new JObject { ["Status"] = Status(accepted ? Success : Refused) };
            }
            else if (path == "series/json/modify/updated_info_and_uploaded_instances")
            {
                answer = ModifySeries(ParseBody(body));
            }
            else if (path == "user/json/check/password")
            {
                answer = Status((string)ParseBody(body)["Password"] == _password ? Success : Refused);
            }
            else
            {
                return 404;
            }
            return 200;
        }

        private JObject FindByChartId(string chartId)
        {
            return _patients.Values.FirstOrDefault(p => (string)p["ChartID"] == chartId);
        }

        private JObject RegisterPatient(JObject patient)
        {
            if (string.IsNullOrWhiteSpace((string)patient["ChartID"]) || string.IsNullOrWhiteSpace((string)patient["LastName"]))
            {
                return Status(Refused);
            }
            if (FindByChartId((string)patient["ChartID"]) != null)
            {
                return Status(Duplicated);
            }
            return Register(_patients, patient, null, null);
        }

        private JObject ModifySeries(JObject series)
        {
            JObject stored;
            if (!_series.TryGetValue((string)series["UniqueID"] ?? string.Empty, out stored))
            {
                return Status(Refused);
            }
            var instanceUids = XElement.Parse((string)series["InstanceUIDs"]).Elements("instance").Select(i => (string)i.Attribute("value")).ToList();
            if (instanceUids.Count == 0 || instanceUids.Any(uid => !_instances.ContainsKey(uid)))
            {
                return Status(Refused);
            }
            foreach (var property in series.Properties())
            {
                stored[property.Name] = property.Value;
            }
            return Status(Success);
        }

        /// <summary> Stores the item under a new uid, linked to its parent, and answers the uid </summary>
        private static JObject Register(Dictionary<string, JObject> items, JObject item, string parentKey, string parentUid)
        {
            string uid = "2.25." + new BigInteger(Guid.NewGuid().ToByteArray().Concat(new byte[] { 0 }).ToArray());
            item["UniqueID"] = uid;
            if (parentKey != null)
            {
                item[parentKey] = parentUid;
            }
            items[uid] = item;
            JObject answer = Status(Success);
            answer["Description"] = uid;
            return answer;
        }

        private static JObject Status(int statusCode)
        {
            return new JObject { ["StatusCode"] = statusCode, ["Description"] = string.Empty };
        }
    }
}
