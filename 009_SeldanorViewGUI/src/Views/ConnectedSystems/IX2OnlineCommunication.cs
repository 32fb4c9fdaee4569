using RaySafe.X2.WebAPI.Contracts;

namespace Seldanor.View.GUI.Views.ConnectedSystems
{
    /// <summary>
    /// The maker's web service as the program talks to it: its host, instrument, software and update services.
    /// </summary>
    public interface IX2OnlineCommunication : IHostWebService, IInstrumentsWebService, ISoftwareWebService, IUpdatesWebService
    {
    }
}
