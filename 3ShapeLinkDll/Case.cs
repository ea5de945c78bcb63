using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace _3ShapeLinkDll
{
    /// <summary>
    /// The case of the current patient on the dental desktop.
    /// </summary>
    static class Case
    {
        /// <summary> How many times a request's status is asked before it counts as unanswered </summary>
        private const int MaxStatusPolls = 30;

        public static string CaseId { get; set; }
        /// <summary> Only a case created at or after this time is taken by CheckCase </summary>
        public static DateTime procDateTime { get; set; }
        /// <summary> Milliseconds since 1970 UTC; also the snapshot's file name </summary>
        public static long CaseCreateDateTime { get; set; }
        public static string SnapshotFilePath { get; set; }

        /// <summary>
        /// Asks the desktop client to create a case for the patient, then polls the request every
        /// RequestPeriod ms until it is done. False when it fails or never answers.
        /// </summary>
        public static bool CreateCase()
        {
            Common.CallDesktop("RequestProcessPatient", new JObject
            {
                ["ClientId"] = LinkDll.ClientId,
                ["RequestId"] = LinkDll.RequestId,
                ["PatientId"] = Patient.PatientId,
                ["Process"] = "CreateCase"
            });

            for (int i = 0; i < MaxStatusPolls; i++)
            {
                Thread.Sleep(LinkDll.RequestPeriod);
                JObject status = JObject.Parse(Common.CallDesktop("GetRequestStatusById", new JObject { ["RequestId"] = LinkDll.RequestId }));
                switch ((string)status["Status"])
                {
                    case "Completed":
                        CaseId = (string)status["CaseId"];
                        return true;
                    case "Failed":
                        return false;
                }
            }

            LinkDll.log.Warn("No answer to request " + LinkDll.RequestId);
            return false;
        }

        public static void RemoveRequestById()
        {
            try
            {
                Common.CallDesktop("RemoveRequestById", new JObject { ["RequestId"] = LinkDll.RequestId });
            }
            catch (Exception e)
            {
                LinkDll.log.Error(e);
            }
        }

        /// <summary>
        /// Finds the patient's newest scanned case created at or after procDateTime and saves its
        /// snapshot as {ImageRepositoryDir}\{PatientId}\{CaseCreateDateTime}.png.
        /// </summary>
        public static bool CheckCase()
        {
            long since = Common.ToQtMSSinceEpochUtc(procDateTime.ToUniversalTime());
            JToken scanned = JArray.Parse(GetCaseInformation())
                .Where(c => (string)c["State"] == "Scanned" && (long)c["CreateDateTime"] >= since)
                .OrderBy(c => (long)c["CreateDateTime"])
                .LastOrDefault();
            if (scanned == null)
            {
                return false;
            }

            CaseId = (string)scanned["CaseId"];
            CaseCreateDateTime = (long)scanned["CreateDateTime"];
            JObject image = JObject.Parse(Common.CallDesktop("GetAttachedImage", new JObject { ["CaseId"] = CaseId }));

            Directory.CreateDirectory(Path.Combine(LinkDll.ImageRepositoryDir, Patient.PatientId));
            string filePath = string.Format("{0}\\{1}\\{2}.png", LinkDll.ImageRepositoryDir, Patient.PatientId, CaseCreateDateTime);
            File.WriteAllBytes(filePath, Convert.FromBase64String((string)image["Image"]));
            SnapshotFilePath = filePath;

            return true;
        }

        /// <summary>
        /// The patient's cases as the desktop returns them (a JSON list), or an empty string when
        /// the desktop refuses.
        /// </summary>
        public static string GetCaseInformation()
        {
            try
            {
                return Common.CallDesktop("GetCasesForPatient", new JObject { ["PatientId"] = Patient.PatientId });
            }
            catch (Exception e)
            {
                LinkDll.log.Error(e);
                return string.Empty;
            }
        }

        /// <summary> Opens the case in the desktop client </summary>
        public static void SelectCase()
        {
            Common.CallDesktop("SelectCase", new JObject { ["ClientId"] = LinkDll.ClientId, ["CaseId"] = CaseId });
        }
    }
}
