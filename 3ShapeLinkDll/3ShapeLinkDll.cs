using log4net;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;
using System.Xml;
using System.Windows.Forms;
using System.Net.NetworkInformation;

namespace _3ShapeLinkDll
{
    /// <summary>
    /// Class implementing interface of <see cref="_3ShapeLinkDll" />
    /// </summary>
    public class LinkDll
    {

        /// <summary>
        /// It is initialized when an account connects with 3shape.
        /// </summary>
        static public string Authorization { get; set; }

        /// <summary>
        /// The setting host name of 3shape Dental Desktop.
        /// </summary>
        static public string HostName { get; set; }
        /// <summary>
        /// The IP of the setting for connection.
        /// </summary>
        static public string HostIp { get; set; }
        /// <summary>
        /// The port of the setting for connection.
        /// </summary>
        static public string Port { get; set; }
        /// <summary>
        /// Set the user name to connect with 3shape.
        /// </summary>
        static public string User { get; set; }
        /// <summary>
        /// Set the password to connect with 3shape.
        /// </summary>
        static public string Password { get; set; }

        static public string Thumbprint { get; set; }
        static public string ClientId { get; set; }
        static public string RequestId { get; set; }
        static public string UniqueId { get; set; }
        static public string OneServerIp { get; set; }
        static public string OneserverPort { get; set; }
        static public int RequestPeriod { get; set; }
        static public string ImageRepositoryDir { get; set; }
        public static ILog log;

        private string _startupPath = "";
        private XmlDocument _xmlConfig = new XmlDocument();
        private string _configFileName = "";

        /// <summary>
        /// loads the configuration file to interwork with 3shape after the execution client is executed.
        /// </summary>
        private void Config_Load()
        {
            // Any failure while reading the configuration, such as a missing node, a missing file
            // or a non-numeric value, is only logged, so the remaining static settings keep
            // whatever values they held before.
            try
            {
                log.Info("Dll Initialize!!!!");
                string filePath = _startupPath + "\\" + _configFileName;
                _xmlConfig.Load(filePath);

                // SelectSingleNode returns null for an absent path, so a missing element throws
                // here and ends the whole load rather than leaving just this one value empty.
                HostName = _xmlConfig.SelectSingleNode("config/_3shape_dental_desktop/hostname").InnerText;
                if (HostName == string.Empty)
                {
                    HostName = System.Net.Dns.GetHostName();
                }
                HostIp = _xmlConfig.SelectSingleNode("config/_3shape_dental_desktop/ip").InnerText;
                Port = _xmlConfig.SelectSingleNode("config/_3shape_dental_desktop/port").InnerText;
                User = _xmlConfig.SelectSingleNode("config/_3shape_dental_desktop/userid").InnerText;
                Password = _xmlConfig.SelectSingleNode("config/_3shape_dental_desktop/password").InnerText;
                Authorization = _xmlConfig.SelectSingleNode("config/_3shape_dental_desktop/autho_code").InnerText;

                if (Authorization == string.Empty)
                {
                    // When no authorization code is configured, it is built as Base64 of
                    // "user:password" in ASCII; for example "a:b" gives "YTpi".
                    Authorization = Convert.ToBase64String(ASCIIEncoding.ASCII.GetBytes(User + ":" + Password));
                }

                OneServerIp = _xmlConfig.SelectSingleNode("config/oneserver/ip").InnerText;
                OneserverPort = _xmlConfig.SelectSingleNode("config/oneserver/port").InnerText;
                // Modality is parsed as an integer, so a non-numeric or empty value throws and
                // skips every setting after it.
                Sync.Modality = int.Parse(_xmlConfig.SelectSingleNode("config/oneserver/modality").InnerText);
                Sync.ModalitySubType = _xmlConfig.SelectSingleNode("config/oneserver/modalitysubtype").InnerText;
                RequestPeriod = int.Parse(_xmlConfig.SelectSingleNode("config/environment/request_period").InnerText);
                ImageRepositoryDir = _xmlConfig.SelectSingleNode("config/environment/repository").InnerText;

                // This call is expected to fill ClientId; an empty ClientId afterwards is treated
                // as the scanning application not running.
                Common.GetAvailableClientList();
                if (string.IsNullOrWhiteSpace(ClientId))
                {
                    log.Error("SDD App. is not running.");
                    MessageBox.Show("3SDD App. is not running. Please check and try again.");
                }
            }
            catch (Exception e)
            {
                log.Error(e);
            }
        }

