/*
 * Holds the PNLL100 sentence fields: field 1 is a serial number kept as text, and fields 2 and 3
 * are pilot number and logging interval. int.Parse throws FormatException on text that is not
 * numeric. Fields beyond 3 are ignored. Finish does nothing, and CheckSumCheck accepts any
 * checksum text.
 */
namespace Zenvator.BalloonLogger.LoggerFileLib.NMEA
{
    /// <summary>
    /// This class represents the PNLL100 sentence.
    /// </summary>
    public class NMEASentencePNLL100 : NMEASentence
    {
        public string serialNumber;
        public int pilotNumber;
        public int loggingInterval;

        public override void StoreField(int fieldnumber, string data)
        {
            switch (fieldnumber)
            {
                case 1:
                    {
                        serialNumber = data;
                    }
                    break;

                case 2:
                    {
                        pilotNumber = int.Parse(data);
                    }
                    break;

                case 3:
                    {
                        loggingInterval = int.Parse(data);
                    }
                    break;

                default:
                    break;
            }
        }

        public override void Finish()
        {
            
        }
        public override bool CheckSumCheck(string checkSum)
        {
            return true;
        }

    } // NMEASentencePNLL100

}
