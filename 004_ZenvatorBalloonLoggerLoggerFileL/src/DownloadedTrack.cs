/*
 * Holds one track's IGC text as downloaded from a logger. The constructor reads the pilot id from
 * the HFPID header. Verify checks the text through Verifier, and Save writes it unchanged under a
 * name built from the logger id, pilot id and track number.
 */
using System;
using System.Text;
using System.IO;
using Zenvator.BalloonLogger.SignatureLib;

namespace Zenvator.BalloonLogger.LoggerFileLib
{
    public class DownloadedTrack
    {
        private string data;
        private int number;
        private int pilotId;
        private string loggerId;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="number">Track number</param>
        /// <param name="loggerId">8 digit hex representation of logger serial number</param>
        /// <param name="data">IGC file content</param>
        public DownloadedTrack(int number, string loggerId, string data)
        {
            this.number = number;
            this.loggerId = loggerId;
            this.data = data;
            // The pilot id is parsed once here, so data must already be assigned.
            this.pilotId = GetPilotId();
        }

        private int GetPilotId()
        {
            // Takes the text between the HFPID tag and the next carriage return. A non-numeric
            // value leaves 0, which the file name shows as XXX.
            int start = data.IndexOf("HFPID") + 5;
            int end = data.IndexOf("\r", start);
            int result = 0;
            int.TryParse(data.Substring(start, end - start), out result);
            return result;
        }
        
        /// <summary>
        /// Verifys the track
        /// </summary>
        /// <returns></returns>
        public bool Verify()
        {
            Verifier v = new Verifier();
            try
            {
                // The text is turned into bytes with ISO-8859-1, one byte per character. Any
                // exception during encoding or verification counts as a failed check.
                System.Text.Encoding enc = System.Text.Encoding.GetEncoding("iso-8859-1");
                return v.Verify(new MemoryStream(enc.GetBytes(data)));
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Saves IGC file in a defined directory
        /// </summary>
        /// <param name="location"></param>
        public void Save(string location)
        {
            // Overwrites any file of the same name in that folder.
            StreamWriter sw = new StreamWriter(Path.Combine(location, GetFileName()));
            sw.Write(data);
            sw.Close();
        }

        /// <summary>
        /// Filename of the tracks' igc file, format "Logger[{logger id}]Pilot[{3 digit pilot id}]DownloadedTrack[{alphanumeric track number}.igc"
        /// </summary>
        /// <returns></returns>
        public string GetFileName()
        {
            return "Logger[" + loggerId + "]Pilot[" + FormatPilotId() + "]DownloadedTrack[" + FormatNumber(number) + "].igc";
        }

        private string FormatPilotId()
        {
            if (pilotId == 0) { return "XXX"; }
            // Pads to at least three digits and keeps the last three, so 7 becomes "0007" and then
            // "007", while 1234 becomes "234".
            string s = "000" + pilotId.ToString();
            return s.Substring(s.Length - 3);
        }

        public static string FormatNumber(int number)
        {
            // Letters count like spreadsheet columns, starting from zero: 0 gives A, 25 gives Z
            // and 26 gives AA. Trace for 26: id is 27, remainder 0 adds A and id becomes 1;
            // remainder 0 adds another A and id becomes 0. A negative number returns an empty
            // string.
            int id = number + 1;
            int remainder;
            string letter = string.Empty;
            while (id > 0)
            {
                remainder = (id - 1) % 26;
                letter = Convert.ToChar(65 + remainder).ToString() + letter;
                id = (id - remainder) / 26;
            }
            return letter;
        }
    }
}
