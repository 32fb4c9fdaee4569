// Stand-in for the instrument SDK's connection to a base unit (the SDK is not served): reads and
// writes the in-memory files of a stand-in BaseUnit.
using System;
using X2Sdk.Devices;
using X2Sdk.Exceptions;
using X2Sdk.Interfaces;

namespace X2Sdk.Connections
{
	internal class BaseUnitConnection : ISdkConnection
	{
		const int chunkSize = 64 * 1024;
		readonly BaseUnit unit;

		public BaseUnitConnection(BaseUnit unit)
		{
			this.unit = unit;
		}

		public byte[] ReadFile(string path, ProgressCallback progress)
		{
			unit.CheckConnected();
			byte[] data;
			if (!unit.Files.TryGetValue(path, out data))
			{
				throw new FileException("File not found on the base unit: " + path);
			}
			progress?.Invoke(path, data.Length, data.Length);
			return (byte[])data.Clone();
		}

		public void WriteFile(string path, byte[] data, ProgressCallback progress = null, int timeout = 0)
		{
			var copy = new byte[data.Length];
			for (int done = 0; done < data.Length; done += chunkSize)
			{
				unit.CheckConnected();
				int count = Math.Min(chunkSize, data.Length - done);
				Buffer.BlockCopy(data, done, copy, done, count);
				progress?.Invoke(path, done + count, data.Length);
			}
			unit.CheckConnected();
			unit.Files[path] = copy;
		}
	}
}
