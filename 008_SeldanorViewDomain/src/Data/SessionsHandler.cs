/*
 * Keeps the list of open session controllers and which one is active, and raises an event when a
 * session is added, removed or made active. Sessions come from an injected factory. The instrument
 * list is read through a delegate on each use, so it always reflects the current instruments. Bind
 * keeps the link between a session and an instrument in both directions, and an instrument points
 * back to at most one session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Seldanor.View.Domain.InstrumentCommunication;
using Seldanor.View.Domain.Session;

namespace Seldanor.View.Domain.Data
{
    /// <summary>
    /// The open sessions and the active one.
    /// </summary>
    public interface ISessionsHandler
    {
        /// <summary>
        /// Raised after the session is in AllSessionControllers and bound, but before it becomes
        /// the active session.
        /// </summary>
        event Action<ISessionController> SessionAdded;
        event Action<ISessionController> SessionDeleted;
        /// <summary>Raised with the previous and the new active session.</summary>
        event Action<ISessionController[]> ActiveSessionChanged;

        ISessionController ActiveSession { get; set; }
        List<ISessionController> AllSessionControllers { get; }

        ISessionController AddSessionController(string name, IInstrumentController instrumentController);
        void SetSessionById(string id);
        void RemoveSession(ISessionController sessionController);
        void CreateSessionsForAllConnectedInstruments();
    }

    public sealed class SessionsHandler : ISessionsHandler
    {
        private readonly Func<SessionController> createSessionController;
        /// <summary>
        /// Called again on every use rather than cached, so newly found instruments are included.
        /// </summary>
        private readonly Func<IEnumerable<IInstrumentController>> instrumentControllers;
        private ISessionController activeSession;

        public SessionsHandler(Func<SessionController> createSessionController,
            Func<IEnumerable<IInstrumentController>> instrumentControllers)
        {
            this.createSessionController = createSessionController;
            this.instrumentControllers = instrumentControllers;
        }

        public event Action<ISessionController> SessionAdded;
        public event Action<ISessionController> SessionDeleted;
        public event Action<ISessionController[]> ActiveSessionChanged;

        public List<ISessionController> AllSessionControllers { get; } = new List<ISessionController>();

        public ISessionController ActiveSession
        {
            get => activeSession;
            set
            {
                // Setting the same session again raises no event.
                if (activeSession == value)
                {
                    return;
                }
                var previous = activeSession;
                activeSession = value;
                // Index 0 is the previous session and index 1 the new one. Either can be null: the
                // first at the first activation, the second after the last session is removed.
                ActiveSessionChanged?.Invoke(new[] { previous, value });
            }
        }

        /// <summary>
        /// Opens a new session, bound to the instrument if one is given, and makes it the active one.
        /// </summary>
        public ISessionController AddSessionController(string name, IInstrumentController instrumentController)
        {
            var sessionController = createSessionController();
            // The session is added to the list before the events, so handlers already find it in
            // AllSessionControllers. The activation comes last, so SessionAdded always fires
            // before ActiveSessionChanged.
            AllSessionControllers.Add(sessionController);
            if (instrumentController != null)
            {
                Bind(sessionController, instrumentController);
            }
            SessionAdded?.Invoke(sessionController);
            ActiveSession = sessionController;
            return sessionController;
        }

        /// <summary>Binds an instrument to a session: the session's measurements come from it.</summary>
        public static void Bind(ISessionController sessionController, IInstrumentController instrumentController)
        {
            // An instrument serves one session, so a different session that still holds this
            // instrument loses it.
            if (instrumentController.SessionController != null && instrumentController.SessionController != sessionController)
            {
                instrumentController.SessionController.InstrumentController = null;
            }
            sessionController.InstrumentController = instrumentController;
            // The session always records the instrument. The instrument records the session only
            // while it is connected, so a disconnected instrument keeps a null back-link.
            if (ConnectionHelper.IsConnected(instrumentController))
            {
                instrumentController.SessionController = sessionController;
            }
        }

        public void SetSessionById(string id)
        {
            // An unknown id makes the active session null.
            ActiveSession = AllSessionControllers.FirstOrDefault(it => it.Id == id);
        }

        public void RemoveSession(ISessionController sessionController)
        {
            // If the session is unknown or already removed, nothing changes and no event fires.
            if (!AllSessionControllers.Remove(sessionController))
            {
                return;
            }
            var instrumentController = sessionController.InstrumentController;
            // The instrument's back-link is cleared only if it still points here. An instrument
            // rebound to another session keeps that link.
            if (instrumentController?.SessionController == sessionController)
            {
                instrumentController.SessionController = null;
            }
            sessionController.InstrumentController = null;
            SessionDeleted?.Invoke(sessionController);
            if (ActiveSession == sessionController)
            {
                // The first remaining session becomes active, or null if none remain.
                ActiveSession = AllSessionControllers.FirstOrDefault();
            }
        }

        /// <summary>Opens a session for each connected instrument that has none.</summary>
        public void CreateSessionsForAllConnectedInstruments()
        {
            // The query is turned into a list before the loop, so the sessions created inside it
            // do not run against a live enumeration.
            foreach (var instrumentController in instrumentControllers().Where(ConnectionHelper.IsConnected).ToList())
            {
                // Bind has just set the back-link of a connected instrument, so calling this again
                // opens no duplicate sessions.
                if (instrumentController.SessionController == null)
                {
                    AddSessionController(instrumentController.DisplayName, instrumentController);
                }
            }
        }
    }
}
