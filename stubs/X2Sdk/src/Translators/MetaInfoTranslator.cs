// Stand-in for the instrument SDK's X2Sdk.Translators.MetaInfoTranslator (the SDK is not served).
using System.IO;
using System.Linq;
using System.Xml.Linq;
using X2Sdk.Models;

namespace X2Sdk.Translators
{
	/// <summary>
	/// Reads the base unit's meta files (e.g. /meta/BaseUnit/apk.xml).
	/// </summary>
	public class MetaInfoTranslator
	{
		public MetaInfo ReadBytes(byte[] bytes)
		{
			XElement root;
			using (var stream = new MemoryStream(bytes))
			{
				root = XElement.Load(stream);
			}
			var info = new MetaInfo();
			info.Apks.AddRange(root.Elements("Apk").Select(e => new Apk
			{
				InterfaceGeneration = (int)e.Attribute("interfaceGeneration")
			}));
			return info;
		}

		/// <summary>
		/// The apk.xml text that ReadBytes reads; the stand-in base unit holds one.
		/// </summary>
		internal static string ApkXml(Firmware firmware)
		{
			return new XElement("MetaInfo", new XElement("Apk",
				new XAttribute("interfaceGeneration", firmware.PcInterfaceGeneration ?? 0))).ToString();
		}
	}
}
