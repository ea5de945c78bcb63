using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using _3ShapeLinkDll;
using Newtonsoft.Json.Linq;
using Stubs;
using WebServerModule;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OneImageEditor.Tests
{
    /// <summary>
    /// LinkDll as a host program uses it: the INI in the working folder, the stand-ins of the
    /// dental desktop and the image server on free loopback ports.
    /// </summary>
    public class LinkDllTests : IDisposable
    {
        private const string PatientId = "P0001";
        private readonly DentalDesktopStub _desktop;
        private readonly ImageServerStub _server;
        private readonly string _folder;
        private readonly string _previousDirectory;
        private readonly LinkDll _link;

        public LinkDllTests()
        {
            _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_folder);
            // The user and password match USER and PASSWORD in the INI written below.
            _desktop = new DentalDesktopStub(FreePort(), "link", "secret");
            // This password is the one CheckPassword_AcceptsOnlyTheUsersPassword expects to be
            // accepted.
            _server = new ImageServerStub(FreePort(), "password");
            File.WriteAllText(Path.Combine(_folder, "3ShapeLinkConfig.ini"), string.Join("\n",
                "[3DD_HOST]", "IP=127.0.0.1", "PORT=" + _desktop.Port, "USER=link", "PASSWORD=secret",
                "[OneServer]", "IP=127.0.0.1", "PORT=" + _server.Port, "MODALITY=16",
                "[ENVIRONMENT]", "REQUEST_PERIOD=10", "IMAGE_REPOSITORY=" + Path.Combine(_folder, "repository")));
            _previousDirectory = Environment.CurrentDirectory;
            // Switched before new LinkDll, so LinkDll is constructed with the INI in the working
            // folder.
            Environment.CurrentDirectory = _folder;
            _link = new LinkDll();
        }

        public void Dispose()
        {
            // Restored first, so the temporary folder is no longer the working directory when it
            // is deleted.
            Environment.CurrentDirectory = _previousDirectory;
            _desktop.Dispose();
            _server.Dispose();
            Directory.Delete(_folder, true);
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static string Since()
        {
            return DateTime.Now.AddMinutes(-1).ToString("yyyy-MM-dd HH:mm:ss");
        }

        private bool CreateCase()
        {
            return _link.CreateCase(PatientId, "Jane", "Doe", "1980-02-03", 1);
        }

        [Fact]
        public void CreatePatient_StoresALoneFirstNameAsTheLastName()
        {
            // An empty last name with first name Kim ends up as LastName "Kim" and FirstName "".
            Assert.True(_link.CreatePatient("P0002", "Kim", "", "1990-01-01"));

            JObject patient = _desktop.Patients["P0002"];
            Assert.Equal("", (string)patient["FirstName"]);
            Assert.Equal("Kim", (string)patient["LastName"]);
        }

        [Fact]
        public void CreateCase_RegistersThePatientWithItsGenderAndAScannedCase()
        {
            Assert.True(CreateCase());

            Assert.Equal(1, (int)_desktop.Patients[PatientId]["Gender"]);
            Assert.Equal("Scanned", (string)JArray.Parse(_link.GetCaseInformation(PatientId)).Single()["State"]);
        }

        [Fact]
        public void CreateCase_IsFalseWhenThePatientOrTheCaseIsNotCreated()
        {
            // An empty patient id is enough to make CreateCase false.
            Assert.False(_link.CreateCase("", "Jane", "Doe", "1980-02-03", 1));

            _desktop.AnswersRequests = false;
            Assert.False(CreateCase());
        }

        [Fact]
        public void CheckCaseStatus_SavesTheSnapshotAndUploadsItToTheImageServer()
        {
            Assert.True(CreateCase());

            Assert.True(_link.CheckCaseStatus("", Since()));

            // The snapshot is saved under the IMAGE_REPOSITORY folder from the INI, and its bytes
            // must equal the single instance uploaded.
            string snapshot = _link.GetSanpshotInfo();
            Assert.StartsWith(Path.Combine(_folder, "repository"), snapshot);
            Assert.Equal(File.ReadAllBytes(snapshot), _server.Instances.Values.Single());
            JObject patient = _server.Patients.Values.Single();
            Assert.Equal(PatientId, (string)patient["ChartID"]);
            Assert.Equal(1, (int)patient["Gender"]);
            // The series' InstanceUIDs string must contain the uploaded instance's key.
            Assert.Contains(_server.Instances.Keys.Single(), (string)_server.Series.Values.Single()["InstanceUIDs"]);
        }

        [Fact]
        public void CheckCaseStatus_IsFalseWithoutANewCaseOrWhenTheImageServerRefuses()
        {
            Assert.True(CreateCase());

            Assert.False(_link.CheckCaseStatus("", DateTime.Now.AddMinutes(5).ToString("yyyy-MM-dd HH:mm:ss")));
            // With "2.25.1" as the first argument the call gives false and nothing is stored on
            // the image server.
            Assert.False(_link.CheckCaseStatus("2.25.1", Since()));
            Assert.Empty(_server.Instances);
        }

        [Fact]
        public void CheckCaseStatus_UsesThePatientTheImageServerAlreadyHolds()
        {
            Assert.True(CreateCase());
            Assert.True(_link.CheckCaseStatus("", Since()));
            // A second case for the same patient: after the next upload there is still one patient
            // but two instances.
            Assert.True(CreateCase());

            Assert.True(_link.CheckCaseStatus("", Since()));

            Assert.Single(_server.Patients);
            Assert.Equal(2, _server.Instances.Count);
        }

        [Fact]
        public void GetAllPatient_ListsThePatientsOnTheImageServer()
        {
            Assert.True(CreateCase());
            Assert.True(_link.CheckCaseStatus("", Since()));

            // GetAllPatient answers with a JSON object whose Result holds the patients.
            JToken patients = JObject.Parse(_link.GetAllPatient())["Result"];

            Assert.Equal(PatientId, (string)patients.Single()["ChartID"]);
        }

        [Fact]
        public void SelectCase_OpensTheCaseInTheDesktopClient()
        {
            Assert.True(CreateCase());
            string caseId = (string)JArray.Parse(_link.GetCaseInformation(PatientId)).Single()["CaseId"];

            _link.SelectCase(caseId);

            Assert.Equal(caseId, _desktop.SelectedCaseId);
        }

        [Fact]
        public void ConvertFromEpoch_GivesTheLocalDate()
        {
            var utc = new DateTime(2020, 6, 15, 12, 0, 0, DateTimeKind.Utc);

            // 1592222400000 ms after the epoch is 2020-06-15 12:00 UTC; the expected text is
            // formatted in local time, so the test holds in any time zone.
            Assert.Equal(utc.ToLocalTime().ToString("MM/dd/yyyy"), _link.ConvertFromEpoch(1592222400000));
        }

        [Fact]
        public void CheckPassword_AcceptsOnlyTheUsersPassword()
        {
            ServerManager.Handle.ServerIp = "127.0.0.1";
            ServerManager.Handle.ServerPort = _server.Port.ToString();

            Assert.True(ServerManager.Handle.CheckPassword("password"));
            Assert.False(ServerManager.Handle.CheckPassword("wrong"));
        }
    }
}
