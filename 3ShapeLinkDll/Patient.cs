using Newtonsoft.Json.Linq;

namespace _3ShapeLinkDll
{
    /// <summary>
    /// The patient of the current case. UniqueId is the patient's uid on the image server.
    /// </summary>
    static class Patient
    {
        public static string PatientId { get; set; }
        public static string ChartId { get; set; }
        public static string FirstName { get; set; }
        public static string LastName { get; set; }
        public static string DateOfBirth { get; set; }
        /// <summary> Male : 2, Female : 1, Unknown : 3 </summary>
        public static int Gender { get; set; }
        public static string UniqueId { get; set; }

        /// <summary>
        /// Creates the patient on the dental desktop, or updates the one with the same id.
        /// </summary>
        public static bool AddPatient()
        {
            JObject answer = JObject.Parse(Common.CallDesktop("CreatePatient", new JObject
            {
                ["PatientId"] = PatientId,
                ["FirstName"] = FirstName,
                ["LastName"] = LastName,
                ["DateOfBirth"] = DateOfBirth,
                ["Gender"] = Gender
            }));

            return (bool)answer["Success"];
        }
    }
}
