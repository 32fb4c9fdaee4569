/*
 * Checks KeepAlive against a unit from StandInBaseUnits. A started keep-alive writes the
 * translator's bytes for its period to a file on the unit, and a second Start throws. Stop writes
 * the bytes for -1 seconds. Dispose clears the registry so each test starts with no units.
 */
using System;
using System.Threading;
using X2Sdk;
using X2Sdk.Connections;
using X2Sdk.Translators;
using Xunit;

namespace HidLib.Tests
{
	public class KeepAliveTests : IDisposable
	{
		const string file = "/keepalive.xml";
		readonly KeepAliveTranslator translator = new KeepAliveTranslator();

		public void Dispose()
		{
			StandInBaseUnits.Clear();
		}

		[Fact]
		public void SendsKeepAliveThenReleasesConnectionOnStop()
		{
			var unit = StandInBaseUnits.Create("1234");
			new BaseUnitTransport().Connect(unit.Address);
			var keepAlive = new KeepAlive(unit.Connection);

			keepAlive.Start(TimeSpan.FromSeconds(3)); // sends every 1000 ms
			Assert.Throws<InvalidOperationException>(() => keepAlive.Start(TimeSpan.FromSeconds(3)));
			// Polls for up to 3 s, in 100 ms steps, for the first write.
			for (int i = 0; i < 30 && !unit.Files.ContainsKey(file); i++) Thread.Sleep(100);
			Assert.Equal(translator.WriteBytes(TimeSpan.FromSeconds(3)), unit.Files[file]);

			keepAlive.Stop();
			Assert.False(keepAlive.IsRunning);
			Assert.Equal(translator.WriteBytes(TimeSpan.FromSeconds(-1)), unit.Files[file]);
		}

		[Fact]
		public void StopOnLostConnectionIgnoresTheFailedFinalMessage()
		{
			var unit = StandInBaseUnits.Create("1234");
			new BaseUnitTransport().Connect(unit.Address);
			var keepAlive = new KeepAlive(unit.Connection);
			keepAlive.Start(TimeSpan.FromSeconds(60));

			// Once the unit is gone the final message fails, yet Stop still ends the run and
			// writes nothing, and a second Stop throws.
			unit.Disconnect();
			keepAlive.Stop();

			Assert.False(keepAlive.IsRunning);
			Assert.False(unit.Files.ContainsKey(file));
			Assert.Throws<InvalidOperationException>(() => keepAlive.Stop());
		}
	}
}
