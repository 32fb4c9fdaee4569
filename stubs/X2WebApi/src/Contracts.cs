// Stand-in for the instrument maker's web API client (not served): the service contracts that the
// viewer calls, answered through WebService<T>.
using RaySafe.X2.WebAPI.Models;

namespace RaySafe.X2.WebAPI.Contracts
{
    public interface IHostWebService
    {
        void IsAlive();
    }

    public interface IInstrumentsWebService
    {
        IsInstrumentUpdateAvailableResponse IsUpdateAvailable(IsInstrumentUpdateAvailableRequest request);
    }

    public interface ISoftwareWebService
    {
        IsSoftwareUpdateAvailableResponse IsUpdateAvailable(IsSoftwareUpdateAvailableRequest request);
    }

    public interface IUpdatesWebService
    {
        DownloadInstrumentUpdateResponse DownloadInstrumentSoftware(DownloadInstrumentUpdateRequest request);
        DownloadSoftwareUpdateResponse DownloadSoftware(DownloadSoftwareUpdateRequest request);
    }
}
