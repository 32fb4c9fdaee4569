using System.Collections.Generic;
using System.IO;

namespace Zenvator.BalloonLogger.LoggerFileLib.Ozi
{
  /// <summary>
  /// This class represents an Ozi Explorer track file
  /// </summary>
  public class PltFile
  {
    List<TrackPoint> trackpoints;
    string trackName;

    /// <summary>
    /// Constructor for plt file
    /// </summary>
    /// <param name="trackName">Track name</param>
    public PltFile(string trackName)
    {
      this.trackpoints = new List<TrackPoint>();
      this.trackName = trackName;
    }

    /// <summary>
    /// Adds a trackpoint to internal list of trackpoints
    /// </summary>
    /// <param name="tp">Trackpoint</param>
    public void AddTrackpoint(TrackPoint tp)
    {
      trackpoints.Add(tp);
    }

    /// <summary>
    /// Saves the track as an Ozi Explorer plt file
    /// </summary>
    /// <param name="filename">Output filename</param>
    public void Save(string filename)
    {
      using (StreamWriter writer = new StreamWriter(filename, false))
      {
        // The header has a fixed layout of six lines before the points; the third line declares
        // altitudes in feet.
        writer.WriteLine("OziExplorer Track Point File Version 2.1");
        writer.WriteLine("WGS 84");
        writer.WriteLine("Altitude is in Feet");
        writer.WriteLine("Reserved 3");
        // The track name goes into a comma-separated line, so a name with a comma moves the fields
        // after it.
        writer.WriteLine("0,2,16711935," + trackName + ",1,0,0,8421376");
        writer.WriteLine(trackpoints.Count);
        int i = 1;
        foreach (TrackPoint tp in trackpoints)
        {
          tp.AddToFile(writer, i++);
        }
        writer.Close();
      }
    }
  }
}
