/*
 * Pairs an RSA provider with a name and an obsolete flag in a read-only holder; Verifier matches
 * signatures against each key's RSA size and, when an obsolete key validates a file, reports the
 * result as Old rather than Ok.
 */
using System.Security.Cryptography;

namespace Zenvator.BalloonLogger.SignatureLib
{

    /// <summary>
    /// Used for BalloonLogger digital signature.
    /// </summary>
    public class LoggerRSAKey
    {
        protected string name;
        /// <summary>
        /// Its KeySize in bits, divided by 8, gives the signature length in bytes that this key can
        /// check, so a 1024-bit key expects 128 bytes.
        /// </summary>
        protected RSACryptoServiceProvider rsa;
        protected bool isObsolete;

        /// <summary>
        /// Create new LoggerRSA key.
        /// </summary>
        /// <param name="rsa">RSA key</param>
        /// <param name="name">BalloonLogger version name used for digital signature</param>
        /// <param name="isObsolete">key is no longer used, set to true. (some keys were discarded due to security reasons)</param>
        public LoggerRSAKey(RSACryptoServiceProvider rsa, string name, bool isObsolete)
        {
            this.rsa = rsa;
            this.name = name;
            this.isObsolete = isObsolete;
        }

        /// <summary>
        /// True if key is obsolete and is no longer used
        /// </summary>
        public bool IsObsolete { get { return isObsolete; } }

        /// <summary>
        /// Name of the key
        /// </summary>
        public string Name { get { return name; } }

        /// <summary>
        /// RSA key
        /// </summary>
        public RSACryptoServiceProvider RSA { get { return rsa; } }
    }

}
