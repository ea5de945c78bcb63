/*
 * Registers a finished case with the image server over its HTTP JSON service, one step at a time:
 * get or create the patient uid, create a study under it, create a series under the study, upload
 * one PNG as the series' instance, then update the series to list that instance. The steps hand
 * results to each other through shared static state: Patient.UniqueId, StudyId and SeriesId, plus
 * the static SyncData fields each step fills before building its JSON body. The calls therefore
 * only work in that order. A step that fails leaves the earlier server records in place. The
 * server address comes from LinkDll.OneServerIp and LinkDll.OneserverPort.
 */
using log4net;
using log4net.Config;
using log4net.Appender;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Net;
using System.Threading;

using static _3ShapeLinkDll.SyncData;
using System.Xml;
using System.Linq.Expressions;
using System.Net.Sockets;

namespace _3ShapeLinkDll
{
    /// <summary>
    /// Enum that manages the supported file types.
    /// </summary>
    public enum Modality
    {
        /// <summary>
        /// Each member is a distinct single bit, so values can be combined with bitwise OR and
        /// still be told apart, e.g. CT | Pano = 0x01 | 0x02 = 0x03.
        /// </summary>
        Unknown = 0x00,
        CT = 0x01,    //(1 << 0),
        Pano = 0x02,    //(1 << 1),
        Ceph = 0x04,    //(1 << 2),
        IO_Xray = 0x08, //(1 << 3),
        IO_Camera = 0x10,   //(1 << 4),
        External_Camera = 0x20, //(1 << 5),
        Etc = 0x40, //(1 << 6),
        Stl = 0x80, //(1 << 7),
        Zip = 0x100, //(1 << 8),
        Case = 0x200, //(1 << 9),
        Prj = 0x400, //(1 << 10),
        Upper = 0x800, //(1 << 11),
        Lower = 0x1000 //(1 << 12)
    };

    class Sync
    {
        /// <summary>
        /// Raw modality number loaded from configuration and copied into SyncData.Modality when a
        /// series is registered. Inside Sync this field's name hides the Modality enum, so the enum
        /// has to be written with its namespace there.
        /// </summary>
        public static int Modality;
        /// <summary>
        /// Copied into SyncData.ModalitySubType together with Modality when the series is built.
        /// </summary>
        public static string ModalitySubType = string.Empty;
        /// <summary>
        /// Study uid returned by oov_RegistStudy; oov_RegistSeries puts it in its request path.
        /// </summary>
        public static string StudyId { get; set; }
        /// <summary>
        /// Series uid returned by oov_RegistSeries; oov_RegistInstance and oov_ModifySeries both
        /// derive the instance uid from it.
        /// </summary>
        public static string SeriesId { get; set; }

        /// <summary>
        /// Retrieve the patient list.
        /// </summary>
        /// <returns>Returns of the patient list</returns>

        public static string oov_GetAllPatient()
        {
            string responseText = string.Empty;
            // No query parameters, so nothing needs escaping here.
            string uri = string.Format("http://{0}:{1}/oov/svc/native/1.0/patient/json/search/all", LinkDll.OneServerIp, LinkDll.OneserverPort);
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            request.ContentType = "application/json";
            request.Method = "GET";
            // 30000 ms is 30 seconds. Past that GetResponse throws a WebException, and with no
            // catch in this method it reaches the caller.
            request.Timeout = 30000;
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                Console.WriteLine(response.StatusCode);
                Stream dataStream = response.GetResponseStream();
                using (StreamReader reader = new StreamReader(dataStream))
                {
                    responseText = reader.ReadToEnd();

                    response.Close();
                    dataStream.Close();
                }
            }
            // The JSON text is returned unparsed; callers interpret it themselves.
            return responseText;
        }

        /// <summary>
        /// Check whether the patient is registered through PatientID.
        /// </summary>
        /// <returns>Returns that the patient registration is successful</returns>

        public static bool oov_RegisteredPatient()
        {
            string responseText = string.Empty;

            // The chart id is escaped so characters such as spaces or '&' stay inside the query
            // value, e.g. "A 1&2" becomes "A%201%262".
            string uri = string.Format("http://{0}:{1}/oov/svc/native/1.0/patient/json/check/duplicated/chart/id?param={2}", LinkDll.OneServerIp, LinkDll.OneserverPort, Uri.EscapeDataString(Patient.ChartId));
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            request.ContentType = "application/json";
            request.Method = "GET";
            request.Timeout = 30000;
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                Console.WriteLine(response.StatusCode);
                Stream dataStream = response.GetResponseStream();
                using (StreamReader reader = new StreamReader(dataStream))
                {
                    responseText = reader.ReadToEnd();

                    response.Close();
                    dataStream.Close();
                }
            }
            JObject o = JObject.Parse(responseText);

