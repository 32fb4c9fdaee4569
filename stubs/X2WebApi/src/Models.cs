// Stand-in for the instrument maker's web API client (not served): the requests and answers that the
// viewer sends and reads, as plain data contracts.
namespace RaySafe.X2.WebAPI.Models
{
    // Named by X2OnlineCommunication's members that are not called (they throw NotSupportedException).
    public class AddInstrumentRequest
    {
    }

    public class ApproveInstrumentRequest
    {
    }

    public class InstrumentSoftwareVersionResponse
    {
    }

    public class IsInstrumentUpdateAvailableRequest
    {
        public string SerialNumber { get; set; }
        public string CurrentVersion { get; set; }
    }

    public class IsInstrumentUpdateAvailableResponse
    {
        public bool IsUpdateAvailable { get; set; }
        public string Version { get; set; }
    }

    public class IsSoftwareUpdateAvailableRequest
    {
        public int PcInterfaceGeneration { get; set; }
        public string CurrentVersion { get; set; }
    }

    public class IsSoftwareUpdateAvailableResponse
    {
        public bool IsUpdateAvailable { get; set; }
        public string Version { get; set; }
    }

    public class DownloadInstrumentUpdateRequest
    {
        public string SerialNumber { get; set; }
        public string Version { get; set; }
    }

    public class DownloadInstrumentUpdateResponse
    {
        public string FileName { get; set; }
        public byte[] Data { get; set; }
    }

    public class DownloadSoftwareUpdateRequest
    {
        public string Version { get; set; }
    }

    public class DownloadSoftwareUpdateResponse
    {
        public string FileName { get; set; }
        public byte[] Data { get; set; }
    }
}
