// Stand-in for the instrument SDK's meta information models (the SDK is not served).
using System.Collections.Generic;

namespace X2Sdk.Models
{
	/// <summary>The content of a meta file such as /meta/BaseUnit/apk.xml.</summary>
	public class MetaInfo
	{
		public List<Apk> Apks { get; } = new List<Apk>();
	}

	/// <summary>An application package installed on the base unit.</summary>
	public class Apk
	{
		public int InterfaceGeneration { get; set; }
	}
}
