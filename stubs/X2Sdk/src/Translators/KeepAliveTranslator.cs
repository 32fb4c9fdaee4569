// Stand-in for the instrument SDK's X2Sdk.Translators.KeepAliveTranslator (the SDK is not served).
using System;
using System.Globalization;
using System.Text;
using System.Xml.Linq;

namespace X2Sdk.Translators
{
	/// <summary>
	/// Builds the content of the base unit's keep-alive file.
	/// </summary>
	public class KeepAliveTranslator
	{
		public byte[] WriteBytes(TimeSpan timeout)
		{
			var xml = new XElement("KeepAlive",
				new XAttribute("timeout", ((long)timeout.TotalMilliseconds).ToString(CultureInfo.InvariantCulture)));
			return Encoding.UTF8.GetBytes(xml.ToString(SaveOptions.DisableFormatting));
		}
	}
}
