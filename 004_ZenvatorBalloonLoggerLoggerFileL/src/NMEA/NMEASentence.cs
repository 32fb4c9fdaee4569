namespace Zenvator.BalloonLogger.LoggerFileLib.NMEA
{
    /// <summary>
    /// Abstract class representing a NMEA sentence.
    /// </summary>
    public abstract class NMEASentence
    {
        /// <summary>
        /// Store a field of a sentence.
        /// </summary>
        /// <param name="fieldnumber">The number of the field.</param>
        /// <param name="data">The contents of the field.</param>
        public abstract void StoreField(int fieldnumber, string data);

        /// <summary>
        /// Check if the checksum is ok.
        /// </summary>
        /// <param name="checkSum">The stored checksum.</param>
        /// <returns>true if the checksum is ok, otherwise false.</returns>
        public abstract bool CheckSumCheck(string checkSum);

        /// <summary>
        /// The sentence has been completely parsed.
        /// </summary>
        public abstract void Finish();

        /// <summary>
        /// Factory method for creating NMEA sentences.
        /// </summary>
        /// <param name="sentence">The type of sentence as string.</param>
        /// <returns>The new sentence object, or null if unknown sentence type.</returns>
        public static NMEASentence Create(string sentence)
        {
            // The type string must match exactly. Any other type gives null, and the parser then
            // skips that sentence's fields.
            switch (sentence)
            {
                case "PNLL100":
                    return new NMEASentencePNLL100();

                case "PNLL103":
                    return new NMEASentencePNLL103();

                case "PNLL104":
                    return new NMEASentencePNLL104();

                case "PNLL150":
                    return new NMEASentencePNLL150();

                case "PNLL190":
                    return new NMEASentencePNLL190();

                case "PNLL191":
                    return new NMEASentencePNLL191();

                default:
                    return null;
            }
        }

    } // NMEASentence
}