            // Only a StatusCode of exactly 30000 gives true; any other code gives false. A missing
            // or non-numeric StatusCode throws, and with no catch here the exception reaches the
            // caller.
            if (int.Parse(o["StatusCode"].ToString()) != 30000)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// True when the image server holds a patient with Patient.ChartId; its uid is then kept in
        /// Patient.UniqueId.
        /// </summary>
        public static bool oov_GetPatientUsingChartId()
        {
            LinkDll.log.Info("등록된 환자정보 조회");
            try
            {
                string responseText = string.Empty;

                string uri = string.Format("http://{0}:{1}/oov/svc/native/1.0/patient/json/search/chart/id?param={2}", LinkDll.OneServerIp, LinkDll.OneserverPort, Uri.EscapeDataString(Patient.ChartId));
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                request.ContentType = "application/json";
                request.Method = "GET";
                request.Timeout = 30000;
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    Console.WriteLine(response.StatusCode);
                    Stream dataStream = response.GetResponseStream();
                    using (StreamReader reader = new StreamReader(dataStream))
                    {
                        responseText = reader.ReadToEnd();

                        response.Close();
                        dataStream.Close();
                    }
                }
                JObject o = JObject.Parse(responseText);

                // If the response has no Result object, indexing it below throws; the catch turns
                // that into false.
                JToken results = o["Result"];

                // An empty or blank UniqueID means no match, and Patient.UniqueId is left as it
                // was.
                if (string.IsNullOrWhiteSpace(results["UniqueID"].ToString()))
                {
                    return false;
                }

                // oov_RegistStudy later uses this uid in its request path.
                Patient.UniqueId = results["UniqueID"].ToString();
                return true;
            }
            catch (Exception e)
            {
                LinkDll.log.Error(e);
            }
            return false;
        }

        /// <summary>
        /// Transmit patient information to Oneserver.
        /// </summary>
        /// <returns>Returns that patient information has been transmitted</returns>

        public static bool oov_RegistPatient()
        {
            try
            {
                string responseText = string.Empty;

                string uri = string.Format("http://{0}:{1}/oov/svc/native/1.0/patient/json/register", LinkDll.OneServerIp, LinkDll.OneserverPort);
                LinkDll.log.Info("URL : " + uri);
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                request.ContentType = "application/json";
                request.Method = "POST";
                request.Timeout = 30000;

                // The date of birth is parsed with the current culture. Text that cannot be parsed
                // throws, which the catch turns into false before any request is sent. The date is
                // then converted to UTC and then to milliseconds since the epoch.
                DateTime dt = Convert.ToDateTime(Patient.DateOfBirth);
                SyncData.MilliSecondsSinceEpoch = Common.ToQtMSSinceEpochUtc(dt.ToUniversalTime());
                SyncData.ChartID = Patient.ChartId;
                SyncData.FirstName = Patient.FirstName;
                SyncData.LastName = Patient.LastName;
                SyncData.Gender = Patient.Gender;

                // Runs after the static SyncData fields are filled and before the patient JSON is
                // built from them.
                SyncData.SetPatientData();

                string patientJson = SyncData.MakePatientJsonData();

                //register patient
                byte[] byteArray = Encoding.UTF8.GetBytes(patientJson);
                // The body has to be written and the request stream closed before GetResponse is
                // called.
                using (Stream sendStream = request.GetRequestStream())
                {
                    sendStream.Write(byteArray, 0, byteArray.Length);
                }

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    Console.WriteLine(response.StatusCode);
                    Stream dataStream = response.GetResponseStream();
                    using (StreamReader reader = new StreamReader(dataStream))
                    {
                        responseText = reader.ReadToEnd();

                        response.Close();
                        dataStream.Close();
                    }
                }

                JObject o = JObject.Parse(responseText);

                // Only StatusCode 1 counts as success. Any other code is thrown so that it is
                // logged at Warn and the method returns false.
                if (int.Parse(o["StatusCode"].ToString()) != 1)
                {
                    throw new Exception("StatusCode : " + o["StatusCode"].ToString());
                }

                // On success the Description field carries the new patient's uid, which the study
                // step needs.
                Patient.UniqueId = o["Description"].ToString();

                return true;
            }
            catch (Exception e)
            {
                LinkDll.log.Warn(e);
            }

            return false;
        }

        /// <summary>
        /// Transmit study information to Oneserver.
        /// </summary>
        /// <returns>Returns that study information has been transmitted</returns>

        public static bool oov_RegistStudy()
        {
            string responseText = string.Empty;

            // The patient uid goes into the path as it is, unescaped. It comes either from the
            // caller or from the lookup or registration step.
            string uri = string.Format("http://{0}:{1}/oov/svc/native/1.0/study/json/register/patient/uid/{2}", LinkDll.OneServerIp, LinkDll.OneserverPort, Patient.UniqueId);
            LinkDll.log.Info(uri);
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                request.ContentType = "application/json";
                request.Method = "POST";
                request.Timeout = 30000;

                // The study's creation time is now, in UTC, converted the same way as the birth
                // date.
                SyncData.Created = Common.ToQtMSSinceEpochUtc(DateTime.UtcNow);
                // Ties the study to the 3Shape case, e.g. case id "C12" gives "3Shape:C12".
                SyncData.Description = string.Format("3Shape:{0}", Case.CaseId);

                string studyJson = SyncData.MakeStudyJsonData();
                //register study
                byte[] byteArray = Encoding.UTF8.GetBytes(studyJson);
                using (Stream sendStream = request.GetRequestStream())
                {
                    sendStream.Write(byteArray, 0, byteArray.Length);
                }

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    Console.WriteLine(response.StatusCode);
                    Stream dataStream = response.GetResponseStream();
                    using (StreamReader reader = new StreamReader(dataStream))
                    {
                        responseText = reader.ReadToEnd();

                        response.Close();
                        dataStream.Close();
                    }
                }
                Console.WriteLine(responseText);

                JObject o = JObject.Parse(responseText);

                if (int.Parse(o["StatusCode"].ToString()) != 1)
                {
                    throw new Exception("StatusCode : " + o["StatusCode"].ToString());
                }

                // The new study uid is kept in StudyId for oov_RegistSeries.
                StudyId = o["Description"].ToString();

                return true;
            }
            catch (Exception e)
            {
                LinkDll.log.Error(e);
            }

            return false;
        }

        /// <summary>
        /// Transmit series information to Oneserver.
        /// </summary>
        /// <returns>Returns that series information has been transmitted</returns>

        public static bool oov_RegistSeries()
        {
            string responseText = string.Empty;

            try
            {
                string uri = string.Format("http://{0}:{1}/oov/svc/native/1.0/series/json/register/study/uid/{2}", LinkDll.OneServerIp, LinkDll.OneserverPort, StudyId);
                LinkDll.log.Info(uri);
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                request.ContentType = "application/json";
                request.Method = "POST";
                request.Timeout = 30000;

                // A fresh GUID in "N" format is 32 hex digits without hyphens.
                SyncData.Alias = Guid.NewGuid().ToString("N");
                SyncData.Modality = Sync.Modality;
                SyncData.ModalitySubType = Sync.ModalitySubType;
                // The series is created with an empty instance list; oov_ModifySeries later
                // replaces it with the uploaded instance.
                SyncData.InstanceUIDs = "<instances/>";
                // Left empty because the series has no uid until the server assigns one.
                SyncData.UniqueID = string.Empty;

                SyncData.SetSeriesData();

                string seriesJson = SyncData.MakeSeriesJsonData();

                Console.WriteLine(seriesJson);

                //register series
                byte[] byteArray = Encoding.UTF8.GetBytes(seriesJson);
                using (Stream sendStream = request.GetRequestStream())
                {
                    sendStream.Write(byteArray, 0, byteArray.Length);
                }

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    Console.WriteLine(response.StatusCode);
                    Stream dataStream = response.GetResponseStream();
                    using (StreamReader reader = new StreamReader(dataStream))
                    {
                        responseText = reader.ReadToEnd();

                        response.Close();
                        dataStream.Close();
                    }
                }
                Console.WriteLine(responseText);

                JObject o = JObject.Parse(responseText);

                if (int.Parse(o["StatusCode"].ToString()) != 1)
                {
                    throw new Exception("StatusCode : " + o["StatusCode"].ToString());
                }

                // The server's series uid, which the upload and modify steps both build on.
                SeriesId = o["Description"].ToString();

                return true;
            }
            catch (Exception e)
            {
                LinkDll.log.Error(e);
            }

            return false;
        }

        /// <summary>
        /// Copies the whole file into memory and returns it as one array. A missing or locked file
        /// throws here, and the calling method's catch logs it and returns false.
        /// </summary>
        private static byte[] ReadFileToBytes(string filepath)
        {
            FileInfo fi = new FileInfo(filepath);

            using (Stream inputStream = new MemoryStream())
            {
                using (Stream fileStream = fi.OpenRead())
                {
                    fileStream.CopyTo(inputStream);
                }

                var buff = new byte[inputStream.Length];
                inputStream.Seek(0, SeekOrigin.Begin);
                inputStream.Read(buff, 0, buff.Length);

                return buff;
            }
        }

        /// <summary>
        /// Transmit instance information to Oneserver.
        /// </summary>
        /// <returns>Returns that instance information has been transmitted</returns>

        public static bool oov_RegistInstance()
        {
            string responseText = string.Empty;

            try
            {
                string uri = string.Format("http://{0}:{1}/oov/svc/native/1.0/upload_instance/instance/uid/{2}.1", LinkDll.OneServerIp, LinkDll.OneserverPort, SeriesId);
                LinkDll.log.Info(uri);
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                // The PNG bytes are sent as the raw body, not as JSON.
                request.ContentType = "application/octet-stream";
                request.Method = "POST";
                // No Timeout is set here, so the HttpWebRequest default of 100 seconds applies to
                // this upload.
                request.KeepAlive = true;


                // The image is looked up as repository\patient id\case create time.png, e.g.
                // "C:\img", "P7", "123" give "C:\img\P7\123.png".
                string filepath = string.Format("{0}\\{1}\\{2}.png", LinkDll.ImageRepositoryDir, Patient.PatientId, Case.CaseCreateDateTime);

                List<byte[]> byteArrays = new List<byte[]>();
                byte[] fileBytes = ReadFileToBytes(filepath);
                byteArrays.Add(fileBytes);
                // The length is declared before the stream is opened and must equal the total
                // bytes written. The list allows several parts, but only the one file is added.
                request.ContentLength = byteArrays.Sum(x => x.Length);

                using (Stream reqStream = request.GetRequestStream())
                {
                    foreach (byte[] byteArray in byteArrays)
                        reqStream.Write(byteArray, 0, byteArray.Length);
                }

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    Console.WriteLine(response.StatusCode);
                    Stream dataStream = response.GetResponseStream();
                    using (StreamReader reader = new StreamReader(dataStream))
                    {
                        responseText = reader.ReadToEnd();

                        response.Close();
                        dataStream.Close();
                    }
                }
                Console.WriteLine(responseText);

                JObject o = JObject.Parse(responseText);

                // This endpoint nests its result under "Status". Without it the method returns
                // false without logging anything.
                if (!o.ContainsKey("Status")) return false;

                // The nested StatusCode must be 1. Any other value is thrown, logged at Error and
                // turned into false.
                JObject results = (JObject)o["Status"];
                if (int.Parse(results["StatusCode"].ToString()) != 1)
                {
                    throw new Exception("StatusCode : " + results["StatusCode"].ToString());
                }

                return true;
            }
            catch (Exception e)
            {
                LinkDll.log.Error(e);
            }

            return false;
        }

        /// <summary>
        /// Modify series information.
        /// </summary>
        /// <returns>Returns that series information has been modify</returns>

        public static bool oov_ModifySeries()
        {
            string responseText = string.Empty;

            try
            {
                string uri = string.Format("http://{0}:{1}/oov/svc/native/1.0/series/json/modify/updated_info_and_uploaded_instances", LinkDll.OneServerIp, LinkDll.OneserverPort);
                LinkDll.log.Info(uri);
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                request.ContentType = "application/json";
                request.Method = "POST";
                request.Timeout = 30000;

                // Names the one uploaded instance, the same SeriesId + ".1" uid that
                // oov_RegistInstance used.
                SyncData.InstanceUIDs = "<instances><instance value=\"" + SeriesId + ".1\"/></instances>";
                // Setting UniqueID to the series uid makes the request refer to the existing
                // series. Alias, Modality and ModalitySubType are not set again and keep the
                // static values oov_RegistSeries left, so this call must follow that one in the
                // same run.
                SyncData.UniqueID = SeriesId;

                SyncData.SetSeriesData();

                string seriesJson = SyncData.MakeSeriesJsonData();

                LinkDll.log.Debug(seriesJson);

                //modify series
                byte[] byteArray = Encoding.UTF8.GetBytes(seriesJson);
                using (Stream sendStream = request.GetRequestStream())
                {
                    sendStream.Write(byteArray, 0, byteArray.Length);
                }

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    Console.WriteLine(response.StatusCode);
                    Stream dataStream = response.GetResponseStream();
                    using (StreamReader reader = new StreamReader(dataStream))
                    {
                        responseText = reader.ReadToEnd();

                        response.Close();
                        dataStream.Close();
                    }
                }
                Console.WriteLine(responseText);

                JObject o = JObject.Parse(responseText);

                // Success is StatusCode 1, as in the other registration calls.
                if (int.Parse(o["StatusCode"].ToString()) != 1)
                {
                    throw new Exception("StatusCode : " + o["StatusCode"].ToString());
                }

                return true;
            }
            catch (Exception e)
            {
                LinkDll.log.Error(e);
            }

            return false;
        }
    }//Class Sync
}//namespace _3ShapeLinkDll
