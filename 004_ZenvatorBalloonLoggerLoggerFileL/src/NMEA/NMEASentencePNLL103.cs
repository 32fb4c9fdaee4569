/*
 * Holds the PNLL103 sentence fields. StoreField keeps the start time and date as raw text, and
 * Finish turns them into UTCStartTime and UTCEndTime.
 */
using System;

namespace Zenvator.BalloonLogger.LoggerFileLib.NMEA
{
    /// <summary>
    /// This class represents the PNLL103 sentence.
    /// </summary>
    public class NMEASentencePNLL103 : NMEASentence
    {
        public int flighNumber;
        private string _UTCStartTime;
        private string _startDate;
        public DateTime UTCStartTime;
        public DateTime UTCEndTime;
        public int duration;
        public int points;
        public string address;
        public bool isLastMessage;

        public override void StoreField(int fieldnumber, string data)
        {
            switch (fieldnumber)
            {
                case 1:
                    {
                        flighNumber = int.Parse(data);
                    }
                    break;
                case 2:
                    {
                        _UTCStartTime = data;
                    }
                    break;
                case 3:
                    {
                        _startDate = data;
                    }
                    break;
                case 4:
                    {
                        duration = int.Parse(data);
                    }
                    break;
                case 5:
                    {
                        points = int.Parse(data);
                    }
                    break;
                case 6:
                    {
                        address = data;
                    }
                    break;
                case 7:
                    {
                        isLastMessage = int.Parse(data) != 0;
                    }
                    break;
            }
        }

        public override void Finish()
        {
            // The date text is read as ddmmyy. The year is everything from index 4 onward. A
            // two-digit year above 69 has 1900 added, otherwise 2000, so 85 becomes 1985 and 05
            // becomes 2005.
            int year = int.Parse(_startDate.Substring(4));

            if (year > 69)
            {
                year += 1900;
            }
            else
            {
                year += 2000;
            }

            int month = int.Parse(_startDate.Substring(2, 2));
            int day = int.Parse(_startDate.Substring(0, 2));

            // The time text is read as hhmmss. Any characters after the sixth are ignored.
            int hour = int.Parse(_UTCStartTime.Substring(0, 2));
            int minute = int.Parse(_UTCStartTime.Substring(2, 2));
            int second = int.Parse(_UTCStartTime.Substring(4, 2));
            // Finish needs fields 2 and 3 to have been stored. The resulting time is marked as
            // UTC, and the end time is that start plus the duration in seconds, so a duration of
            // 90 ends one and a half minutes later.
            this.UTCStartTime = new DateTime(year, month, day, hour, minute, second, DateTimeKind.Utc);
            this.UTCEndTime = UTCStartTime.AddSeconds(duration);
        }

        public override bool CheckSumCheck(string checkSum)
        {
            // Any checksum text is accepted, so the parser reports every complete PNLL103
            // sentence.
            return true;
        }

    } // NMEASentencePNLL103
}
