/*
 * Finds .abi tracking files on disk, turns each into a payload through SemanticsStatistics and
 * sends it with PayloadUploader. BusinessIntelligenceUploader is a lazily created singleton that
 * holds the client identity set by Init and a locked serial counter. Its CreateBIUploadManager
 * passes the current serial number to a new BIUploadManager. The manager either reads tracking IDs
 * and folders from the 64-bit LocalMachine registry view (SendBIAllReportAsync) or takes two
 * folders directly (SendBIReportAsync). Both paths first delete files that are too large or too
 * old, then process the rest one at a time and report the status of the last file handled.
 */
using BusinessIntelligence.ProtoBuf;
using BusinessIntelligenceTransfer.Uploader;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using BusinessIntelligenceTransfer.Statistics;
using Microsoft.Win32;

namespace BusinessIntelligenceTransfer
{
    public sealed class BusinessIntelligenceUploader
    {

        /// <summary>
        /// Lazy&lt;T&gt; in its default mode builds the single instance once, thread-safely, on the
        /// first read of Context.
        /// </summary>
        private static readonly Lazy<BusinessIntelligenceUploader> LazyInstance = new Lazy<BusinessIntelligenceUploader>(
            () =>
            {
                return new BusinessIntelligenceUploader();
            });

        private string _clientRandomUUID;
        private string _clientDeviceModel;
        private int _clientDeviceProductType;
        private DateTime _clientManufacturingDate;
        private string _clientCallerAppName;
        private string _clientSerialNumber;
        private string _TrackID;
        private long _trackSerialCount;
        /// <summary>
        /// Guards _trackSerialCount so that concurrent readers of TrackSerialCount each receive a
        /// distinct number.
        /// </summary>
        private object _serialCountLock;

        public static BusinessIntelligenceUploader Context
        {
            get { return LazyInstance.Value; }
        }
        
        /// <summary>
        /// Private, so Context is the only way to get an instance; identity fields stay empty until
        /// Init runs, and the serial counter starts at 1.
        /// </summary>
        private BusinessIntelligenceUploader()
        {
            _serialCountLock = new object();
            _clientRandomUUID = string.Empty;
            _clientDeviceModel = String.Empty;            
            _clientDeviceProductType = 0;
            _clientManufacturingDate = new DateTime(1900, 1, 1);
            _clientCallerAppName = "BriveriaSoftwareManager";
            _trackSerialCount = 1;
        }
        
        /// <summary>
        /// Overwrites the identity values without validation; ClientCallerAppName and the serial
        /// counter are left as they were, so the counter keeps running across repeated Init calls.
        /// </summary>
        public void Init(string TrackID,string UUID, string SerialNumber, string DeviceModel, int ProductType, DateTime ManufacturingDate)
        {
            _TrackID = TrackID;
            _clientRandomUUID = UUID;
            _clientDeviceModel = DeviceModel;
            _clientDeviceProductType = ProductType;
            _clientManufacturingDate = ManufacturingDate;
            _clientSerialNumber = SerialNumber;
        }

        /// <summary>
        /// Passes the serial number as it is at this moment, so Init or ClientSerialNumber must be
        /// set first or the manager receives null; later changes do not reach managers already
        /// created.
        /// </summary>
        public BIUploadManager CreateBIUploadManager()
        {
            return new BIUploadManager(_clientSerialNumber);
        }

        public string ClientRandomUUID
        {
            get
            {
                return _clientRandomUUID;
            }
        }
        public string ClientDeviceModel
        {
            get
            {
                return _clientDeviceModel;
            }
        }
        public int ClientDeviceProductType
        {
            get
            {
                return _clientDeviceProductType;
            }
        }
        public DateTime ClientManufacturingDate
        {
            get
            {
                return _clientManufacturingDate;
            }
        }
        public string ClientCallerAppName
        {
            get => _clientCallerAppName;
            set => _clientCallerAppName = value;
        }

        public string ClientSerialNumber
        {
            get
            {
                return _clientSerialNumber;
            }
            set => _clientSerialNumber = value;
        }
        /// <summary>
        /// Reading this property consumes a number: it returns the current value and then
        /// increments it under the lock, so the first read yields 1 and the second 2; any read,
        /// even one made only for logging, advances it.
        /// </summary>
        public long TrackSerialCount
        {
            get
            {
                long count;
                lock (_serialCountLock)
                {
                    count = _trackSerialCount++;
                }
                return count;
            }
        }

        public string ClientTrackID
        {
            get
            {
                return _TrackID;
            }
            set => _TrackID = value;
        }
    }

    /// <summary>
    /// Holds the two folder paths and the filtered file list that SendBIReportAsync and
    /// GetAllAbiFileList share, plus a semaphore with _maxConcurrency slots (one); every file task
    /// is waited on synchronously, so files are processed one after another.
    /// </summary>
    public sealed class BIUploadManager : IDisposable
    {
        string _uapBISource;
        string _desktopBISource;
        string _clientSerialNumber;

        List<string> _uploadFileList;
        SemaphoreSlim _concurrencySemaphore;
        readonly int _maxConcurrency = 1;
        
