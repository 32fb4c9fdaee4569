// Stand-in for the instrument SDK's X2Sdk.Interfaces.IDiscoveredBaseUnit (the SDK is not served).
using X2Sdk.Devices;

namespace X2Sdk.Interfaces
{
	/// <summary>
	/// A base unit found by a search, not yet connected.
	/// </summary>
	public interface IDiscoveredBaseUnit
	{
		string Name { get; }
		string Address { get; }

		/// <summary>Connects to the base unit; throws FileException when it is out of reach.</summary>
		BaseUnit Connect();
	}
}
