// Stand-in only (no counterpart in the instrument's SDK): the base units "in range" of this
// machine. Tests and the viewer's start create them here; the SDK transport and the Bluetooth
// stand-in (InTheHand.Net.Sockets.BluetoothClient) discover them.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using X2Sdk.Devices;
using X2Sdk.Models;

namespace X2Sdk
{
	public static class StandInBaseUnits
	{
		static readonly List<BaseUnit> units = new List<BaseUnit>();
		static int created;

		/// <summary>How long a Bluetooth discovery takes (default none).</summary>
		public static TimeSpan DiscoveryTime { get; set; }

		internal static ReadOnlyCollection<BaseUnit> All
		{
			get { lock (units) return units.ToList().AsReadOnly(); }
		}

		/// <summary>
		/// Creates and registers a base unit named "X2 Base Unit – serial", of interface
		/// generation 4, holding its icon and /meta/BaseUnit/apk.xml.
		/// </summary>
		public static BaseUnit Create(string serialNumber)
		{
			int number;
			lock (units) number = ++created;
			var unit = new BaseUnit(
				new DeviceIdentity
				{
					Name = "X2 Base Unit",
					ArticleNumber = "X2-BU",
					SerialNumber = serialNumber,
					UniqueId = "X2BU-" + serialNumber
				},
				new Firmware { Name = "X2 Base Unit", VersionCode = 1, VersionName = "1.0", PcInterfaceGeneration = 4 })
			{
				Address = string.Format("00:80:25:00:{0:X2}:{1:X2}", number / 256 % 256, number % 256)
			};
			Add(unit);
			return unit;
		}

		public static void Add(BaseUnit unit)
		{
			lock (units) units.Add(unit);
		}

		/// <summary>Takes all units out of range; connected ones are disconnected.</summary>
		public static void Clear()
		{
			foreach (var unit in All)
			{
				lock (units) units.Remove(unit);
				unit.Disconnect();
			}
		}
	}
}
