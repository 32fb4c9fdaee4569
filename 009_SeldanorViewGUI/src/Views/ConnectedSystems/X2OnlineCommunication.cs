/*
 * Wraps the X2 web API behind one class. It builds one service client for each of four contracts
 * from the same connection string, and each method forwards to the matching client. The query and
 * download calls run through a helper that swallows fault, communication and timeout exceptions.
 * Those calls return null when the remote call fails. Every add or approve operation, and the
 * software listing, throws NotSupportedException instead of calling the service.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using RaySafe.X2.WebAPI.Client;
using RaySafe.X2.WebAPI.Contracts;
using RaySafe.X2.WebAPI.Models;

namespace Seldanor.View.GUI.Views.ConnectedSystems
{
    public sealed class X2OnlineCommunication : IX2OnlineCommunication, IHostWebService, IInstrumentsWebService, ISoftwareWebService, IUpdatesWebService
    {
        /// <summary>
        /// Each contract has its own client, and all four share the connection string passed to the
        /// constructor.
        /// </summary>
        private readonly WebService<IHostWebService> hostService;
        private readonly WebService<IInstrumentsWebService> instrumentService;
        private readonly WebService<ISoftwareWebService> softwareService;
        private readonly WebService<IUpdatesWebService> updatesService;
        public X2OnlineCommunication(string connectionString)
        {
            hostService = new WebService<IHostWebService>(connectionString);
            instrumentService = new WebService<IInstrumentsWebService>(connectionString);
            softwareService = new WebService<ISoftwareWebService>(connectionString);
            updatesService = new WebService<IUpdatesWebService>(connectionString);
        }

        public void IsAlive()
        {
            // This call bypasses the exception helper, so communication failures reach the caller.
            hostService.Call(s => s.IsAlive());
        }

        public void AddInstrument(AddInstrumentRequest request)
        {
            throw new NotSupportedException();
        }

        public void ApproveInstrumentSoftware(ApproveInstrumentRequest request)
        {
            throw new NotSupportedException();
        }

        public IsInstrumentUpdateAvailableResponse IsUpdateAvailable(IsInstrumentUpdateAvailableRequest request)
        {
            // The variable starts as null and is only assigned if the call completes. A caught
            // failure therefore yields null.
            IsInstrumentUpdateAvailableResponse response = null;
            HandleExceptions(() =>
            {
                response = instrumentService.Call(s => s.IsUpdateAvailable(request));
            });
            return response;
        }

        public List<InstrumentSoftwareVersionResponse> ListInstrumentsSoftware(List<string> serialNumbers)
        {
            throw new NotSupportedException();
        }

        public void AutomaticallyApproveSoftware(string serialNumber, bool allowLatest)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This overload takes the software request type, not the instrument one, and so goes to
        /// the software service.
        /// </summary>
        public IsSoftwareUpdateAvailableResponse IsUpdateAvailable(IsSoftwareUpdateAvailableRequest request)
        {
            IsSoftwareUpdateAvailableResponse response = null;
            HandleExceptions(() =>
            {
                response = softwareService.Call(s => s.IsUpdateAvailable(request));
            });
            return response;
        }

        public DownloadInstrumentUpdateResponse DownloadInstrumentSoftware(DownloadInstrumentUpdateRequest request)
        {
            DownloadInstrumentUpdateResponse response = null;
            HandleExceptions(() =>
            {
                response = updatesService.Call(s => s.DownloadInstrumentSoftware(request));
            });
            return response;
        }

        public DownloadSoftwareUpdateResponse DownloadSoftware(DownloadSoftwareUpdateRequest request)
        {
            DownloadSoftwareUpdateResponse response = null;
            HandleExceptions(() =>
            {
                response = updatesService.Call(s => s.DownloadSoftware(request));
            });
            return response;
        }

        /// <summary>
        /// Only the three listed exception types are absorbed. Anything else, such as an argument
        /// error, still propagates.
        /// </summary>
        private static void HandleExceptions(Action action)
        {
            try
            {
                action.Invoke();
            }
            catch (FaultException)
            {
            }
            catch (CommunicationException)
            {
            }
            catch (TimeoutException)
            {
            }
        }
    }
}
