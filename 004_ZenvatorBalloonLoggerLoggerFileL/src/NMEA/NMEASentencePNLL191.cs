namespace Zenvator.BalloonLogger.LoggerFileLib.NMEA
{
    /// <summary>
    /// This class represents the PNLL191 sentence.
    /// </summary>
    public class NMEASentencePNLL191 : NMEASentence
    {
         public byte[] dump;
        private int dumpLength;

        /// <summary>
        /// Create a new object.
        /// </summary>
        public NMEASentencePNLL191()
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
                        // The declared byte count must be parsed before field 2, which is checked
                        // against it.
                        dumpLength = int.Parse(data);
                    }
                    break;

                case 2:
                    {
                        // Two hex characters make one byte, so 6 characters allow at most 3 bytes.
                        // Extra characters are ignored.
                        if (dumpLength < 0 || data.Length / 2 < dumpLength)
                        {
                            throw new System.FormatException("Dump data does not match the declared length.");
                        }
                        dump = new byte[dumpLength];
                        for (int i = 0; i < dump.Length; i++)
                        {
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

    } // NMEASentencePNLL191
}
