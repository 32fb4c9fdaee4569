using System.Globalization;
using System.IO;
using System.Text;
using CoordinateLib;

namespace Zenvator.BalloonLogger.LoggerFileLib.Ozi
{
  /// <summary>
  /// This class represents generic Ozi waypoint (mark of interest (MOI)
  /// </summary>
  public class Waypoint
  {
    /// <summary>
    /// Numbers are chosen by callers; GetWaypointColor maps each to the color written for the
    /// waypoint.
    /// </summary>
    public enum WaypointClass
    { 
      Mark = 0,
      DeclPoint = 1,
      Takeoff = 2,
      TakeoffFalse = 3,
      Landing = 4,
      LandingFalse = 5
    }

    string name;
    double latitude;
    double longitude;
    OziDateTime date;
    int altitude;
    string coord1;
    string coord2;
    WaypointClass waypointClass;

    /// <summary>
    /// Generic constructor
    /// </summary>
    /// <param name="name">Name of waypoint (11 chars max)</param>
    /// <param name="latitude">Latitude in WGS84</param>
    /// <param name="longitude">Longitude in WGS84</param>
    /// <param name="date">Time of waypoint generation</param>
    /// <param name="altitude">Altitude (in feet)</param>
    /// <param name="waypointClass">Waypoint class (DeclPoint, Takeoff, Landing)</param>
    public Waypoint(string name, double latitude, double longitude, System.DateTime date, int altitude, WaypointClass waypointClass)
    {
      this.name = name;
      this.latitude = latitude;
      this.longitude = longitude;
      this.date = new OziDateTime(date);
      this.altitude = altitude;
      this.waypointClass = waypointClass;
    }
    /// <summary>
    /// Constructor using default waypoint class
    /// </summary>
    /// <param name="name">Name of waypoint (11 chars max)</param>
    /// <param name="latitude">Latitude in WGS84</param>
    /// <param name="longitude">Longitude in WGS84</param>
    /// <param name="date">Time of waypoint generation</param>
    /// <param name="altitude">Altitude (in feet)</param>
    public Waypoint(string name, double latitude, double longitude, System.DateTime date, int altitude)
      : this(name, latitude, longitude, date, altitude, WaypointClass.Mark)
    {
    }
    /// <summary>
    /// Constructor using waypoint defined by OziMapper wpt file
    /// </summary>
    /// <param name="line">Waypoint defined by OziMapper wpt file</param>
    public Waypoint(string line)
    {
      string[] fields = line.Split(',');
      // The altitude is field 14, so a line needs at least 15 fields.
      if (fields.Length < 15)
      {
        throw new System.Exception("Unknown waypoint, invalid number of elements");
      }
      this.name = fields[1];
      this.latitude = double.Parse(fields[2], NumberFormatInfo.InvariantInfo);
      this.longitude = double.Parse(fields[3], NumberFormatInfo.InvariantInfo);
      this.date = new OziDateTime(fields[4]);
      this.altitude = (int) System.Math.Round(double.Parse(fields[14], NumberFormatInfo.InvariantInfo));
    }

    /// <summary>
    /// Writes one waypoint line with the index, name, coordinates, date, color and altitude in the
    /// fixed field order; the other fields are constant.
    /// </summary>
    public void AddToFile(StreamWriter writer, int number)
    {
      StringBuilder line = new StringBuilder();
      line.Append(number);
      line.Append(",");
      line.Append(name);
      line.Append(",");
      line.Append(latitude.ToString(NumberFormatInfo.InvariantInfo));
      line.Append(",");
      line.Append(longitude.ToString(NumberFormatInfo.InvariantInfo));
      line.Append(",");
      line.Append(date.OziDate);
      line.Append(",0,1,3,0,");
      line.Append(GetWaypointColor(waypointClass));
      line.Append(",,0,0,0,");
      line.Append(altitude.ToString(NumberFormatInfo.InvariantInfo)); //z
      line.Append(",6,0,17,0,0.000000,2,,,");

      writer.WriteLine(line.ToString());
    }

    /// <summary>
    /// Returns waypoint color in regards the waypoint type
    /// </summary>
    /// <param name="waypointClass"></param>
    /// <returns></returns>
    public static string GetWaypointColor(WaypointClass waypointClass)
    { 
      switch (waypointClass)
      {
        case WaypointClass.Mark:
          return "16776960";
        case WaypointClass.DeclPoint:
          return "65535"; //yellow
        case WaypointClass.Takeoff:
        case WaypointClass.TakeoffFalse:
          return "65280"; //green
        case WaypointClass.Landing:
        case WaypointClass.LandingFalse:
          return "255"; //red
        default:
          return "16776960";
      }
    }


    public double AltitudeMeter
    {
      get
      { 
        // Feet to metres: 1000 ft gives about 304.8 m.
        return this.altitude/3.2808399;
      }
    }
    public double AltitudeFeet
    {
      get
      {
        return this.altitude;
      }
    }

    /// <summary>
    /// Fills Coord1 and Coord2, which stay null until this is called.
    /// </summary>
    public void Convert(Converter coordConv)
    {
      CoordinatesData coord = coordConv.Convert(this.latitude, this.longitude, AltitudeMeter);
      this.coord1 = coord.ZoneLine1.Trim();
      this.coord2 = coord.Line2.Trim();
    }

    public string Coord1
    {
      get { return coord1; }
    }
    public string Coord2
    {
      get { return coord2; }
    }
    public string Name
    {
      get { return this.name; }
    }
    public double Latitude
    {
      get { return this.latitude; }
    }
    public double Longitude
    {
      get { return this.longitude; }
    }
  }
}
