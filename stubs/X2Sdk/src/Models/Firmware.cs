// Stand-in for the instrument SDK's models of a base unit's firmware and identity (the SDK is not served).
namespace X2Sdk.Models
{
	public class Firmware
	{
		public string Name { get; set; }
		public int VersionCode { get; set; }
		public string VersionName { get; set; }
		/// <summary>Generation of the PC interface; null when the unit does not report one.</summary>
		public int? PcInterfaceGeneration { get; set; }
	}

	public class DeviceIdentity
	{
		public string Name { get; set; }
		public string ArticleNumber { get; set; }
		public string SerialNumber { get; set; }
		public string UniqueId { get; set; }
	}
}
