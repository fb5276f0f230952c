/*
 * Result codes for the record parser and the payload uploader; Success is 0, the default value.
 */
using BusinessIntelligence.Collection;
using BusinessIntelligenceTransfer.Statistics;
using BusinessIntelligenceTransfer.Uploader;
using BusinessIntelligence.ProtoBuf;
using Microsoft.Win32;

namespace BusinessIntelligenceTransfer
{
    public enum BIUploadStatus
    {
        Success = 0,
        Fail = 1,
        PathFail = 2,
        NoRecords = 3,
        SendFail = 4
    };
}