        public BIUploadManager(string clientSerialNumber)
        {
            _uapBISource = string.Empty;
            _desktopBISource = string.Empty;
            _clientSerialNumber = clientSerialNumber;
            _concurrencySemaphore = new SemaphoreSlim(_maxConcurrency);
            _uploadFileList = new List<string>();
        }

        /// <summary>
        /// Every subkey of BIConfig needs string values "folder" and "trackid". A subkey missing
        /// either makes ToString throw on null and is skipped, and a repeated trackid makes Add
        /// throw, so the first folder read for that ID wins. Returns an empty dictionary when
        /// BIConfig is absent, and null only if opening the base key or listing subkeys fails.
        /// </summary>
        public Dictionary<string, string> GetAllTrackIdAndPath()
        {
            Dictionary<string, string> keyValuePairs = new Dictionary<string, string>();
            try
            {                
                RegistryKey biBriveriaConfigKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                RegistryKey biConfigRegistryKey = biBriveriaConfigKey.OpenSubKey(@"SOFTWARE\BRIVERIA\BIConfig");
                if (biConfigRegistryKey != null)
                {
                    string[] configs = biConfigRegistryKey.GetSubKeyNames();
                    foreach (string config in configs)
                    {
                        try
                        {
                            RegistryKey trackingRegistryKey = biBriveriaConfigKey.OpenSubKey(@"SOFTWARE\BRIVERIA\BIConfig\" + config);
                            string trackingFolder = trackingRegistryKey.GetValue("folder") as string;
                            string trackingID = trackingRegistryKey.GetValue("trackid") as string;
                            string folder = trackingFolder.ToString();
                            string trackID = trackingID.ToString();                            
                            keyValuePairs.Add(trackID, folder);
                        }
                        catch (Exception)
                        {

                        }
                    }
                }
            }
            catch(Exception)
            {
                keyValuePairs.Clear();
                keyValuePairs = null;
            }
            return keyValuePairs;
        }

        /// <summary>
        /// Returns Fail when the registry read fails, and also when no entries are configured,
        /// since the loop never runs. Every parse and upload overwrites statusResult, so the result
        /// reflects only the last file processed, and a folder with no files leaves the earlier
        /// value in place.
        /// </summary>
        public async Task<BIUploadStatus> SendBIAllReportAsync()
        {
            BIUploadStatus statusResult = BIUploadStatus.Fail;

            return await Task.Run(() =>
            {
                Dictionary<string, string> trackingIdAndPaths = GetAllTrackIdAndPath();

                if (trackingIdAndPaths == null)
                {
                    return statusResult;
                }

                foreach (var trackingIdAndPath in trackingIdAndPaths)
                {
                    // The slot is taken before each folder's task and released after the blocking
                    // Wait returns, so each tracking folder finishes before the next starts.
                    _concurrencySemaphore.Wait();
                    // Unwrap is needed because StartNew with an async lambda returns Task<Task>;
                    // waiting only the outer task would return at the first await. Exceptions
                    // inside are swallowed, so Release below is still reached.
                    Task.Factory.StartNew(async () =>
                    {
                        try
                        {
                            string trackId = trackingIdAndPath.Key;
                            // Null means the folder is missing or holds no .abi files; oversized
                            // and old files are deleted inside the call and left out of the list.
                            List<string> list = GetAllAbiFileListByPath(trackingIdAndPath.Value);
                            
                            if (list != null)
                            {
                                //如果地方沒有abi的檔案就跳過
                                foreach (string filename in list)
                                {
                                    using (SemanticsStatistics statistics = new SemanticsStatistics(filename, _clientSerialNumber))
                                    {
                                        // Only a Success from parsing leads to an upload; any
                                        // other status becomes the current result and the loop
                                        // moves on to the next file.
                                        statusResult = await statistics.ParserAndStatistics();

                                        if (statusResult == BIUploadStatus.Success)
                                        {
                                            using (PayloadUploader payloadUploader = new PayloadUploader())
                                            {
                                                // Sent with this folder's tracking ID;
                                                // SendBIReportAsync passes an empty string here
                                                // instead.
                                                statusResult = payloadUploader.SendBIPayLoad(statistics.UploadPayload, filename, trackId);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }).Unwrap().Wait();
                    
                    _concurrencySemaphore.Release();

                }
                return statusResult;
            });
        }

        /// <summary>
        /// Returns PathFail before any work if either folder argument is null or empty, so both
        /// must be supplied even when only one holds files.
        /// </summary>
        public async Task<BIUploadStatus> SendBIReportAsync(string UapBISource, string DesktopBISource)
        {
            BIUploadStatus statusResult = BIUploadStatus.Fail;

            if (string.IsNullOrEmpty(UapBISource) || string.IsNullOrEmpty(DesktopBISource))
            {
                return BIUploadStatus.PathFail;
            }

                return await Task.Run(() =>
                {
                    // Stored in fields because GetAllAbiFileList reads the paths from there; these
                    // fields and _uploadFileList are shared by every call on this manager.
                    _uapBISource = UapBISource;
                    _desktopBISource = DesktopBISource;

                    // NoRecords or Fail from the scan is returned directly, and nothing is
                    // uploaded.
                    statusResult = GetAllAbiFileList();

                    if(statusResult != BIUploadStatus.Success)
                    {
                        return statusResult;
                    }
                    
                    foreach (string fileItem in _uploadFileList)
                    {
                        // Here the slot is taken inside the task and released in finally, so it is
                        // freed even if parsing throws; the outer Wait still keeps files
                        // sequential.
                        Task.Factory.StartNew(async () =>
                        {
                            try
                            {
                                _concurrencySemaphore.Wait();

                                using (SemanticsStatistics statistics = new SemanticsStatistics(fileItem, _clientSerialNumber))
                                {
                                    statusResult = await statistics.ParserAndStatistics();
                                    if (statusResult == BIUploadStatus.Success)
                                    {
                                        using (PayloadUploader payloadUploader = new PayloadUploader())
                                        {
                                            statusResult = payloadUploader.SendBIPayLoad(statistics.UploadPayload, fileItem, "");
                                        }
                                    }
                                }
                            }
                            catch(Exception)
                            {

                            }
                            finally
                            {
                                _concurrencySemaphore.Release();
                            }
                        }).Unwrap().Wait();
                    }
                    // Status of the last file processed, not a summary across all files.
                    return statusResult;
                });
            
        }

        /// <summary>
        /// Disposes only the semaphore; any later send call then fails when Wait throws
        /// ObjectDisposedException.
        /// </summary>
        public void Dispose()
        {
            try
            {                
                _concurrencySemaphore.Dispose();
            }
            catch (Exception)
            {

            }
            finally
            {
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Deletion errors are swallowed and the result is always true, so callers cannot tell
        /// whether the file is actually gone.
        /// </summary>
        private bool RemoveFile(FileInfo fnInfo)
        {
            try
            {
                fnInfo.Delete();
            }
            catch
            { }

            return true;
        }

        /// <summary>
        /// Merges .abi files from the UAP and desktop folders, either of which may be missing.
        /// Clears _uploadFileList first so nothing carries over from an earlier call. Returns
        /// NoRecords when no file is found or every file was deleted by the filters, and Fail on an
        /// unexpected error.
        /// </summary>
        private BIUploadStatus GetAllAbiFileList()
        {
            BIUploadStatus resultStatus = BIUploadStatus.NoRecords;

            try
            {
                List<string> ret = new List<string>();

                _uploadFileList.Clear();
                
                if (Directory.Exists(_uapBISource))
                {
                    ret = Directory.GetFiles(_uapBISource, "*.abi").ToList();
                }

                if (Directory.Exists(_desktopBISource))
                {
                    ret.AddRange(Directory.GetFiles(_desktopBISource, "*.abi").ToList());
                }
                
                if (ret.Count == 0)
                {
                    return BIUploadStatus.NoRecords;
                }

                foreach (string item in ret)
                {
                    // Per-file try, so a file that vanishes or cannot be read between listing and
                    // inspection is skipped without stopping the others.
                    try
                    {
                        FileInfo eachfile = new FileInfo(item);
                        //check file size
                        if(eachfile.Length >= 52428800)
                        {
                            RemoveFile(eachfile);
                        }
                        //check datetime over 180 days
                        else if (DateTime.Now > eachfile.LastWriteTime.AddDays(180))
                        {
                            RemoveFile(eachfile);
                        }
                        else
                        {
                            _uploadFileList.Add(item);
                        }
                    }
                    catch(Exception)
                    {

                    }
                }

                resultStatus = _uploadFileList.Count > 0 ? BIUploadStatus.Success : BIUploadStatus.NoRecords;
            }
            catch (Exception)
            {
                resultStatus = BIUploadStatus.Fail;
            }

            return resultStatus;

        }
        /// <summary>
        /// Same size and age filtering as GetAllAbiFileList, for one folder, but the result
        /// differs: null when the folder is missing, holds no .abi files or cannot be listed, and
        /// an empty list when every file found was deleted.
        /// </summary>
        private List<string> GetAllAbiFileListByPath(string path)
        {
            List<string> list = new List<string>();
            List<string> ret = new List<string>();
            try
            {
                if (Directory.Exists(path))
                {
                    list = Directory.GetFiles(path, "*.abi").ToList();
                }
                if (list.Count > 0)
                {
                    foreach (string item in list)
                    {
                        try
                        {
                            FileInfo eachfile = new FileInfo(item);
                            //check file size
                            if (eachfile.Length >= 52428800L)
                            {
                                RemoveFile(eachfile);
                            }
                            //check datetime over 180 days
                            else if (DateTime.Now > eachfile.LastWriteTime.AddDays(180))
                            {
                                RemoveFile(eachfile);
                            }
                            else
                            {
                                ret.Add(item);
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }
                }
                else return null;
            }
            catch(Exception)
            {
                ret = null;
            }

            return ret;

        }
    }    
}
