using System.Collections.ObjectModel;

namespace X2Sdk.Interfaces
{
	/// <summary>
	/// Represents the method that handles the SearchFinished event of an ITransport object.
	/// </summary>
	/// <param name="baseUnits">A list of detected baseunits.</param>
	public delegate void SearchFinishedHandler(ReadOnlyCollection<IDiscoveredBaseUnit> baseUnits);
}
