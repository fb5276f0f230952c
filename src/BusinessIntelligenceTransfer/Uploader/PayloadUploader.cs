using BusinessIntelligence.Collection;
using BusinessIntelligence.ProtoBuf;
using System;
using System.Net;
using System.IO;
using System.Security.Cryptography;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Collections.Generic;
using System.Linq;

namespace BusinessIntelligenceTransfer.Uploader
{
    internal sealed class PayloadUploader : IDisposable
    {
        private BITrackingClientEncryptedData en_report;
        private static HttpClient SingleHttpClient;
        private static string Destination;
        private static readonly string TrackProtocolVer;

        internal PayloadUploader()
        {
            if (!string.IsNullOrEmpty(BusinessIntelligenceUploader.Context.ClientTrackID))
            {
                TrackID = BusinessIntelligenceUploader.Context.ClientTrackID;
            }

        }

        static PayloadUploader()
        {
            TrackProtocolVer = "2.0e";
            SingleHttpClient = new HttpClient();          
            ServicePointManager.DefaultConnectionLimit = 10;
            ServicePointManager.SecurityProtocol = ServicePointManager.SecurityProtocol;

            var protectedString = "2N6cimXgw8+VrCoWk0k8yEMWyAVrgimjCiv+3ttgDZMCJHO66rFgKpIFTrt4Bv7AtwzR+LMkKOtwQoSM89b5tPoRN6sal3HaBtqJUZVew5E=";
            using (CryptoURLHelper crypto_helper = new CryptoURLHelper())
            {
                Destination = Environment.GetEnvironmentVariable("BI_DESTINATION") ?? crypto_helper.GetCode(protectedString);
            }

            //set timeout to 60s
            SingleHttpClient.Timeout = TimeSpan.FromSeconds(60);
        }

        private string TrackID = "D0aE4fD9irzT5axpKKonTo2SMWiEndFhMz5/6zrD68qaQ=";
        private string _Aespkey = "6b3RDudQMGZIsbPiKyarmzNgtaDLlmO+/4TAEyT2JPFK+wjt1YXv0+cIBGfcRCsN6xrt3m5+7WsT8riQyo9uG2u/qgxEBXX5ZLwQa7GLUwcbyoiC6t0Q2biy+7SlAsVOZ7GUoJ3x+QanJN58Jcannm10Pb9szbUs8nTFVR71WdFqVr3Hc4hf5wGpU4ONbrKZYvc27G24rDKXeb77DxVEHM/9hNH7tDCaOcbe22Z7QtGUUcOh1zgTuSyCQCFYSmg7/BrtpRKipCjVWz+FWkT/mcj4GDlXMdnCQoSY1YTom7Ac6kmZkLTuWUPC7jwuFrTMUli7n9CBa79+O+z20y7S4w==";

        internal BIUploadStatus SendBIPayLoad(Dictionary<BITrackingEventConfigSet, BITrackingEventConfigSet> payload, String Recordfile, string trackid = "")
        {
            try
            {
                string publicKey = string.Empty;
                BITrackingClientReportData report = new BITrackingClientReportData(1);
                report.Track_ID = string.IsNullOrEmpty(trackid) ? TrackID : trackid;
                var simplechecksum = new Statistics.SimpleCheckSum();
                
                if(!simplechecksum.ValidateCheckSumString(report.Track_ID,out string outCalStr))
                {
                    try
                    {
                        RemoveFile(Recordfile);
                    }
                    catch (Exception)
                    {

                    }
                    return BIUploadStatus.Fail;
                }
                else
                {
                    report.Track_ID = outCalStr;
                }
                var hashData = string.Empty;
                report.Track_ProtocolVer = TrackProtocolVer;
                report.Track_Serial_Count = BusinessIntelligenceUploader.Context.TrackSerialCount;
                report.Client_utcDateTime = File.GetLastWriteTimeUtc(Recordfile);
                report.SerialNumber = "n/a";
                report.Client_RandomUUID = BusinessIntelligenceUploader.Context.ClientRandomUUID;
                report.Client_DeviceModel = BusinessIntelligenceUploader.Context.ClientDeviceModel;
                report.Client_DeviceProductType = BusinessIntelligenceUploader.Context.ClientDeviceProductType;
                report.Client_CallerAppName = BusinessIntelligenceUploader.Context.ClientCallerAppName;
                report.Client_ManufacturingDate = BusinessIntelligenceUploader.Context.ClientManufacturingDate;
                report.BITrackingEventGroups = payload.Select(kvp => new BITrackingEventConfigSet(kvp.Key, kvp.Value.Client_Events)).ToList();
                report.Code = GetSha256HashCode(report.SerialNumber,
                                                      report.Client_RandomUUID,
                                                      report.Client_CallerAppName,
                                                      report.Client_utcDateTime,
                                                      out hashData);
                report.Code2 = "[" + report.Client_utcDateTime.ToString("yyyyMMddHHmmssfff") + hashData + "]";
                report.Code3 = GetSha256HashCodeV2(report.Track_ID,
                                                   report.SerialNumber,
                                                   report.Client_DeviceModel,
                                                   report.Client_RandomUUID,
                                                   report.Client_CallerAppName,
                                                   report.Client_utcDateTime);

#if DEBUG
                var biListCount = report.BITrackingEventGroups.Count;
                System.Diagnostics.Debug.Print("After Parser-merge, the (BITrackingEventConfigSet) count : " + biListCount);
                var totalevents = 0;
                foreach (BITrackingEventConfigSet ev in report.BITrackingEventGroups)
                {
                    int itemCount = ev.Client_Events.Count;
                    System.Diagnostics.Debug.Print("(BITrackingEventDataSet) Count : " + itemCount);
                    totalevents += itemCount;
                }
                System.Diagnostics.Debug.Print("Total event : " + totalevents);
#endif
                using (CryptoURLHelper cryptohelper = new CryptoURLHelper())
                {
                    publicKey = Environment.GetEnvironmentVariable("BI_PUBLIC_KEY") ?? cryptohelper.GetCode(_Aespkey);
                    var plain = ProtobufSerializer.PBSerialize(report);
                    var cip = cryptohelper.CreateCode2(plain, report.Code3);
                    en_report = new BITrackingClientEncryptedData(1)
                    {
                        Track_ID = report.Track_ID,
                        Track_ProtocolVer = report.Track_ProtocolVer,
                        Code = cryptohelper.RSAEncrypt(publicKey, report.Code3),
                        Package = cip,
                    };
                }

                publicKey = string.Empty;
                return SendSingleHttpClientPost(Recordfile);
            }
            catch (Exception e)
            {
#if DEBUG
                System.Diagnostics.Debug.Print("Upload data process occurs exception : " + e.ToString());
#endif
                return BIUploadStatus.SendFail;
            }



        }



