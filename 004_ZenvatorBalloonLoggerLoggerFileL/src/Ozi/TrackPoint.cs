/*
 * Holds one track point and writes it as a comma-separated line: latitude and longitude with
 * invariant formatting, a 1 or 0 break flag, the altitude, the day count and the date and time
 * text from OziDateTime.
 */
using System.Globalization;
using System.IO;
using System.Text;

namespace Zenvator.BalloonLogger.LoggerFileLib.Ozi
{
	/// <summary>
	/// Represents a trackpoint in an Ozi Explorer file
	/// </summary>
	public class TrackPoint
	{
		double latitude;
		double longitude;
		int altitude;
		OziDateTime time;
		bool dobreak;

		public TrackPoint(double latitude, double longitude, int altitude, System.DateTime time, bool dobreak)
		{
			this.latitude = latitude;
			this.longitude = longitude;
			// A point at exactly 0,0 gets latitude 1e-9, so the pair is never written as both
			// zero.
			if ((this.latitude == 0) && (this.longitude == 0))
			{
				this.latitude = 0.000000001;
			}
			this.altitude = altitude;
			this.time = new OziDateTime(time);
			this.dobreak = dobreak;
		}

		/// <summary>
		/// Adds TrackPoint to file
		/// </summary>
		/// <param name="writer">StreamWriter to file</param>
		/// <param name="number">Line number</param>
		public void AddToFile(StreamWriter writer, int number)
		{
			StringBuilder line = new StringBuilder();
			line.Append(latitude.ToString(NumberFormatInfo.InvariantInfo));
			line.Append(",");
			line.Append(longitude.ToString(NumberFormatInfo.InvariantInfo));
			line.Append(",");
			if (dobreak)
			{
				line.Append("1,");
			}
			else
			{
				line.Append("0,");
			}
			line.Append(altitude.ToString());
			line.Append(",");
			line.Append(time.OziDate);
			line.Append(",");
			line.Append(time.AsString);

			writer.WriteLine(line.ToString());
		}
	}
}
