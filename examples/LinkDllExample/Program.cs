/*
 * Runs LinkDll for one fixed patient: it creates the patient and a case, queries status and
 * snapshot info, then passes fields of the first returned case to SelectCase and ConvertFromEpoch.
 */
using System;
using _3ShapeLinkDll;
using Newtonsoft.Json.Linq;

namespace LinkDllExample
{
    /// <summary>
    /// The host program's part: run in the folder holding 3ShapeLinkConfig.ini, it builds a
    /// LinkDll and calls each public method once, printing what each returns.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            const string patientId = "P0001";
            // The status query starts one minute before now, formatted as year-month-day
            // hours:minutes:seconds.
            string procDateTime = DateTime.Now.AddMinutes(-1).ToString("yyyy-MM-dd HH:mm:ss");
            var link = new LinkDll();

            Console.WriteLine("CreatePatient: " + link.CreatePatient(patientId, "Jane", "Doe", "1980-02-03"));
            Console.WriteLine("CreateCase: " + link.CreateCase(patientId, "Jane", "Doe", "1980-02-03", 1));
            Console.WriteLine("CheckCaseStatus: " + link.CheckCaseStatus("", procDateTime));
            Console.WriteLine("GetSanpshotInfo: " + link.GetSanpshotInfo());

            string caseInformation = link.GetCaseInformation(patientId);
            Console.WriteLine("GetCaseInformation: " + caseInformation);
            // The case information must parse as a JSON array with at least one element, or the
            // [0] index throws.
            JToken firstCase = JArray.Parse(caseInformation)[0];
            link.SelectCase((string)firstCase["CaseId"]);
            Console.WriteLine("SelectCase: done");
            Console.WriteLine("ConvertFromEpoch: " + link.ConvertFromEpoch((long)firstCase["CreateDateTime"]));
            Console.WriteLine("GetAllPatient: " + link.GetAllPatient());
        }
    }
}
