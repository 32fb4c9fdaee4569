// Stand-in for the Bluetooth library InTheHand.Net (32feet, not served): discovery finds the
// stand-in base units registered in X2Sdk.StandInBaseUnits.
using System;
using System.Linq;
using System.Threading;
using X2Sdk;

namespace InTheHand.Net.Sockets
{
	public class BluetoothClient : IDisposable
	{
		/// <summary>Finds up to maxDevices devices in range; takes StandInBaseUnits.DiscoveryTime.</summary>
		public BluetoothDeviceInfo[] DiscoverDevices(int maxDevices)
		{
			Thread.Sleep(StandInBaseUnits.DiscoveryTime);
			return StandInBaseUnits.All.Take(maxDevices).Select(x => new BluetoothDeviceInfo(x.Name)).ToArray();
		}

		/// <summary>Releases the radio handle; the stand-in holds none.</summary>
		public void Dispose()
		{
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
