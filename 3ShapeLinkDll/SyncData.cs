/*
 * Holds the patient, study and series values as public static fields and turns them into JSON text
 * for the image server. The patient and series bodies are built once by SetPatientData and
 * SetSeriesData and then kept, so each setter must run after its fields are filled and before the
 * matching Make call. The study body is built fresh from Created and Description on every call.
 */
using Newtonsoft.Json.Linq;

namespace _3ShapeLinkDll
{
    /// <summary>
    /// The values Sync sends to the image server, and the JSON bodies made from them.
    /// </summary>
    static class SyncData
    {
        public static long MilliSecondsSinceEpoch;
        public static string ChartID;
        public static string FirstName;
        public static string LastName;
        public static int Gender;

        public static long Created;
        public static string Description;

        public static string Alias;
        public static int Modality;
        public static string ModalitySubType;
        public static string InstanceUIDs;
        public static string UniqueID;

        private static JObject _patientData;
        private static JObject _seriesData;

        public static void SetPatientData()
        {
            // The field values go into the object now; changing ChartID or the other fields later
            // has no effect until SetPatientData runs again.
            _patientData = new JObject
            {
                ["ChartID"] = ChartID,
                ["FirstName"] = FirstName,
                ["LastName"] = LastName,
                ["Gender"] = Gender,
                ["BirthDate"] = MilliSecondsSinceEpoch
            };
        }

        public static void SetSeriesData()
        {
            _seriesData = new JObject
            {
                ["UniqueID"] = UniqueID,
                ["Alias"] = Alias,
                ["Modality"] = Modality,
                ["ModalitySubType"] = ModalitySubType,
                ["InstanceUIDs"] = InstanceUIDs
            };
        }

        public static string MakePatientJsonData()
        {
            // _patientData stays null until SetPatientData has run, and _seriesData likewise until
            // SetSeriesData has run.
            return _patientData.ToString();
        }

        public static string MakeStudyJsonData()
        {
            return new JObject { ["Created"] = Created, ["Description"] = Description }.ToString();
        }

        public static string MakeSeriesJsonData()
        {
            return _seriesData.ToString();
        }
    }
}
