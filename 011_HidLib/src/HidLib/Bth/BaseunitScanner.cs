using InTheHand.Net.Sockets;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Timers;

namespace HidLib.Bth
{
	/// <summary>
	/// Implements Bluetooth scanning for paired X2 baseunits.
	/// </summary>
	internal class BaseunitScanner
	{
		const string baseunitPrefix = "X2 Base Unit – ";
		const int maxTimeout = 30000; // = 30 seconds
		const int maxDevices = 10;
		const int retryInterval = 1;
		static readonly object lockWait = new object();
		static readonly object lockActive = new object();
		readonly BthDeviceManager manager;
		readonly static Logger log = LogManager.GetCurrentClassLogger();
		System.Timers.Timer timer;
		bool scanning;

		/// <summary>
		/// Indicates if scanning is running or not.
		/// </summary>
		public bool Active { get; private set; }

		/// <summary>
		/// Indicates if the scanner is scanning.
		/// </summary>
		/// <value><c>true</c> if scanning; otherwise, <c>false</c>.</value>
		public bool Scanning
		{
			get { return scanning; }
			private set
			{
				scanning = value;
				// Notifies on every set, even when the value is unchanged.
				NotifyScanStatusChanged();
			}
		}

		/// <summary>
		/// Gets the number of scan tries performed.
		/// </summary>
		/// <value>The tries.</value>
		public int Tries { get; private set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="BaseunitScanner"/> class.
		/// </summary>
		public BaseunitScanner(BthDeviceManager manager)
		{
			this.manager = manager;
		}

		/// <summary>
		/// Stops the scanner.
		/// </summary>
		public void Stop()
		{
			Active = false;
			// Wakes a waiting Start loop so it exits without sitting out the retry interval.
			CancelScanWaiter();
			StopTimeoutTimer();

			if (Scanning)
			{
				Scanning = false;
			}
		}

		/// <summary>
		/// Starts the scanner.
		/// </summary>
		public void Start()
		{
			// The lock makes a second concurrent Start return at once instead of running a second
			// loop.
			lock (lockActive)
			{
				if (Active) return;

				Active = true;
			}

			Reset();

			// Start blocks the calling thread until Stop clears Active. Each pass scans, reports,
			// then waits retryInterval (1 s) or until CancelScanWaiter pulses.
			while (Active)
			{
				List<BluetoothDeviceInfo> units = ScanBaseunits();

				// Stop can run on another thread or from the timeout timer while discovery blocks,
				// so Active is checked again before reporting.
				if (!Active) break;

				// units is null, never empty, when nothing or no base unit was found.
				NotifyBaseunitsDiscovered(units);

				if (!Active) break;

				lock (lockWait)
					Monitor.Wait(lockWait, TimeSpan.FromSeconds(retryInterval));
			}
		}

		void Reset()
		{
			// If we are scanning, set Tries to 1
			Tries = Scanning ? 1 : 0;

			NotifyScanStatusChanged();
			CancelScanWaiter();
		}

		static void CancelScanWaiter()
		{
			lock (lockWait)
			{
				Monitor.Pulse(lockWait);
			}
		}

		List<BluetoothDeviceInfo> ScanBaseunits()
		{
			BluetoothDeviceInfo[] devices = ScanDevices();

			if (devices == null || devices.Length == 0)
			{
				return null;
			}

			List<BluetoothDeviceInfo> list = FilterBaseunits(devices);

			return list.Count == 0 ? null : list;
		}

		BluetoothDeviceInfo[] ScanDevices()
		{
			Tries++;
			Scanning = true;
			StartTimeoutTimer();

			BluetoothDeviceInfo[] devices = DiscoverDevices();

			StopTimeoutTimer();
			Scanning = false;

			return devices;
		}

		static BluetoothDeviceInfo[] DiscoverDevices()
		{
			try
			{
				log.Debug("DiscoverDevices");
				using (var client = new BluetoothClient())
				{
					// Find assigned Bluetooth devices
					BluetoothDeviceInfo[] devices = client.DiscoverDevices(maxDevices);
					log.Debug("DiscoverDevices ready");
					return devices;
				}
			}
			catch (Exception)
			{
				// ignore exceptions and return null.
				return null;
			}
		}

		/// <summary>
		/// Filters a list of Bluetooth devices and returns a list of X2 baseunits.
		/// </summary>
		/// <param name="devices">The list of Bluetooth devices.</param>
		/// <returns>List of baseunits.</returns>
		static List<BluetoothDeviceInfo> FilterBaseunits(IEnumerable<BluetoothDeviceInfo> devices)
		{
			return devices.Where(device => IsBaseunitName(device.DeviceName)).ToList();
		}

		/// <summary>
		/// Determines whether a device name is an X2 base unit's.
		/// </summary>
		/// <param name="name">The device name.</param>
		/// <returns><c>true</c> if base unit's; otherwise, <c>false</c>.</returns>
		internal static bool IsBaseunitName(string name)
		{
			// Matches the exact prefix, including its dash character and trailing space.
			return string.IsNullOrEmpty(name) ? false : name.StartsWith(baseunitPrefix);
		}

		void StartTimeoutTimer()
		{
			// A new timer per scan limits one discovery call to 30000 ms (30 s).
			timer = new System.Timers.Timer(maxTimeout);
			timer.Elapsed += OnTimeElapsed;
			timer.Enabled = true;

			timer.Start();
		}

		void StopTimeoutTimer()
		{
			// Make sure we only disable it if may possibly be running
			if (timer != null && timer.Enabled)
			{
				timer.Stop(); // disbale it!
				timer.Enabled = false;
			}
		}

		/// <summary>
		/// Runs on a pool thread while DiscoverDevices may still be blocking.
		/// </summary>
		void OnTimeElapsed(object sender, ElapsedEventArgs e)
		{
			// Timers.Timer repeats by default, so it is stopped before anything else.
			StopTimeoutTimer();

			// A timeout that fires after the scan finished is ignored.
			if (!scanning) return;

			// Notified before Stop, which clears Active and so silences the notification.
			NotifyScanningTimedOut();
			Stop();
		}

		void NotifyScanningTimedOut()
		{
			if (Active && manager != null)
			{
				manager.OnScanningTimedOut();
			}
		}

		void NotifyScanStatusChanged()
		{
			// Silent once Active is false, so the Scanning change made in Stop is not reported.
			if (Active && manager != null)
			{
				manager.OnScanStatusChanged();
			}
		}

		void NotifyBaseunitsDiscovered(List<BluetoothDeviceInfo> units)
		{
			if (Active && manager != null)
			{
				manager.OnBaseunitsChanged(units);
			}
		}
	}
}
