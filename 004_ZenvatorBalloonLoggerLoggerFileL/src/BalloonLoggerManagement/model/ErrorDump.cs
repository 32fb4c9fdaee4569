using System;
using System.Linq;
using System.Text;
using System.IO;

namespace BalloonLoggerManagement.model
{
    /// <summary>
    /// Wraps a raw error dump read from a logger and writes it as text, four bytes per line,
    /// stopping at the first 0xFF 0xFF pair.
    /// </summary>
    public class ErrorDump
    {
        byte[] dump;

        public ErrorDump(byte[] dump)
        {
            this.dump = dump;
        }

        public bool isEmpty
        {
            get
            {
                // A dump shorter than two bytes, or one that starts with the 0xFF 0xFF end marker,
                // holds no entries.
                return dump.Count() < 2 || (dump[0] == 0xFF && dump[1] == 0xFF);
            }
        }

        /// <summary>
        /// Saves byte error dump as text file
        /// </summary>
        public void SaveDump(string folder, string loggerId)
        {
            using (TextWriter writer = new StreamWriter(Path.Combine(folder, GetFileName(loggerId))))
            {
                int currentPos = 0;
                // parseDump returns -1 at the end marker or when fewer than four bytes remain,
                // which ends the loop.
                while (currentPos >= 0)
                {
                    byte[] sentence;
                    currentPos = parseDump(currentPos, dump, out sentence);
                    if (sentence != null)
                    {
                        writer.WriteLine(formatLine(sentence));
                    }
                }
            }
        }

        public static string GetFileName(string loggerId)
        {
            // One file per logger and day, so a second save on the same day overwrites the first.
            // Example: "Logger[1A2B]ErrorLog[24-05-07].txt".
            return "Logger[" + loggerId + "]ErrorLog[" + DateTime.Today.ToString("yy-MM-dd") + "].txt";
        }

        private int parseDump(int start, byte[] dump, out byte[] sentence)
        {
            // Reads four bytes per entry, so a trailing part of fewer than four bytes is not an
            // entry and ends the dump.
            if (start > dump.Length-4 || (dump[start] == 0xFF) && (dump[start + 1] == 0xFF))
            {
                sentence = null;
                return -1;
            }

            sentence = new byte[4];
            for (int i = 0; i < 4; i++)
            {
                sentence[i] = dump[start + i];
            }
            return start + 4;
        }

        private string formatLine(byte[] sentence)
        {
            if (sentence == null || sentence.Count() < 4)
            {
                return "";
            }
            StringBuilder builder = new StringBuilder();
            // Each entry prints as two hex pairs split by "; ". Example: bytes 01 02 0A FF become
            // "0102; 0aff".
            builder.AppendFormat("{0:x2}", sentence[0]);
            builder.AppendFormat("{0:x2}", sentence[1]);
            builder.Append("; ");
            builder.AppendFormat("{0:x2}", sentence[2]);
            builder.AppendFormat("{0:x2}", sentence[3]);
            return builder.ToString();
        }
    }
}
