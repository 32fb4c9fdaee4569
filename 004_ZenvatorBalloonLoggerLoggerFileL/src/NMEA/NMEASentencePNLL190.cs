/*
 * Holds the PNLL190 sentence fields: field 1 is a sector number, field 2 is the declared byte
 * count, and field 3 is that many bytes written as hex pairs.
 */
namespace Zenvator.BalloonLogger.LoggerFileLib.NMEA
{
    /// <summary>
    /// This class represents the PNLL190 sentence.
    /// </summary>
    public class NMEASentencePNLL190 : NMEASentence
    {
        public int sector;
        public byte[] dump;
        private int dumpLength;
        
        /// <summary>
        /// Create a new object.
        /// </summary>
        public NMEASentencePNLL190()
        {
            dump = null;
        }

        /// <summary>
        /// Store a field of a sentence.
        /// </summary>
        /// <param name="fieldnumber">The number of the field.</param>
        /// <param name="data">The contents of the field.</param>
        public override void StoreField(int fieldnumber, string data)
        {
            switch (fieldnumber)
            {
                case 1:
                    {
                        sector = int.Parse(data);
                    }
                    break;

                case 2:
                    {
                        dumpLength = int.Parse(data);
                    }
                    break;

                case 3:
                    {
                        // Field 2 must be stored before field 3, which the parser's field order
                        // ensures. A negative length, or fewer than two hex characters per
                        // declared byte, throws FormatException. Extra characters past 2 ×
                        // dumpLength are ignored.
                        if (dumpLength < 0 || data.Length / 2 < dumpLength)
                        {
                            throw new System.FormatException("Dump data does not match the declared length.");
                        }
                        dump = new byte[dumpLength];
                        for (int i = 0; i < dump.Length; i++)
                        {
                            // Each byte comes from two hex characters. With length 3, the text
                            // "0A1BFF" gives the bytes 0x0A, 0x1B and 0xFF. Characters that are
                            // not hex make byte.Parse throw.
                            dump[i] = byte.Parse(data.Substring(i*2, 2), System.Globalization.NumberStyles.HexNumber);
                        }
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

    } // NMEASentencePNLL190

}
