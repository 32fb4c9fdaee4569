/*
 * Loads per-logger instrument corrections from a text file of key=value lines and looks them up by
 * logger id, returning zero for an unknown or null id. Track reads the value through
 * GetInstrumentError, and Position adds it to barometric altitudes. Equality compares the file
 * name and every entry, and Clone copies both into a new object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Zenvator.BalloonLogger.LoggerFileLib
{
    public class InstrumentError : IEquatable<InstrumentError>, ICloneable
    {
        private Dictionary<String, decimal> iErr;
        private String filename;

        public InstrumentError()
        {
            filename = "";
            iErr = new Dictionary<string, decimal>();
        }

        public InstrumentError(String filename) : this()
        {
            Load(filename);
        }

        public void Load(String filename)
        {
            // Entries from an earlier load are dropped first, so a load that fails keeps only the
            // lines read before the error.
            iErr.Clear();
            this.filename = filename;
            using (StreamReader r = new StreamReader(filename))
            {
                while (r.EndOfStream == false)
                {
                    try
                    {
                        String line = r.ReadLine();
                        // Blank lines and lines starting with '#' are skipped. Lines without '='
                        // or starting with '=' are ignored, and keys are not trimmed.
                        if (line.Length == 0) continue;
                        if (line.Substring(0, 1) == "#") continue;
                        int p = line.IndexOf('=');
                        if (p > 0)
                        {
                            String key = line.Substring(0, p);
                            String val = line.Substring(p+1,line.Length-p-1);
                            // The file value is divided by ten, so a line "X=25" stores 2.5. A
                            // duplicate key, or a value that decimal.Parse rejects under the
                            // current culture, throws and is reported as the format error below.
                            iErr.Add(key, decimal.Parse(val) / 10);
                        }
                    }
                    catch (Exception)
                    {
                        // The original exception is dropped; any failure while handling a line
                        // becomes this one message.
                        throw new Exception("Error parsing instrument error file. Invalid format!");
                    }
                }
            }
        }

        /// <summary>
        /// A file with no usable entries counts as not loaded, even though Filename is set.
        /// </summary>
        public bool IsLoaded { get { return iErr.Count > 0; } }

        public String ShortFilename { get { return Path.GetFileName(filename); } }

        public String Filename { get { return filename; } }

        public void Clear()
        {
            filename = "";
            iErr.Clear();
        }

        public decimal GetInstrumentError(String loggerId)
        {
            if (loggerId != null && iErr.ContainsKey(loggerId))
            {
                return iErr[loggerId];
            }
            return 0;
        }

        public bool Equals(InstrumentError other)
        {
            if (iErr.Count != other.iErr.Count) return false;
            if (filename != other.filename) return false;
            foreach (String key in iErr.Keys)
            {
                if (other.iErr.ContainsKey(key) == false) return false;
                if (other.iErr[key] != iErr[key]) return false;
            }
            return true;
        }

        public object Clone()
        {
            InstrumentError clone = new InstrumentError();
            clone.filename = filename;
            foreach (String key in iErr.Keys)
            {
                clone.iErr.Add(key, iErr[key]);
            }
            return clone;
        }
    }
}
