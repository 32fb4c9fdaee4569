namespace Seldanor.View.Domain.InstrumentCommunication
{
    public static class X2Constants
    {
        /// <summary>The start of an X2 base unit's display id, before its serial number.</summary>
        public const string X2BaseUnitDisplayIdStart = "X2";

        /// <summary>The base unit's meta files, zipped as the instrument's information for the online services.</summary>
        public static readonly string[] MetaFilesForOnline = { "/meta/BaseUnit/apk.xml" };
    }
}