        /// <summary>
        /// Reads the same settings as Config_Load, but from an INI file in the current working
        /// directory rather than the XML file beside the executable.
        /// </summary>
        private void LoadIni() {
            try
            {
                log.Info("Dll Initialize!!!!");
                string iniFileName = "3ShapeLinkConfig.ini";
                // The path is built from Environment.CurrentDirectory, which can differ from
                // Application.StartupPath when the host process is started from elsewhere.
                FileManager.FileName = string.Format("{0}\\{1}", Environment.CurrentDirectory, iniFileName);

                HostName = FileManager.GetValueString("3DD_HOST", "HOSTNAME", "");
                if (HostName == string.Empty)
                {
                    HostName = System.Net.Dns.GetHostName();
                }
                HostIp = FileManager.GetValueString("3DD_HOST", "IP", "");
                Port = FileManager.GetValueString("3DD_HOST", "PORT", "");
                User = FileManager.GetValueString("3DD_HOST", "USER", "");
                Password = FileManager.GetValueString("3DD_HOST", "PASSWORD", "");
                Authorization = FileManager.GetValueString("3DD_HOST", "AUTHO_CODE", "");

                if (Authorization == string.Empty)
                {
                    Authorization = Convert.ToBase64String(ASCIIEncoding.ASCII.GetBytes(User + ":" + Password));
                }

                OneServerIp = FileManager.GetValueString("OneServer", "IP", "");
                OneserverPort = FileManager.GetValueString("OneServer", "PORT", "");
                Sync.Modality = int.Parse(FileManager.GetValueString("OneServer", "MODALITY", "0"));
                Sync.ModalitySubType = FileManager.GetValueString("OneServer", "MODALITYSUBTYPE", "");
                // A missing REQUEST_PERIOD falls back to "0", which parses to 0.
                RequestPeriod = int.Parse(FileManager.GetValueString("ENVIRONMENT", "REQUEST_PERIOD", "0"));
                ImageRepositoryDir = FileManager.GetValueString("ENVIRONMENT", "IMAGE_REPOSITORY", "");

                Common.GetAvailableClientList();
                if (string.IsNullOrWhiteSpace(ClientId))
                {
                    log.Error("SDD App. is not running.");
                    MessageBox.Show("3SDD App. is not running. Please check and try again.");
                }
            }
            catch (Exception e)
            {
                log.Error(e);
            }
        }


        /// <summary>
        /// LinkDll constructor
        /// </summary>
        public LinkDll()
        {
            // Logging is configured before anything else because LoadIni and every later call
            // write through the static log field.
            log4net.Config.XmlConfigurator.Configure(new FileInfo("log4mgmt.xml"));
            log = LogManager.GetLogger("3ShapeLink");
            if (log.IsDebugEnabled)
            {
                log.Debug(this.ToString() + " Dll Start!!");
            }

            _startupPath = Application.StartupPath;
            _configFileName = Path.GetFileNameWithoutExtension(Application.ExecutablePath) + ".Config.xml";
            // Settings are loaded into static properties, so every LinkDll instance shares them
            // and the last construction wins.
            LoadIni();
        }

        /// <summary>
        /// 1) Register to excute the 3shape interlock function.
        ///
        /// 2) Register a new patient.
        /// <param name="patientId">Patient Id (=PID)</param>
        /// <param name="firstName">Patient FirstName</param>
        /// <param name="lastName">Patient LastName</param>
        /// <param name="dateOfBirth">Patient DateOfBirth</param>
        /// </summary>
        /// <returns> registration result </returns>
        public bool CreatePatient(string patientId, string firstName, string lastName, string dateOfBirth)
        {
            try
            {
                // ChartId is set to the same value as PatientId; the server lookup and
                // registration use ChartId.
                Patient.PatientId = patientId;
                Patient.ChartId = patientId;

                // When only a first name is given, it is stored as the last name and the first
                // name is left empty.
                if (string.IsNullOrWhiteSpace(lastName) && !string.IsNullOrWhiteSpace(firstName))
                {
                    //환자 이름이 1글자인 경우
                    Patient.FirstName = string.Empty;
                    Patient.LastName = firstName;
                }
                else
                {
                    Patient.FirstName = firstName;
                    Patient.LastName = lastName;
                }

                Patient.DateOfBirth = dateOfBirth;

                return Patient.AddPatient();
            }
            catch (Exception e)
            {
                log.Error(e);
            }

            return false;
        }

        /// <summary>
        /// generate unique id
        /// </summary>
        /// <returns> unique id </returns>
        private static string GenerateUUID()
        {
            string requestID = Guid.NewGuid().ToString();
            Console.WriteLine("Request ID : " + requestID);

            return requestID;
        }

