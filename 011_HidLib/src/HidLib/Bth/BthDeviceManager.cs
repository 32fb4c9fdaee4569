using InTheHand.Net.Sockets;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;

namespace HidLib.Bth
{
	/// <summary>
	/// Runs a <see cref="BaseunitScanner"/> and hands its results on as events.
	/// </summary>
	public class BthDeviceManager
	{
		readonly BaseunitScanner scanner;

		public BthDeviceManager()
		{
			scanner = new BaseunitScanner(this);
			Baseunits = new ReadOnlyCollection<BthDevice>(new List<BthDevice>());
		}

		public event EventHandler BaseunitsChanged;
		public event EventHandler ScanStatusChanged;
		public event EventHandler ScanningTimedOut;

		/// <summary>The base units found by the last scan.</summary>
		public ReadOnlyCollection<BthDevice> Baseunits { get; private set; }

		public bool IsScanning
		{
			get { return scanner.Scanning; }
		}

		/// <summary>Starts scanning on a background thread, until StopScanning or a timeout.</summary>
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
			Baseunits = (units ?? new List<BluetoothDeviceInfo>())
				.Select(x => new BthDevice(x.DeviceName)).ToList().AsReadOnly();
			BaseunitsChanged?.Invoke(this, EventArgs.Empty);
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
