/*
 * Converts class instances to and from protobuf-net byte arrays, returning null instead of
 * throwing on null input or on any serialization error. Each direction has its own static lock, so
 * serializations run one at a time and so do deserializations, but one of each may overlap.
 */
using BusinessIntelligence.ProtoBuf;
using System;
using System.Net.Http;
using ProtoBuf;
using System.IO;

namespace BusinessIntelligenceTransfer.Uploader
{
    internal sealed class ProtoBuffer
    {
        static object Serializelocker = new object();

        static object Deserializelocker = new object();

        internal static byte[] ProtoSerialize<T>(T record) where T : class
        {
            if (null == record) return null;

            try
            {
                lock (Serializelocker)
                {
                    using (var stream = new MemoryStream())
                    {
                        ProtoBuf.Serializer.Serialize(stream, record);
                        // ToArray copies only the bytes written, not the stream's unused buffer
                        // capacity.
                        return stream.ToArray();
                    }
                }
            }
            catch (Exception)
            {

            }
            return null;
        }
        /// <summary>
        /// T is a reference type, so default(T) is null, and callers cannot tell null input from
        /// corrupt data.
        /// </summary>
        internal static T ProtoDeserialize<T>(byte[] data) where T : class
        {
            if (null == data)
                return default(T);

            try
            {
                lock (Deserializelocker)
                {
                    T result = default(T);
                    using (var stream = new MemoryStream(data))
                    {
                        result = ProtoBuf.Serializer.Deserialize<T>(stream);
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
}
