/*
 * Type codes for download segments: 101 to 104 for the request messages, 111 to 114 for the send
 * messages.
 */
namespace MelbeMex.Transport.GenericProtocol.Downloads
{
    public enum DownloadSegmentTypes
    {
        RequestDownloadHeader = 101,
        RequestDownloadSegment = 102,
        RequestDownloadVerify = 103,
        SendConfigurationError = 104,

        SendDownloadHeader = 111,
        SendDownloadSegment = 112,
        SendDownloadVerification = 113,
        SendDownloadAbort = 114,
    }
}
