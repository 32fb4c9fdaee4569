/*
 * Checks a single NMEA sentence by recomputing a SHA-1 hash over its leading text plus a fixed
 * suffix and comparing it with the 40 hex digits that end just before the '*'. Malformed input
 * raises VerifierException, while a well-formed sentence whose hash does not match returns false.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Zenvator.BalloonLogger.SignatureLib
{
    public class NMEAVerifier
    {

        /// <summary>
        /// Verify NMEA $PNLL101 or $PNLL102 sentence.
        /// Method calculates SHA1 of string minus 41 chars before '*' with a special suffix appended and compares it with 40 hex chars before '*'
        /// </summary>
        /// <param name="nmea">NMEA sentence</param>
        /// <returns>true if sentence has valid signature</returns>
        public bool Verify(string nmea)
        {
            if (nmea.Length < 50) throw new VerifierException("Parsing NMEA failed");

            string type = nmea.Substring(0, 8);

            if (type != "$PNLL101" && type != "$PNLL102") throw new VerifierException("Invalid NMEA sentence");
            // IndexOf returns -1 when there is no '*', and the same lower bound of 50 rejects that
            // case.
            int index = nmea.IndexOf('*');
            if (index < 50) throw new VerifierException("Parsing NMEA failed");

            // With '*' at index 60, the payload is chars 0 to 18, char 19 is skipped, and the
            // signature is chars 20 to 59.
            string payload = nmea.Substring(0, index - 41);
            string signature = nmea.Substring(index - 40, 40);

            byte[] sig = new byte[20]; //NMEA signature is 20 bytes = 40 hex chars

            for (int i = 0; i < 20; i++)
            {
                if (!byte.TryParse(signature.Substring(i * 2, 2), System.Globalization.NumberStyles.HexNumber, null, out sig[i]))
                    throw new VerifierException("Parsing signature failed!");
            }

            payload += "<NMEA_SIGNATURE_SUFFIX>"; //special string to prevent sig verify non-BL02x devices

            byte[] hash = SHA1.Create().ComputeHash(Encoding.ASCII.GetBytes(payload));

            bool isOk = true;

            // Every byte is compared, with no early return on the first mismatch.
            for (int i = 0; i < 20; i++)
            {
                if (hash[i] != sig[i])
                    isOk = false;
            }

            return isOk;
        }

    }

}
