// Stand-in for the instrument SDK's X2Sdk.Interfaces.ISdkConnection (the SDK is not served).
namespace X2Sdk.Interfaces
{
	/// <summary>
	/// Reports the progress of a file transfer: bytes done of all bytes.
	/// </summary>
	public delegate void ProgressCallback(string fileName, int currentProgress, int maxProgress);

	/// <summary>
	/// The file interface of a connected base unit.
	/// </summary>
	public interface ISdkConnection
	{
		/// <summary>Reads a file of the base unit; throws FileException when it cannot.</summary>
		byte[] ReadFile(string path, ProgressCallback progress);

		/// <summary>Writes a file to the base unit; throws FileException when it cannot.</summary>
		void WriteFile(string path, byte[] data, ProgressCallback progress = null, int timeout = 0);
	}
}
