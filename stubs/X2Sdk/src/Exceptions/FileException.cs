// Stand-in for the instrument SDK's X2Sdk.Exceptions.FileException (the SDK is not served).
using System.IO;

namespace X2Sdk.Exceptions
{
	/// <summary>
	/// Thrown when a file on the base unit cannot be read or written.
	/// </summary>
	public class FileException : IOException
	{
		public FileException(string message) : base(message)
		{
		}
	}
}
