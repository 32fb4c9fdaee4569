/*
 * Describes connection failures. Failure names the kind, InstrumentFailureArgs carries it through
 * failure events together with the connection type, exception, instrument name and address, and
 * FailureStrings turns the kind into localized text.
 */
using System;
using Seldanor.View.Language;

namespace Seldanor.View.Domain.InstrumentCommunication
{
    public enum Failure
    {
        ConnectionFailUnknownReason,
        ConnectionLost
    }

    public class InstrumentFailureArgs : EventArgs
    {
        public Failure Failure { get; set; }
        public ConnectionType ConnectionType { get; set; }
        public bool WasConnected { get; set; }
        public Exception Exception { get; set; }
        public string InstrumentName { get; set; }
        public string ConnectionAddress { get; set; }
    }

    /// <summary>
    /// The text shown for a failure.
    /// </summary>
    public static class FailureStrings
    {
        public static string GetString(Failure failure)
        {
            switch (failure)
            {
                // Only the connect failure has its own text; ConnectionLost and any other value
                // fall to the default.
                case Failure.ConnectionFailUnknownReason:
                    return Strings.X2Controller_base_unit_connect_fail;
                default:
                    return Strings.Error_BU_DisconnectedDuringTransfer;
            }
        }

        /// <summary>The text for a failure; the same in every situation.</summary>
        public static string GetString(Failure failure, ConnectionType connectionType, InstrumentStates state,
            ConnectionMode connectionMode)
        {
            // The connection type, state and mode are accepted but do not change the result.
            return GetString(failure);
        }
    }
}
