/*
 * Keeps the raw text of field 1 of a PNLL104 sentence and ignores every other field. Finish does
 * nothing, and any checksum text is accepted.
 */
namespace Zenvator.BalloonLogger.LoggerFileLib.NMEA
{
    /// <summary>
    /// This class represents the PNLL104 sentence.
    /// </summary>
    public class NMEASentencePNLL104 : NMEASentence
    {
        public string data;

        public override void StoreField(int fieldnumber, string data)
        {
            if (fieldnumber == 1)
            {
                this.data = data;
            }
        }

        public override void Finish()
        {
            
        }
        public override bool CheckSumCheck(string checkSum)
        {
            return true;
        }

    } // NMEASentencePNLL104

}
