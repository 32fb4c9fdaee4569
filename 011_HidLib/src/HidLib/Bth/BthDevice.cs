namespace HidLib.Bth
{
	/// <summary>
	/// A paired base unit (the one CheckAvailability watches).
	/// </summary>
	public class BthDevice
	{
	}
}
