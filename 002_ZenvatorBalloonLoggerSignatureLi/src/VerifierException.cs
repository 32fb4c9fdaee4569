/*
 * Exception type the verifiers throw for unparsable sentences, malformed signature hex, or a
 * signature length that matches no key.
 */
using System;

namespace Zenvator.BalloonLogger.SignatureLib
{
    /// <summary>
    /// Exception thrown by Verifier.
    /// </summary>
    public class VerifierException : Exception
    {
        public VerifierException() : base()
        {
        }

        public VerifierException(string message) : base(message)
        {
        }
    }

}