        private byte[] GetSha256HashCode(string SN, string UUID, string Caller, DateTime Time, out string hashData)
        {
            byte[] result = null;
            hashData = string.Empty;
            try
            {
                string strHashData = SN + UUID + Caller + Time.ToString(@"MM\/dd\/yyyy HH:mm:ss:fff");
                using (SHA256CryptoServiceProvider sha256Hasher = new SHA256CryptoServiceProvider())
                {
                    byte[] data = Encoding.UTF8.GetBytes(strHashData);
                    result = sha256Hasher.ComputeHash(data);
                }
                hashData = strHashData;
            }
            catch (Exception e)
            {
#if DEBUG
                System.Diagnostics.Debug.Print("Generate sha256 code process occurs exception : " + e.ToString());
#endif
            }
            return result;
        }


        private string GetSha256HashCodeV2(string TrackID, string SN, string Model, string UUID, string Caller, DateTime Time)
        {
            string base64code = string.Empty;
            try
            {
                string strHashData = TrackID + SN + Model + UUID + Caller + Time.ToString(@"yyyyMMddHHmmssfff");
                using (SHA256CryptoServiceProvider sha256Hasher = new SHA256CryptoServiceProvider())
                {
                    byte[] data = Encoding.UTF8.GetBytes(strHashData);
                    base64code = Convert.ToBase64String(sha256Hasher.ComputeHash(data));
                }
            }
            catch (Exception e)
            {
#if DEBUG
                System.Diagnostics.Debug.Print("Generate sha256 code process occurs exception : " + e.ToString());
#endif
            }
            return base64code;
        }

       private BIUploadStatus SendSingleHttpClientPost(String Recordfile)
        {
            BIUploadStatus result = BIUploadStatus.SendFail;
            byte[] contents = ProtoBuffer.ProtoSerialize(en_report);

            if (contents != null)
            {
                try
                {
                   var httpContent = new ByteArrayContent(contents);
                   httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/x-protobuf");


                    HttpResponseMessage responseMessage = SingleHttpClient.PostAsync(Destination, httpContent).Result;

                    if (responseMessage.IsSuccessStatusCode)
                    {
                        var status = responseMessage.Content.ReadAsStringAsync().Result;
#if DEBUG
                        System.Diagnostics.Debug.Print("Report success(" + status + ");");
#endif
                        RemoveFile(Recordfile);
                        result = BIUploadStatus.Success;
                    } else
                    {
#if DEBUG
                        System.Diagnostics.Debug.Print("Report fail => StatusCode : " + responseMessage.StatusCode);
#endif
                        result = BIUploadStatus.SendFail;
                    }

                }
                catch (Exception e)
                {
#if DEBUG
                    System.Diagnostics.Debug.Print("Process SinbleHttpItem occurs exception : " + e.Message);
#endif
                    result = BIUploadStatus.SendFail;
                }

            }
            return result;
        }
        private void RemoveFile(String fn)
        {
            try
            {
                File.Delete(fn);
            }
            catch (Exception e)
            {
#if DEBUG
                Console.WriteLine(e.ToString());
#endif
            }
        }


        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
