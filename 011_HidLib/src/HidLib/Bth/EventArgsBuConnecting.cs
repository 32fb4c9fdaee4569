/*
 * Carries the name of a baseunit being connected, and rejects a null or empty name.
 */
using System;

namespace HidLib.Bth
{
	public class EventArgsBuConnecting : EventArgs
	{
		public string BaseunitName { get; private set; }

		public EventArgsBuConnecting(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				throw new ArgumentNullException("name");
			}
			BaseunitName = name;
		}
	}
}
