using InTheHand.Net.Sockets;
using System;
using System.Collections.Generic;

namespace HidLib.Bth
{
	/// <summary>
	/// Hands the notifications of a <see cref="BaseunitScanner"/> on as events.
	/// </summary>
	public class BthDeviceManager
	{
		/// <summary>The base units found by a scan; null when none was found.</summary>
		public event Action<List<BluetoothDeviceInfo>> BaseunitsChanged;
		public event EventHandler ScanStatusChanged;
		public event EventHandler ScanningTimedOut;

		internal void OnBaseunitsChanged(List<BluetoothDeviceInfo> units)
		{
			BaseunitsChanged?.Invoke(units);
		}

		internal void OnScanStatusChanged()
		{
			ScanStatusChanged?.Invoke(this, EventArgs.Empty);
		}

		internal void OnScanningTimedOut()
		{
			ScanningTimedOut?.Invoke(this, EventArgs.Empty);
		}
	}
}
