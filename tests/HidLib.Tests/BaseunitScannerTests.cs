using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using HidLib.Bth;
using InTheHand.Net.Sockets;
using X2Sdk;
using Xunit;

// The stand-in base units are shared by all tests.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HidLib.Tests
{
	public class BaseunitScannerTests : IDisposable
	{
		readonly BthDeviceManager manager = new BthDeviceManager();

		public void Dispose()
		{
			manager.StopScanning();
			StandInBaseUnits.DiscoveryTime = TimeSpan.Zero;
			StandInBaseUnits.Clear();
		}

		[Fact]
		public void ScanFindsOnlyBaseUnitsAndReportsStatus()
		{
			StandInBaseUnits.Create("1234");
			// A hyphen instead of the en dash is not a base unit's name.
			StandInBaseUnits.Create("9999").Name = "X2 Base Unit - 9999";
			List<BluetoothDeviceInfo> found = null;
			var reported = new ManualResetEventSlim();
			int statusChanges = 0;
			manager.ScanStatusChanged += (s, e) => Interlocked.Increment(ref statusChanges);
			int reports = 0;
			manager.BaseunitsChanged += units => { found = units; Interlocked.Increment(ref reports); reported.Set(); };

			manager.StartScanning();
			Assert.True(reported.Wait(5000));
			manager.StopScanning();
			int reportsAtStop = reports;
			Thread.Sleep(2500); // more than the 1 s between scans

			Assert.Equal(reportsAtStop, reports);
			Assert.Equal(new[] { "X2 Base Unit – 1234" }, found.Select(x => x.DeviceName));
			Assert.True(statusChanges >= 2);
		}

		[Fact]
		public void DiscoveryLongerThan30SecondsTimesOut()
		{
			StandInBaseUnits.Create("1234");
			StandInBaseUnits.DiscoveryTime = TimeSpan.FromSeconds(33);
			var timedOut = new ManualResetEventSlim();
			bool reported = false;
			manager.ScanningTimedOut += (s, e) => timedOut.Set();
			manager.BaseunitsChanged += units => reported = true;

			manager.StartScanning(); // the scanner's timeout is a fixed 30 s
			Assert.True(timedOut.Wait(40000));

			// The discovery returns after the timeout: its result is dropped and the scan has stopped.
			Thread.Sleep(4000);
			Assert.False(reported);
		}
	}
}
