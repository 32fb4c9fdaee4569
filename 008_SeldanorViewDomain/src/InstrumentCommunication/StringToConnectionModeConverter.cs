/*
 * Maps text to ConnectionMode: only the exact, case-sensitive Ethernet name gives Ethernet, and
 * anything else, null included, gives Normal.
 */
namespace Seldanor.View.Domain.InstrumentCommunication
{
    public class StringToConnectionModeConverter
    {
        public static ConnectionMode ToMode(string mode)
        {
            if (mode == ConnectionMode.Ethernet.ToString())
                return ConnectionMode.Ethernet;

            return ConnectionMode.Normal;
        }
    }
}
