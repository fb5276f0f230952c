// Stand-in for the collection server that PayloadUploader posts its reports to; the real server can't be had
// here. It makes its own RSA key pair, reads each posted report back with the project's own counterparts of
// the upload steps, prints it and keeps it, and answers 400 to a body that it can't decrypt or read.
using BusinessIntelligence.Collection;
using BusinessIntelligence.ProtoBuf;
using BusinessIntelligenceTransfer.Uploader;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace BICollectionServer
{
    public sealed class CollectionServer
    {
        private readonly HttpListener _listener;
        private readonly RSACryptoServiceProvider _rsa;
        private readonly List<BITrackingClientReportData> _reports;

        public CollectionServer(string url)
        {
            _listener = new HttpListener();
            _listener.Prefixes.Add(url);
            _rsa = new RSACryptoServiceProvider();
            _reports = new List<BITrackingClientReportData>();
        }

        public string PublicKey
        {
            get { return _rsa.ToXmlString(false); }
        }

        public List<BITrackingClientReportData> Reports
        {
            get
            {
                lock (_reports)
                {
                    return new List<BITrackingClientReportData>(_reports);
                }
            }
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(() => Listen());
        }

        public void Stop()
        {
            _listener.Stop();
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                Answer(context);
            }
        }

        private void Answer(HttpListenerContext context)
        {
            BITrackingClientReportData report = null;
            try
            {
                if (context.Request.HttpMethod == "POST")
                {
                    report = Read(context.Request.InputStream);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Unreadable report: " + e.Message);
            }

            if (report != null)
            {
                lock (_reports)
                {
                    _reports.Add(report);
                }
                Print(report);
            }

            byte[] text = Encoding.UTF8.GetBytes(report != null ? "Report received" : "Report unreadable");
            context.Response.StatusCode = report != null ? 200 : 400;
            context.Response.OutputStream.Write(text, 0, text.Length);
            context.Response.Close();
        }

        private BITrackingClientReportData Read(Stream body)
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                body.CopyTo(memoryStream);
                BITrackingClientEncryptedData encrypted = ProtoBuffer.ProtoDeserialize<BITrackingClientEncryptedData>(memoryStream.ToArray());
                if (encrypted == null)
                {
                    return null;
                }

                using (CryptoURLHelper cryptohelper = new CryptoURLHelper())
                {
                    string code3 = cryptohelper.RSADecrypt(_rsa.ToXmlString(true), encrypted.Code);
                    byte[] plain = cryptohelper.GetCode2(encrypted.Package, code3);
                    return ProtobufSerializer.PBDeserialize<BITrackingClientReportData>(plain);
                }
            }
        }

        private static void Print(BITrackingClientReportData report)
        {
            StringBuilder text = new StringBuilder();
            text.AppendLine("Report of track id " + report.Track_ID + ": serial count " + report.Track_Serial_Count
                + ", caller " + report.Client_CallerAppName + ", device model " + report.Client_DeviceModel
                + ", product type " + (BITrackingProductTypes)report.Client_DeviceProductType
                + ", time " + report.Client_utcDateTime.ToString("yyyy-MM-dd HH:mm:ss"));
            foreach (BITrackingEventConfigSet group in report.BITrackingEventGroups)
            {
                text.AppendLine("  Config: language " + group.UI_Language + ", UAP version " + group.UAP_Version
                    + ", service version " + group.Service_Version + ", OS version " + group.CallerOSVersion);
                foreach (BITrackingEventDataSet ev in group.Client_Events)
                {
                    text.AppendLine("    Event: subject " + (BI_SUBJECTS)ev.EventSubject + ", action " + (BI_BEHAVIOR)ev.EventAction
                        + ", page " + (BI_PAGES)ev.EventPage + ", label " + ev.EventLabel + ", count " + ev.EventCount);
                }
            }
            Console.Write(text.ToString());
        }
    }
}
