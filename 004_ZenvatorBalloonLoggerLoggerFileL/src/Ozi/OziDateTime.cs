/*
 * Converts between DateTime and a fractional day count from 1899-12-30 00:00, the origin that OLE
 * Automation dates use, and formats the time as culture-dependent date and time text.
 */
using System.Globalization;

namespace Zenvator.BalloonLogger.LoggerFileLib.Ozi
{
	public class OziDateTime
	{
		System.DateTime time;

		public OziDateTime(System.DateTime time)
		{
			this.time = time;
		}

		/// <summary>
		/// For example, "1.5" gives 1899-12-31 12:00; the text is parsed with invariant culture.
		/// </summary>
		public OziDateTime(string oziDate)
		{
			System.TimeSpan ts = System.TimeSpan.FromDays(double.Parse(oziDate, NumberFormatInfo.InvariantInfo));
			this.time = new System.DateTime(1899, 12, 30, 0, 0, 0);
			this.time = this.time.Add(ts);
		}

		public string OziDate
		{
			get
			{
				return (time - new System.DateTime(1899, 12, 30, 0, 0, 0)).TotalDays.ToString(NumberFormatInfo.InvariantInfo);
			}
		}

		public System.DateTime DateTime
		{
			get
			{
				return time;
			}
		}

		public string AsString
		{
			get
			{
				return time.ToString("d") + "," + time.ToString("T");
			}
		}

		public override string ToString()
		{
			return time.ToString();
		}

	}
}
