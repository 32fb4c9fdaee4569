/*
 * Decides whether an instrument controller is connected, and whether to a given base unit. It does
 * this by matching the serial number parsed from the unit's name against the controller's reported
 * identity. IsConnectedTo first checks the state through IsConnected, then extracts and compares.
 */
#region Using Directives

using Seldanor.View.Domain.InstrumentCommunication.SdkAdapter;

#endregion

namespace Seldanor.View.Domain.InstrumentCommunication
{
    public class ConnectionHelper
    {
        public static string ExtractSerialNoFromBaseUnitName(string name)
        {
            if (string.IsNullOrEmpty(name)) return "----";
            // Text after the first hyphen, or failing that an en dash, is the serial: "Unit -
            // 1234" yields "1234", while "Unit1234" yields "????".
            var index = name.IndexOf("-", System.StringComparison.Ordinal) + 1;
            if (index == 0)
                index = name.IndexOf("–", System.StringComparison.Ordinal) + 1;
            if (index <= 0)
                return "????";
            return name.Substring(index).Trim();
        }

        public static bool IsEmptySerial(string serial)
        {
            if (string.IsNullOrEmpty(serial)) return true;
            // Treats the "----" placeholder, returned for a null or empty name, as no serial.
            if (serial.StartsWith("----")) return true;
            return false;
        }

        public static bool IsConnected(IInstrumentController instrumentController)
        {
            if (instrumentController == null) return false;

            return instrumentController.InstrumentStatus != null &&
                   instrumentController.InstrumentStatus.InstrumentState == InstrumentStates.Connected;
        }

        public static bool IsConnectedTo(string buName, IInstrumentController instrumentController)
        {
            if (instrumentController == null)
                return false;

            if (!(IsConnected(instrumentController)))
                return false;

            var serialBuName = ExtractSerialNoFromBaseUnitName(buName);

            // Case-sensitive ordinal match; a null identity serial gives false.
            return instrumentController.InstrumentIdentity != null && serialBuName.Equals(instrumentController.InstrumentIdentity.SerialNumber);
        }
    }
}
