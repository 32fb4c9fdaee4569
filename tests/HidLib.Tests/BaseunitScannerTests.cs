using System;
using System.Linq;
using System.Threading;
using HidLib.Bth;
using X2Sdk;
using Xunit;

// The stand-in base units are shared by all tests.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HidLib.Tests
{
	public class BaseunitScannerTests : IDisposable
	{
		public void Dispose()
		{
			StandInBaseUnits.DiscoveryTime = TimeSpan.Zero;
			StandInBaseUnits.Clear();
		}

		[Fact]
		public void ScanFindsOnlyBaseUnitsAndReportsStatus()
		{
			StandInBaseUnits.Create("1234");
			// A hyphen instead of the en dash is not a base unit's name.
			StandInBaseUnits.Create("9999").Name = "X2 Base Unit - 9999";
			var manager = new BthDeviceManager();
			var found = new ManualResetEventSlim();
			int statusChanges = 0;
			manager.ScanStatusChanged += (s, e) => Interlocked.Increment(ref statusChanges);
			manager.BaseunitsChanged += (s, e) => found.Set();

			manager.StartScanning();
			Assert.True(found.Wait(5000));
			manager.StopScanning();

			Assert.Equal(new[] { "X2 Base Unit – 1234" }, manager.Baseunits.Select(x => x.Name));
			Assert.True(statusChanges >= 2);
		}

		[Fact]
		public void ScanWithoutBaseUnitsReportsNone()
		{
			var manager = new BthDeviceManager();
			var found = new ManualResetEventSlim();
			manager.BaseunitsChanged += (s, e) => found.Set();

			manager.StartScanning();
			Assert.True(found.Wait(5000));
			manager.StopScanning();

			Assert.Empty(manager.Baseunits);
		}

		[Fact]
		public void DiscoveryLongerThan30SecondsTimesOut()
		{
			StandInBaseUnits.Create("1234");
			StandInBaseUnits.DiscoveryTime = TimeSpan.FromSeconds(33);
			var manager = new BthDeviceManager();
			var timedOut = new ManualResetEventSlim();
			bool reported = false;
			manager.ScanningTimedOut += (s, e) => timedOut.Set();
			manager.BaseunitsChanged += (s, e) => reported = true;

			manager.StartScanning();
			Assert.True(timedOut.Wait(40000));

			Assert.False(manager.IsScanning);
			Thread.Sleep(4000); // the discovery returns after the timeout: its result is dropped
			Assert.False(reported);
		}
	}
}
