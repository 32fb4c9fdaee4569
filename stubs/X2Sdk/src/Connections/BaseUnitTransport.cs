// Stand-in for the instrument SDK's transport (the SDK is not served): searches the stand-in base
// units registered in StandInBaseUnits and connects to them.
using System.Collections.ObjectModel;
using System.Linq;
using X2Sdk.Devices;
using X2Sdk.Exceptions;
using X2Sdk.Interfaces;

namespace X2Sdk.Connections
{
	public class BaseUnitTransport
	{
		/// <summary>Searches for base units and returns them.</summary>
		public ReadOnlyCollection<IDiscoveredBaseUnit> Search()
		{
			return StandInBaseUnits.All
				.Select(x => (IDiscoveredBaseUnit)new DiscoveredBaseUnit(x)).ToList().AsReadOnly();
		}

		/// <summary>Connects to the base unit at this address; throws FileException when none answers.</summary>
		public BaseUnit Connect(string address)
		{
			var unit = StandInBaseUnits.All.FirstOrDefault(x => x.Address == address);
			if (unit == null)
			{
				throw new FileException("No base unit answers at " + address + ".");
			}
			return new DiscoveredBaseUnit(unit).Connect();
		}

		class DiscoveredBaseUnit : IDiscoveredBaseUnit
		{
			readonly BaseUnit unit;

			public DiscoveredBaseUnit(BaseUnit unit)
			{
				this.unit = unit;
			}

			public string Name => unit.Name;
			public string Address => unit.Address;

			public BaseUnit Connect()
			{
				if (!StandInBaseUnits.All.Contains(unit))
				{
					throw new FileException("Base unit " + unit.Name + " is out of reach.");
				}
				unit.Open();
				return unit;
			}
		}
	}
}
