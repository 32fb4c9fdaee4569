/*
 * Verifies a signed text file by splitting its lines into content and signature: non-empty lines
 * not starting with 'G' are joined with CRLF and hashed with SHA-1, while 'G' lines supply hex
 * signature bytes. The bytes are checked against each built-in RSA key whose size matches, which
 * yields a SignatureState. The bool overloads map that state to accept or reject using
 * AcceptOldKey. The path overloads only open the file and delegate to the stream overloads.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using System.IO;
using System.Text;

namespace Zenvator.BalloonLogger.SignatureLib
{
    /// <summary>
    /// The class is used to verify BalloonLogger signed files.
    /// </summary>
    public class Verifier
    {
        public enum SignatureState
        {
            Ok = 0,         //file has valid signature made with current key
            Old = 1,        //file has valid signature made with old key, verification should be repeated with current key
            Invalid = 2,    //invalid signature
            None = 3        //no signature in file
        }
        /// <summary>
        /// Filled once by the constructor and only read afterwards.
        /// </summary>
        LoggerRSAKey[] keys;

        bool acceptOldKey;
        /// <summary>
        /// Old keys are discarded due to security reasons. By default method Verify returns false for files signed with old key. If set to true, old keys are accepted -> method Verify returns true if signature is made with old key.
        /// </summary>
        public bool AcceptOldKey //default false
        {
            get { return acceptOldKey; }
            set { acceptOldKey = value; }
        }

        public Verifier()
        { 
            keys = RSABuilder.CreateAll();
        }

        /// <summary>
        /// Method verifies the file specified by path.
        /// </summary>
        /// <param name="filename">full path to file to be verified</param>
        /// <returns>true if signature if valid and is one of the accepted keys</returns>
        public bool Verify(string filename)
        {
            using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read))
            {
                return Verify(fs);
            }
        }

        public SignatureState VerifyEx(string filename)
        {
            using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read))
            {
                return VerifyEx(fs);
            }
        }

        /// <summary>
        /// Method verifies the stream.
        /// Signed portion is read in ISO-8859-1 encoding.
        /// </summary>
        /// <param name="stream">stream to be verified</param>
        /// <returns>true if signature if valid and is one of the accepted keys</returns>
        public bool Verify(Stream stream)
        {
            SignatureState state = VerifyEx(stream);


            // An Old result counts as valid only when AcceptOldKey is set; Invalid and None both
            // give false, and a VerifierException from parsing still propagates.
            if (state == SignatureState.Old)
                return acceptOldKey;

            return (state == SignatureState.Ok);
        }

        /// <summary>
        /// Method verifies the stream.
        /// Signed portion is read in ISO-8859-1 encoding.
        /// </summary>
        /// <param name="stream">stream to be verified</param>
        /// <returns>SignatureState enum</returns>
        public SignatureState VerifyEx(Stream stream)
        {
            List<byte> sig = new List<byte>(); //signature read from stream
            StringBuilder sb = new StringBuilder(); //content of stream to be verified

            Encoding encoding = Encoding.GetEncoding("iso-8859-1");

            // Disposing the reader also closes the stream passed in, so the caller's stream can't
            // be read again afterwards.
            using (StreamReader sr = new StreamReader(stream, encoding))
            {
                while (!sr.EndOfStream)
                {
                    string line = sr.ReadLine();

                    // Empty lines are dropped entirely and never reach the hash. Every kept line
                    // gets CRLF whatever ending it had in the file, so the hash does not depend on
                    // those differences.
                    if (line.Length > 0)
                    {
                        if (line.Substring(0, 1) != "G") //if next line is not signature line
                        {
                            sb.Append(line); //append content to signature verification
                            sb.Append("\r\n"); //append newline
                        }
                        else //signature is divided to hex bytes and appended to signature list
                        {
                            // Hex pairs start after the 'G', and several signature lines
                            // concatenate into one byte list. 'G0A1' leaves an unpaired '1', which
                            // the i + 1 == line.Length test rejects.
                            for (int i = 1; i < line.Length; i += 2)
                            {
                                byte b;
                                if (i + 1 == line.Length || !byte.TryParse(line.Substring(i, 2), System.Globalization.NumberStyles.HexNumber, null, out b))
                                    throw new VerifierException("Parsing signature failed!");
                                sig.Add(b);
                            }
                        }
                    }
                }
            }

            byte[] bytes = encoding.GetBytes(sb.ToString());
            byte[] hash = SHA1.Create().ComputeHash(bytes);

            bool sigNotFound = true;

            // A file with no signature lines returns None before any key is tried.
            if (sig.Count == 0)
                return SignatureState.None;

            for (int i = 0; i < keys.Length; i++)
            {
                // A key is tried only when its size in bytes equals the signature length; the
                // first key that verifies decides between Ok and Old.
                if (sig.Count == keys[i].RSA.KeySize / 8)
                {
                    sigNotFound = false;
                    if (keys[i].RSA.VerifyHash(hash, CryptoConfig.MapNameToOID("SHA1"), sig.ToArray()))
                    {
                        if (keys[i].IsObsolete)
                            return SignatureState.Old;

                        return SignatureState.Ok;
                    }
                }
            }

            // No key had a matching size, so the signature length itself is wrong; a size match
            // that failed every check gives Invalid instead.
            if (sigNotFound)
                throw new VerifierException("Signature not found or invalid size!");

            return SignatureState.Invalid;
        }
    }
}
