/*
 * Holds the PNLL150 sentence fields: field 1 is a command name, and field 2 sets ok to true only
 * when it is exactly "1". Any other text, including "01", gives false. Finish does nothing, and
 * any checksum text is accepted.
 */
namespace Zenvator.BalloonLogger.LoggerFileLib.NMEA
{
    /// <summary>
    /// This class represents the PNLL150 sentence.
    /// </summary>
    public class NMEASentencePNLL150 : NMEASentence
    {
        public string command;
        public bool ok;

        public override void StoreField(int fieldnumber, string data)
        {
            switch (fieldnumber)
            {
                case 1:
                    command = data;
                    break;
                case 2:
                    ok = (data == "1");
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

    } // NMEASentencePNLL150
}
