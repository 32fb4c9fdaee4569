namespace HidLib.Bth
{
	/// <summary>
	/// A paired base unit found by a Bluetooth scan.
	/// </summary>
	public class BthDevice
	{
		public BthDevice(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
	}
}
