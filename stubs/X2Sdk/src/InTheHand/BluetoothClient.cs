// Stand-in for the Bluetooth library InTheHand.Net (32feet, not served): discovery finds the
// stand-in base units registered in X2Sdk.StandInBaseUnits.
using System.Linq;
using System.Threading;
using X2Sdk;

namespace InTheHand.Net.Sockets
{
	public class BluetoothClient
	{
		/// <summary>Finds up to maxDevices devices in range; takes StandInBaseUnits.DiscoveryTime.</summary>
		public BluetoothDeviceInfo[] DiscoverDevices(int maxDevices)
		{
			Thread.Sleep(StandInBaseUnits.DiscoveryTime);
			return StandInBaseUnits.All.Take(maxDevices).Select(x => new BluetoothDeviceInfo(x.Name)).ToArray();
		}
	}

	public class BluetoothDeviceInfo
	{
		internal BluetoothDeviceInfo(string deviceName)
		{
			DeviceName = deviceName;
		}

		public string DeviceName { get; }
	}
}
