using BusinessIntelligence.Collection;
using BusinessIntelligence.ProtoBuf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading.Tasks;

namespace BusinessIntelligenceTransfer.Statistics
{
    sealed class SemanticsStatistics : IDisposable
    {
        public SemanticsStatistics(string filePath, string clientSerialNumber)
        {
            _statisticsContainer = new Dictionary<BITrackingEventConfigSet, BITrackingEventConfigSet>();
            _filePath = filePath;
            _clientSerialNumber = clientSerialNumber;
            _currentConfig = null;
        }

        public async Task<BIUploadStatus> ParserAndStatistics()
        {
            BIUploadStatus Result = BIUploadStatus.Fail;
            if (!File.Exists(_filePath))
            {
                return BIUploadStatus.PathFail;
            }

            return await Task.Run( () =>
            {

                try
                {
                    string line;
                    using (StreamReader file = new StreamReader(_filePath))
                    {
                        AesDesktopEncryptDecrypt aesdecrypt = new AesDesktopEncryptDecrypt(_clientSerialNumber);


                        while ((line = file.ReadLine()) != null)
                        {
                            string normalsource = aesdecrypt.Decrypt(line);
                            string recordInfo = PostProcessSpecialCharacter(normalsource);
                            RecordType Type = GetRecordType(recordInfo);
                            MergeStatisticsRecord(recordInfo, Type);
                           
                            line = string.Empty;
                        }
#if DEBUG
                        System.Diagnostics.Debug.Print("Record merge finish >");
#endif
                        file.Close();

                        Result = CheckStatisticsListCount();
                    }

#if DEBUG
                    System.Diagnostics.Debug.Print("Parse & merge finish status : " + Result);
#endif
                }
                catch (Exception e)
                {
#if DEBUG
                    Console.WriteLine(e.Message);
#endif

                }
                return Result;
            });



        }
  
        #region Private Operations

        private string PostProcessSpecialCharacter(string source)
        {
            return source.Replace("\\", "\\\\");
        }

        enum RecordType { EVENT, CONFIG, UNKNOWN=99 };

        private RecordType GetRecordType(string info)
        {
            bool IsFind = false;
            int result = 0;
            string[] KeyWords = { "EventSubject", "UI_Language" };
            if (string.IsNullOrEmpty(info)) return RecordType.UNKNOWN;

            foreach (string keyword in KeyWords)
            {
                if (info.Contains(keyword))
                {
                    IsFind = true;
                    break;
                } else
                {
                    result++;
                }

            }
            return IsFind?(RecordType)result : RecordType.UNKNOWN;
         }

        private void MergeStatisticsRecord(string recordInfo,RecordType type = RecordType.UNKNOWN)
        {
            switch (type)
            {
                case RecordType.EVENT:
                    StatisticsBatchRecords(recordInfo);
                    break;
                case RecordType.CONFIG:
                    SetConfiguration(recordInfo);
                    break;
            }

        }

        private void SetConfiguration(string recordInfo)
        {
            BITrackingEventConfigSet dataSet = new BITrackingEventConfigSet();
            dataSet = GiftBoxRecordCast(dataSet, recordInfo);
            if(dataSet != null && !_statisticsContainer.ContainsKey(dataSet))
            {
                _currentConfig = dataSet;
                _statisticsContainer.Add(_currentConfig,new BITrackingEventConfigSet());
                #if DEBUG
                 System.Diagnostics.Debug.Print("Create a new inline confgi : " + dataSet.UI_Language);
                #endif
            } else
            {
                _currentConfig = dataSet;
            }

            

        }

        private void StatisticsBatchRecords(string recordInfo)
        {


            BITrackingEventDataSet dataSet;
            try
            {
                resultIndex = index = 0;
                dataSet = new BITrackingEventDataSet();
                dataSet = GiftBoxRecordCast<BITrackingEventDataSet>(dataSet, recordInfo);
                if (dataSet == null) return;

                if (_statisticsContainer[_currentConfig].Client_Events.Where(sv =>
                {
                    return CountIndex(sv, dataSet);

                }).ToList().Count > 0)
                {
                    _statisticsContainer[_currentConfig].Client_Events[resultIndex].EventCount += dataSet.EventCount;
                    
                }
                else
                {
                    _statisticsContainer[_currentConfig].Client_Events.Add(dataSet);
                    
                }
#if DEBUG
                System.Diagnostics.Debug.Print("Merge record : " + dataSet.EventLabel);
#endif

            }
            catch (Exception e)
            {
#if DEBUG
                System.Diagnostics.Debug.Print("Record event type, Parser process occurs exception : " + e.Message);
#endif
            }



        }

        private bool CountIndex(BITrackingEventDataSet sv,BITrackingEventDataSet ev)
        {
            bool IsEqual = sv == ev;
            if(IsEqual)
            {
                resultIndex = index;
            }
            index++;
            return IsEqual;
        }

        private void RemoveFile()
        {
            try
            {
                File.Delete(_filePath);
            }
            catch (Exception e)
            {
#if DEBUG
                System.Diagnostics.Debug.Print("Remove record file occurs exception : " + e.Message);
#endif
            }

        }

        private BIUploadStatus CheckStatisticsListCount()
        {
            if (_statisticsContainer.Count == 0)
            {
                Task.Run(() => { RemoveFile();});
                return BIUploadStatus.NoRecords;
            }
            if (_statisticsContainer.Where(k => k.Value.Client_Events.Count > 0).Count() == 0)
            {
                Task.Run(() => { RemoveFile();});
                return BIUploadStatus.NoRecords;
            }
            return BIUploadStatus.Success;
        }
              
        //After deserialize a giftbox record , cast to needed class
        private T GiftBoxRecordCast<T>(T tc, string info) where T : class
        {
            try
            {
                MemoryStream jm = new MemoryStream(UTF8Encoding.UTF8.GetBytes(info));
                DataContractJsonSerializer js = new DataContractJsonSerializer(tc.GetType());



                Object p = js.ReadObject(jm);
                jm.Close();

                return (T)p;
            }
            catch (Exception e)
            {
#if DEBUG
                System.Diagnostics.Debug.Print("Record cast occurs exception : " + e.Message);
#endif
                return null;
            }

        }

        #endregion

        #region IDisposable
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Property
        public Dictionary<BITrackingEventConfigSet, BITrackingEventConfigSet> UploadPayload
        {
            get { return this._statisticsContainer; }
        }

        private string _filePath;       
        private Dictionary<BITrackingEventConfigSet, BITrackingEventConfigSet>_statisticsContainer;
        private BITrackingEventConfigSet _currentConfig;
        private int resultIndex, index;
        private string _clientSerialNumber;
        #endregion
    }

}
