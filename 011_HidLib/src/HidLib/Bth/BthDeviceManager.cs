using InTheHand.Net.Sockets;
using System;
using System.Collections.Generic;
using System.Threading;

namespace HidLib.Bth
{
	/// <summary>
	/// Runs a <see cref="BaseunitScanner"/> and hands its notifications on as events.
	/// </summary>
	public class BthDeviceManager
	{
		readonly BaseunitScanner scanner;

		public BthDeviceManager()
		{
			scanner = new BaseunitScanner(this);
		}

		/// <summary>The base units found by a scan; null when none was found.</summary>
		public event Action<List<BluetoothDeviceInfo>> BaseunitsChanged;
		public event EventHandler ScanStatusChanged;
		public event EventHandler ScanningTimedOut;

		/// <summary>Scans on a background thread, each second, until StopScanning or a timeout.</summary>
		public void StartScanning()
		{
			new Thread(scanner.Start) { IsBackground = true }.Start();
		}

		public void StopScanning()
		{
			scanner.Stop();
		}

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