        /// <summary>
        /// Register a new case id.
        /// </summary>
        /// <param name="patientId">Patient Id (=PID)</param>
        /// <param name="firstName">Patient FirstName</param>
        /// <param name="lastName">Patient LastName</param>
        /// <param name="dateOfBirth">Patient DateOfBirth</param>
        /// <param name="gender">Patient Gender(Male : 2, Female : 1, Unknown : 3 )</param>
        /// <returns> registration result </returns>
        public bool CreateCase(string patientId, string firstName, string lastName, string dateOfBirth, int gender, string uniqueId = "")
        {
            bool bRet = false;

            try
            {
                // ClientId is only filled during construction, so this check fails until a new
                // LinkDll is created once the scanning application is running.
                if (string.IsNullOrWhiteSpace(ClientId))
                {
                    log.Error("SDD App. is not running.");
                    MessageBox.Show("3SDD App. is not running. Please check and try again.");
                    return false;
                }

                log.Info("Request to create a case!!!!");

                // A new request id is generated for every case; Case.CreateCase and
                // Case.RemoveRequestById read it through the static RequestId.
                RequestId = GenerateUUID();
                UniqueId = uniqueId;

                Patient.Gender = gender;
                if (CreatePatient(patientId, firstName, lastName, dateOfBirth))
                {
                    if (!Case.CreateCase())
                    {
                        //3Shape에서 응답이 오지 않는 경우.
                        Case.RemoveRequestById();
                        return bRet;
                    }

                    // The pending request is removed on both the success and the no-response
                    // paths.
                    Case.RemoveRequestById();
                    bRet = true;
                }
            }
            catch (Exception e)
            {
                log.Warn(e);
            }

            return bRet;
        }
        /// <summary>
        /// procDateTime must be parseable by Convert.ToDateTime under the current culture;
        /// otherwise a FormatException is thrown to the caller, because this overload has no try
        /// block.
        /// </summary>
        public bool CheckCaseStatus(string uniqueId, string procDateTime)
        {
            log.Info(uniqueId + "     " + procDateTime);
            UniqueId = uniqueId;

            Case.procDateTime = Convert.ToDateTime(procDateTime);

            return CheckCaseStatus();
        }
        /// <summary>
        /// To interlock with OneQU, registers patient, study, series and instance necessary in order.
        /// Returns true if checking in the registered case id in interlock DB is succeed.
        /// </summary>
        public bool CheckCaseStatus()
        {
            bool bRet = false;

            try
            {
                if (Case.CheckCase())
                {
                    // A supplied UniqueId is used as it is. Without one, the patient is looked up
                    // by chart id and registered only when the image server does not hold it.
                    Patient.UniqueId = UniqueId;
                    if (string.IsNullOrWhiteSpace(UniqueId) && !Sync.oov_GetPatientUsingChartId() && !Sync.oov_RegistPatient())
                    {
                        return bRet;
                    }

                    // The four steps run in order and stop at the first failure, because each step
                    // needs the id returned by the one before: study uid, then series uid, then
                    // instance uid.
                    if (Sync.oov_RegistStudy() && Sync.oov_RegistSeries() && Sync.oov_RegistInstance() && Sync.oov_ModifySeries())
                    {
                        bRet = true;
                    }
                }
            }
            catch (Exception e)
            {
                log.Warn(e);
            }

            return bRet;
        }

        /// <summary>
        /// Returns the snapshot path imported from 3SDD.
        /// </summary>
        /// <returns>Returns of Snapshot path</returns>
        public string GetSanpshotInfo()
        {
            return Case.SnapshotFilePath;
        }

        /// <summary>
        /// The registered patient's case id information are returned.
        /// <param name="patientId">Patient Id (=PID)</param>
        /// </summary>
        public string GetCaseInformation(string patientId)
        {
            // Case.GetCaseInformation reads the patient through the static Patient.PatientId, so
            // calls made in parallel can overwrite each other.
            Patient.PatientId = patientId;
            return Case.GetCaseInformation();
        }

        /// <summary>
        /// select a case
        /// <param name="caseId">Case Id</param>
        /// </summary>
        public void SelectCase(string caseId)
        {
            Case.CaseId = caseId;
            try
            {
                Case.SelectCase();
            }
            catch (Exception e)
            {
                log.Warn(e);
            }
        }

        public string GetAllPatient()
        {
            return Sync.oov_GetAllPatient();
        }

        public string ConvertFromEpoch(long epoch)
        {
            // The epoch value is converted from UTC to local time before formatting, so the date
            // shown can differ by one day from the UTC date.
            DateTime caseDateTime = Common.FromQtMSSinceEpochUtc(epoch).ToLocalTime();
            // Custom format "MM/dd/yyyy"; a '/' in a custom format is replaced by the current
            // culture's date separator.
            return caseDateTime.ToString("MM/dd/yyyy");       
        }
    }//Class LinkDll
}//namespace _3ShapeLinkDll
