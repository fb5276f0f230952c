/*
 * Defines the protobuf-net contracts for usage tracking data, plus a helper that converts them to
 * bytes and back. Event records (BITrackingEventDataSet) are grouped under a set of environment
 * strings (BITrackingEventConfigSet). Those groups travel inside BITrackingClientReportData,
 * together with device and tracking identifiers. BITrackingClientEncryptedData carries string Code
 * and Package members beside the same Track fields. The two set types define value equality over
 * their identifying members, and ProtobufSerializer serializes any of these classes under a static
 * lock, turning every failure into a null result.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.IO;

namespace BusinessIntelligence.ProtoBuf
{
#pragma warning disable 0618

    /// <summary>
    /// Single tracked event; the ProtoMember numbers are the wire tags, so changing one stops old
    /// data from mapping onto the same property.
    /// </summary>
    [ProtoContract]
    public class BITrackingEventDataSet
    {
        /// <summary>
        /// Two nulls are equal and one null is not; "is null" is used because "== null" would call
        /// this operator again and recurse. Otherwise the six members EventSubject, EventCategory,
        /// EventAppID, EventAction, EventLabel and EventPage must all match, while EventCount and
        /// myFormatVer are ignored, so two records differing only in count compare equal.
        /// </summary>
        public static bool operator ==(BITrackingEventDataSet x, BITrackingEventDataSet y)
        {
            bool rt = false;

            if (x is null)
            {
                return y is null;
            }

            if (y is null)
            {
                return false;
            }

            if (x.EventSubject == y.EventSubject && x.EventCategory == y.EventCategory && x.EventAppID == y.EventAppID
                && x.EventAction == y.EventAction && x.EventLabel == y.EventLabel && x.EventPage == y.EventPage)
            {
                rt = true;
            }
            return rt;

        }

        /// <summary>
        /// Written-out negation of ==: true when exactly one side is null or any of the same six
        /// members differs; a member added to one of ==, != and Equals must be added to all three.
        /// </summary>
        public static bool operator !=(BITrackingEventDataSet x, BITrackingEventDataSet y)
        {
            bool rt = false;

            if (x is null)
            {
                return !(y is null);
            }

            if (y is null)
            {
                return true;
            }

            if (x.EventSubject != y.EventSubject || x.EventCategory != y.EventCategory || x.EventAppID != y.EventAppID
                || x.EventAction != y.EventAction || x.EventLabel != y.EventLabel || x.EventPage != y.EventPage)
            {
                rt = true;
            }
            return rt;

        }

        /// <summary>
        /// Same six-member comparison as ==, returning false for null or an object of another type;
        /// string members use ordinal, case-sensitive string equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            bool rt = false;

            if (obj == null)
                return rt;

            if (!(obj is BITrackingEventDataSet p))
            {
                return rt;
            }

            if (this.EventSubject == p.EventSubject && this.EventCategory == p.EventCategory && this.EventAppID == p.EventAppID
                && this.EventAction == p.EventAction && this.EventLabel == p.EventLabel && this.EventPage == p.EventPage)
            {
                rt = true;
            }
            return rt;
        }

        /// <summary>
        /// XORs, starting from 0, the hash codes of the FieldInfo objects that GetFields returns
        /// for this type.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 0;
            var hashfields = typeof(BITrackingEventDataSet).GetFields();

            foreach (var field in hashfields)
            {
                hash ^= field.GetHashCode();
            }
            return hash;
        }

        [ProtoMember(1)]     
        public int EventSubject { get; set; }

        [ProtoMember(2)]    
        public string EventCategory { get; set; }

        [ProtoMember(3)]      
        public int EventAppID { get; set; }
      
        [ProtoMember(4)]
        public int EventAction { get; set; }

        [ProtoMember(5)]
        public int EventPage { get; set; }

        [ProtoMember(6)]
        public int EventCount { get; set; }

        [ProtoMember(7)]    
        public string EventLabel { get; set; }

        [ProtoMember(8)]  
        public int myFormatVer { get; set; }

        /// <summary>
        /// New records carry format version 2, which is written as tag 8 on serialization.
        /// </summary>
        public BITrackingEventDataSet()
        {
            myFormatVer = 2;
        }
    }

    /// <summary>
    /// Groups event records under the four environment strings UI_Language, UAP_Version,
    /// Service_Version and CallerOSVersion.
    /// </summary>
    [ProtoContract]
    public class BITrackingEventConfigSet
    {
        /// <summary>
        /// Equality uses only the four environment strings; Client_Events and myFormatVer are not
        /// compared, so two groups with the same environment but different event lists are equal.
        /// </summary>
        public static bool operator ==(BITrackingEventConfigSet x, BITrackingEventConfigSet y)
        {
            bool rt = false;

            if (x is null)
            {
                return y is null;
            }

            if (y is null)
            {
                return false;
            }

            if (x.UI_Language == y.UI_Language && x.UAP_Version == y.UAP_Version
                && x.Service_Version== y.Service_Version && x.CallerOSVersion == y.CallerOSVersion)
            {
                rt = true;
            }
            return rt;
        }

        /// <summary>
        /// Negation of ==: true when only one side is null or any of the four strings differs.
        /// </summary>
        public static bool operator !=(BITrackingEventConfigSet x, BITrackingEventConfigSet y)
        {
            bool rt = false;

            if (x is null)
            {
                return !(y is null);
            }

            if (y is null)
            {
                return true;
            }

            if (x.UI_Language != y.UI_Language || x.UAP_Version != y.UAP_Version || x.Service_Version != y.Service_Version
                || x.CallerOSVersion != y.CallerOSVersion)
            {
                rt = true;
            }
            return rt;

        }

        public override bool Equals(object obj)
        {
            bool rt = false;

            if (obj == null)
                return rt;

            if(!(obj is BITrackingEventConfigSet p))
            {
                return rt;
            }

            if(this.UI_Language == p.UI_Language && this.UAP_Version == p.UAP_Version && this.Service_Version == p.Service_Version
                && this.CallerOSVersion == p.CallerOSVersion)
            {
                rt = true;
            }
            return rt;
        }

        /// <summary>
        /// Same XOR over the FieldInfo hash codes from GetFields as in BITrackingEventDataSet,
        /// starting from 0.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 0;
            var hashfields = typeof(BITrackingEventConfigSet).GetFields();

            foreach (var field in hashfields)
            {
                hash ^= field.GetHashCode();
            }
            return hash;
        }

        [ProtoMember(1)]
        public string UI_Language { get; set; }

        [ProtoMember(2)]
        public string UAP_Version { get; set; }

        [ProtoMember(3)]
        public string Service_Version { get; set; }

        [ProtoMember(4)]
        public string CallerOSVersion { get; set; }

        [ProtoMember(5)]
        public List<BITrackingEventDataSet> Client_Events { get; set; }

        [ProtoMember(6)]
        public int myFormatVer { get; set; }

        /// <summary>
        /// A new group starts with an empty event list and empty strings, so the compared members
        /// are non-null, and format version 1.
        /// </summary>
        public BITrackingEventConfigSet()
        {
            Client_Events = new List<BITrackingEventDataSet>();

            UI_Language = string.Empty;
            UAP_Version = string.Empty;
            Service_Version = string.Empty;
            CallerOSVersion = string.Empty;

            myFormatVer = 1;
        }

        /// <summary>
        /// Copies p's four environment strings and stores k itself as the event list, so later
        /// changes to k show in this group; a null p throws NullReferenceException on the first
        /// line.
        /// </summary>
        public BITrackingEventConfigSet(BITrackingEventConfigSet p, List<BITrackingEventDataSet> k)
        {
            UI_Language = p.UI_Language;
            UAP_Version = p.UAP_Version;
            Service_Version = p.Service_Version;
            CallerOSVersion = p.CallerOSVersion;            
            this.Client_Events = k;

            myFormatVer = 1;
        }       
    }

    /// <summary>
    /// Top-level report: tracking and device identifiers, a serial counter, client times and the
    /// event groups in BITrackingEventGroups.
    /// </summary>
    [ProtoContract]
    public class BITrackingClientReportData
    {
        [ProtoMember(1)]
        public string Track_ID { get; set; }

        [ProtoMember(2)]
        public string Track_ProtocolVer { get; set; }

        [ProtoMember(3)]
        public long Track_Serial_Count { get; set; }

        [ProtoMember(4)]
        public DateTime Client_utcDateTime { get; set; }

        [ProtoMember(5)]
        public string SerialNumber { get; set; }
      
        [ProtoMember(6)]
        public string Client_RandomUUID { get; set; }

        [ProtoMember(7)]
        public string Client_DeviceModel { get; set; }

        [ProtoMember(8)]
        public int Client_DeviceProductType { get; set; }

        [ProtoMember(9)]
        public string Client_CallerAppName { get; set; }

        [ProtoMember(10)]
        public DateTime Client_ManufacturingDate { get; set; }

        [ProtoMember(11)]
        public List<BITrackingEventConfigSet> BITrackingEventGroups { get; set; }

        [ProtoMember(12)]
        public int myFormatVer { get; set; }

        [ProtoMember(13)]
        public byte[] Code { get; set; }

        [ProtoMember(14)]
        public string Code2 { get; set; }

        [ProtoMember(15)]
        public string Code3 { get; set; }


        /// <summary>
        /// Defaults shared by both constructors: an empty group list, a fixed manufacturing date
        /// and "n/a" as UUID; Track_ID, Track_ProtocolVer, SerialNumber, Client_CallerAppName and
        /// Code stay null.
        /// </summary>
        public void  BITrackingClientReportData_base()
        {
            BITrackingEventGroups = new List<BITrackingEventConfigSet>();
            Client_ManufacturingDate = new DateTime(1900, 1, 1);
            Client_RandomUUID = "n/a";
            Client_DeviceModel = string.Empty;
            Client_DeviceProductType = 0;
            Code2 = string.Empty;
            Code3 = string.Empty;
        }

        /// <summary>
        /// The parameterless form sets myFormatVer to -1, which sets it apart from a report built
        /// with the int overload.
        /// </summary>
        public BITrackingClientReportData()
        {
            BITrackingClientReportData_base();
            myFormatVer = -1;
        }

        /// <summary>
        /// The argument is never read; choosing this overload only makes myFormatVer 2 instead of
        /// -1.
        /// </summary>
        public BITrackingClientReportData(int forSerialize)
        {
            BITrackingClientReportData_base();
            myFormatVer = 2;
        }
    }

    /// <summary>
    /// Both constructors set Code to empty and differ only in myFormatVer: -1 without an argument,
    /// 1 with one whose value is not read.
    /// </summary>
    [ProtoContract]
    public class BITrackingClientEncryptedData
    {
        [ProtoMember(1)]
        public string Track_ID { get; set; }

        [ProtoMember(2)]
        public string Track_ProtocolVer { get; set; }

        [ProtoMember(3)]
        public string Code { get; set; }

        [ProtoMember(4)]
        public string Package { get; set; }

        [ProtoMember(5)]
        public int myFormatVer { get; set; }

        public BITrackingClientEncryptedData()
        {
            Code = string.Empty;
            myFormatVer = -1;
        }

        public BITrackingClientEncryptedData(int forSerialize)
        {
            Code = string.Empty;            
            myFormatVer = 1;
        }
    }

    internal class ProtobufSerializer
    {
        /// <summary>
        /// Separate static locks, so serializations run one at a time and deserializations run one
        /// at a time, but one of each may overlap.
        /// </summary>
        private static object SerializeLock = new object();

        private static object DeserializeLock = new object();

        /// <summary>
        /// Returns null both for a null record and for any exception during serialization, so a
        /// null result does not say which happened; on success returns the whole stream via
        /// ToArray.
        /// </summary>
        internal static byte[] PBSerialize<T>(T record) where T : class
        {
            if (null == record) return null;

            try
            {
                lock (SerializeLock)
                {
                    using (var stream = new MemoryStream())
                    {
                        global::ProtoBuf.Serializer.Serialize(stream, record);
                        return stream.ToArray();
                    }
                }
            }
            catch
            {

            }
            return null;
        }

        /// <summary>
        /// Returns default(T), which is null under the class constraint, for null input or any
        /// exception such as malformed bytes; any non-null array, even an empty one, is handed to
        /// the library.
        /// </summary>
        internal static T PBDeserialize<T>(byte[] data) where T : class
        {
            if (null == data)
                return default(T);

            try
            {
                lock (DeserializeLock)
                {
                    T result = default(T);
                    using (var stream = new MemoryStream(data))
                    {
                        result = global::ProtoBuf.Serializer.Deserialize<T>(stream);
                    }
                    return result;
                }
            }
            catch (Exception)
            {

            }
            return default(T);
        }
    }
    
#pragma warning restore 0618
}
