using BusinessIntelligence.Collection;
using BusinessIntelligence.ProtoBuf;
using BusinessIntelligenceTransfer.Statistics;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace BusinessIntelligenceTransfer.Tests
{
    public class BIUploadManagerTests : IClassFixture<CollectionServerFixture>, IDisposable
    {
        private const string SerialNumber = "SN0123456789";
        /// <summary>
        /// The server receives this as "TESTTRACK01", because the first two characters never reach
        /// the report. The last test shows that putting "00" in their place makes the upload fail.
        /// </summary>
        private const string TrackId = "16TESTTRACK01";
        /// <summary>
        /// A record with these four config fields opens an event group. Event records that follow
        /// it are filed under that group until the next config record.
        /// </summary>
        private const string ConfigEn = "{\"UI_Language\":\"en-US\",\"UAP_Version\":\"1.0\",\"Service_Version\":\"2.0\",\"CallerOSVersion\":\"10.0\"}";
        private const string ConfigFr = "{\"UI_Language\":\"fr-FR\",\"UAP_Version\":\"1.0\",\"Service_Version\":\"2.0\",\"CallerOSVersion\":\"10.0\"}";

        private readonly CollectionServerFixture _fixture;
        private readonly string _uapFolder;
        private readonly string _desktopFolder;

        /// <summary>
        /// Both folders sit under one unique root so that Dispose can remove them together. Init
        /// runs again for each test, which resets Context values such as ClientTrackID.
        /// </summary>
        public BIUploadManagerTests(CollectionServerFixture fixture)
        {
            _fixture = fixture;
            string root = Path.Combine(Path.GetTempPath(), "BIUploadTests-" + Guid.NewGuid().ToString("N"));
            _uapFolder = Directory.CreateDirectory(Path.Combine(root, "uap")).FullName;
            _desktopFolder = Directory.CreateDirectory(Path.Combine(root, "desktop")).FullName;
            BusinessIntelligenceUploader.Context.Init(TrackId, "uuid-1", SerialNumber, "Model-X",
                (int)BITrackingProductTypes.PRODUCT_TYPE_NOTEBOOK, new DateTime(2024, 5, 1));
        }

        public void Dispose()
        {
            // One test swaps in a foreign public key. Environment variables apply to the whole
            // process, so without this reset every later upload would be encrypted for a key the
            // server doesn't hold.
            Environment.SetEnvironmentVariable("BI_PUBLIC_KEY", _fixture.Server.PublicKey);
            // The parent of the uap folder is the shared root, so this call deletes both folders.
            Directory.Delete(Path.GetDirectoryName(_uapFolder), true);
        }

        /// <summary>
        /// Only subject, label and count vary. Action 3, page 150 and app id 3 are the same for
        /// every event.
        /// </summary>
        private static string Event(int subject, string label, int count)
        {
            return "{\"EventSubject\":" + subject + ",\"EventCategory\":\"ui\",\"EventAppID\":3,\"EventAction\":3,"
                + "\"EventPage\":150,\"EventCount\":" + count + ",\"EventLabel\":\"" + label + "\"}";
        }

        /// <summary>
        /// Each record is encrypted on its own, and the ciphertexts are joined with no separator.
        /// The call to .Result blocks on the async Encrypt.
        /// </summary>
        private static string WriteRecords(string folder, string name, params string[] records)
        {
            string path = Path.Combine(folder, name);
            using (AesDesktopEncryptDecrypt aes = new AesDesktopEncryptDecrypt(SerialNumber))
            {
                File.WriteAllText(path, string.Concat(records.Select(record => aes.Encrypt(record).Result)));
            }
            return path;
        }

        private static IEnumerable<string> LabelsAndCounts(BITrackingEventConfigSet group)
        {
            return group.Client_Events.Select(ev => ev.EventLabel + ":" + ev.EventCount);
        }

        /// <summary>
        /// Reports returns a copy in the order received. xUnit runs the tests of one class one at a
        /// time, so skipping the earlier count leaves only this test's reports.
        /// </summary>
        private List<BITrackingClientReportData> ReportsAfter(int count)
        {
            return _fixture.Server.Reports.Skip(count).ToList();
        }

        private static async Task<BIUploadStatus> Send(string uapFolder, string desktopFolder)
        {
            using (BIUploadManager manager = BusinessIntelligenceUploader.Context.CreateBIUploadManager())
            {
                return await manager.SendBIReportAsync(uapFolder, desktopFolder);
            }
        }

        [Fact]
        public async Task SendBIReportAsyncUploadsEachFileMergedUnderItsConfigAndDeletesIt()
        {
            int before = _fixture.Server.Reports.Count;
            // The trace gives en-US: open 2+3 = open:5 and close:1. The broken event record is
            // dropped, but later events stay in the group. The event "lost" follows the broken
            // config record and appears in no group. fr-FR holds only open:1, with subject 101.
            string uapFile = WriteRecords(_uapFolder, "uap.abi", ConfigEn, Event(100, "open", 2), Event(100, "close", 1),
                "{\"EventSubject\":100,\"EventLabel\":", Event(100, "open", 3),
                "{\"UI_Language\":\"de-DE\",\"UAP_Version\":", Event(100, "lost", 1), ConfigFr, Event(101, "open", 1));
            // The two "scan" events are merged by label, 4+1 = scan:5.
            string desktopFile = WriteRecords(_desktopFolder, "desktop.abi", ConfigEn, Event(102, "scan", 4), Event(102, "scan", 1));

            Assert.Equal(BIUploadStatus.Success, await Send(_uapFolder, _desktopFolder));

            List<BITrackingClientReportData> reports = ReportsAfter(before);
            // Each file becomes its own report, so two files give two posts.
            Assert.Equal(2, reports.Count);
            Assert.All(reports, report => Assert.Equal("TESTTRACK01", report.Track_ID));
            Assert.All(reports, report => Assert.Equal("Model-X", report.Client_DeviceModel));

            // The reports are told apart by their number of groups: the uap file has two configs
            // and the desktop file has one.
            BITrackingClientReportData uapReport = reports.Single(report => report.BITrackingEventGroups.Count == 2);
            BITrackingEventConfigSet english = uapReport.BITrackingEventGroups.Single(group => group.UI_Language == "en-US");
            Assert.Equal(new[] { "open:5", "close:1" }, LabelsAndCounts(english));
            BITrackingEventConfigSet french = uapReport.BITrackingEventGroups.Single(group => group.UI_Language == "fr-FR");
            Assert.Equal(new[] { "open:1" }, LabelsAndCounts(french));
            Assert.Equal(101, french.Client_Events[0].EventSubject);

            BITrackingClientReportData desktopReport = reports.Single(report => report.BITrackingEventGroups.Count == 1);
            Assert.Equal(new[] { "scan:5" }, LabelsAndCounts(desktopReport.BITrackingEventGroups[0]));

            // Both files are deleted once their reports are accepted.
            Assert.False(File.Exists(uapFile));
            Assert.False(File.Exists(desktopFile));
        }

        [Fact]
        public async Task SendBIAllReportAsyncUploadsEachRegisteredProductUnderItsTrackId()
        {
            int before = _fixture.Server.Reports.Count;
            string file = WriteRecords(_desktopFolder, "product.abi", ConfigEn, Event(104, "main", 1));
            // The key is read by GetAllTrackIdAndPath. Like the main TrackId, this track id loses
            // its first two characters in the report.
            string keyName = @"SOFTWARE\BRIVERIA\BIConfig\BIUploadManagerTests";
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(keyName))
            {
                key.SetValue("folder", _desktopFolder);
                key.SetValue("trackid", "17TESTTRACK02");
            }
            try
            {
                using (BIUploadManager manager = BusinessIntelligenceUploader.Context.CreateBIUploadManager())
                {
                    Assert.Equal(_desktopFolder, manager.GetAllTrackIdAndPath()["17TESTTRACK02"]);
                    Assert.Equal(BIUploadStatus.Success, await manager.SendBIAllReportAsync());
                }
            }
            finally
            {
                // The key is removed even when an assertion fails, so it doesn't stay registered
                // for other runs.
                Registry.LocalMachine.DeleteSubKeyTree(keyName);
            }

            BITrackingClientReportData report = ReportsAfter(before).Single();
            Assert.Equal("TESTTRACK02", report.Track_ID);
            Assert.Equal("main", report.BITrackingEventGroups.Single().Client_Events.Single().EventLabel);
            Assert.False(File.Exists(file));
        }

        [Fact]
        public async Task MissingFoldersAndFilesWithNothingToSendGiveTheirStatusWithoutAPost()
        {
            int before = _fixture.Server.Reports.Count;
            // An empty uap path gives PathFail, and no post is made.
            Assert.Equal(BIUploadStatus.PathFail, await Send("", _desktopFolder));
            Assert.Equal(BIUploadStatus.NoRecords, await Send(_uapFolder, _desktopFolder));

            string old = WriteRecords(_uapFolder, "old.abi", ConfigEn, Event(100, "open", 1));
            // A file last written 181 days ago and an empty 52428800-byte file (50 × 1024 × 1024)
            // are both deleted without being sent. The status is still NoRecords.
            File.SetLastWriteTime(old, DateTime.Now.AddDays(-181));
            string big = Path.Combine(_desktopFolder, "big.abi");
            using (FileStream stream = File.Create(big))
            {
                stream.SetLength(52428800);
            }
            Assert.Equal(BIUploadStatus.NoRecords, await Send(_uapFolder, _desktopFolder));
            Assert.False(File.Exists(old));
            Assert.False(File.Exists(big));

            // A file that holds only a config record has no events to send. The loop waits up to
            // 50 × 100 ms = 5 s for the file to go, so the check doesn't rely on the deletion
            // finishing before Send returns.
            string configOnly = WriteRecords(_uapFolder, "config.abi", ConfigEn);
            Assert.Equal(BIUploadStatus.NoRecords, await Send(_uapFolder, _desktopFolder));
            for (int i = 0; i < 50 && File.Exists(configOnly); i++)
            {
                Thread.Sleep(100);
            }
            Assert.False(File.Exists(configOnly));

            Assert.Empty(ReportsAfter(before));
        }

        [Fact]
        public async Task BadTrackIdFailsAndRemovesTheFileWhileARefusedPostKeepsIt()
        {
            int before = _fixture.Server.Reports.Count;
            string file = WriteRecords(_uapFolder, "records.abi", ConfigEn, Event(100, "open", 1));
            // With "00" as the first two characters, the upload gives Fail, and the file is
            // deleted unsent.
            BusinessIntelligenceUploader.Context.ClientTrackID = "00TESTTRACK01";
            Assert.Equal(BIUploadStatus.Fail, await Send(_uapFolder, _desktopFolder));
            Assert.False(File.Exists(file));

            BusinessIntelligenceUploader.Context.ClientTrackID = TrackId;
            file = WriteRecords(_uapFolder, "records.abi", ConfigEn, Event(100, "open", 1));
            using (RSACryptoServiceProvider otherKey = new RSACryptoServiceProvider())
            {
                // The server can't decrypt with this fresh key, so it answers 400. The upload
                // reports SendFail and leaves the file in place. The key's XML is copied out
                // before the provider is disposed.
                Environment.SetEnvironmentVariable("BI_PUBLIC_KEY", otherKey.ToXmlString(false));
            }
            Assert.Equal(BIUploadStatus.SendFail, await Send(_uapFolder, _desktopFolder));
            Assert.True(File.Exists(file));

            // Neither attempt adds a report on the server.
            Assert.Empty(ReportsAfter(before));
        }
    }
}
