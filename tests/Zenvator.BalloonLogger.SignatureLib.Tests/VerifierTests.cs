/*
 * Checks the IGC file verifier and the NMEA sentence verifier against unsigned, wrongly signed and
 * unreadable input. WithSignature builds signed variants of one unsigned fixture, so the IGC cases
 * differ only in their G records. VerifyEx tells None from Invalid, Verify reduces both to false,
 * and malformed input raises VerifierException instead.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Zenvator.BalloonLogger.SignatureLib;
using Xunit;

namespace Zenvator.BalloonLogger.SignatureLib.Tests
{
    public class VerifierTests
    {
        /// <summary>
        /// The fixture is looked up beside the test binaries, so it has to be copied into the
        /// output Data folder.
        /// </summary>
        private static readonly string Unsigned = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "unsigned.igc");

        // The file's records followed by G lines of the given hex text, 64 hex characters a line.
        private static Stream WithSignature(string hex)
        {
            var text = new StringBuilder(File.ReadAllText(Unsigned));
            // Example: 256 hex characters give four G lines of 64, and 40 characters give a single
            // shorter line.
            for (int i = 0; i < hex.Length; i += 64)
            {
                text.Append("G").Append(hex.Substring(i, Math.Min(64, hex.Length - i))).Append("\r\n");
            }
            // ISO-8859-1 maps each character to one byte, so the stream holds exactly the
            // characters of the text.
            return new MemoryStream(Encoding.GetEncoding("iso-8859-1").GetBytes(text.ToString()));
        }

        [Fact]
        public void UnsignedFileGivesNone()
        {
            var verifier = new Verifier();

            Assert.Equal(Verifier.SignatureState.None, verifier.VerifyEx(Unsigned));
            Assert.False(verifier.Verify(Unsigned));
        }

        [Fact]
        public void WrongSignatureOfKeySizeGivesInvalid()
        {
            // 128 bytes: the size of a 1024-bit key's signature, but made by no key.
            var hex = string.Concat(Enumerable.Range(0, 128).Select(i => (i * 37 % 256).ToString("X2")));

            // The bytes decode to a signature of the right length, so verification runs and fails
            // as Invalid instead of raising.
            Assert.Equal(Verifier.SignatureState.Invalid, new Verifier().VerifyEx(WithSignature(hex)));
            Assert.False(new Verifier().Verify(WithSignature(hex)));
        }

        [Fact]
        public void UnreadableSignatureRaisesVerifierException()
        {
            // ZZ is not hex, so the signature cannot be decoded.
            Assert.Throws<VerifierException>(() => new Verifier().VerifyEx(WithSignature("ZZ" + new string('0', 254))));
            // 40 hex characters give only 20 bytes, far short of a 128-byte signature, and that
            // also raises.
            Assert.Throws<VerifierException>(() => new Verifier().VerifyEx(WithSignature(new string('A', 40))));
        }
    }

    public class NMEAVerifierTests
    {
        private const string Body = "$PNLL101,080000,4659.222,N,00843.833,E,500,520";

        [Fact]
        public void SignedSentenceIsRefusedWithoutTheWithheldSuffix()
        {
            // The sentence has the expected form of a comma, 40 hex characters and a checksum, so
            // Verify returns false rather than throwing.
            var nmea = Body + "," + new string('a', 40) + "*00";

            Assert.False(new NMEAVerifier().Verify(nmea));
        }

        [Fact]
        public void MalformedSentenceRaisesVerifierException()
        {
            var signature = "," + new string('a', 40) + "*00";
            // The three cases are too few fields, a sentence ID other than PNLL101, and a
            // signature of non-hex characters.
            Assert.Throws<VerifierException>(() => new NMEAVerifier().Verify("$PNLL101,1*00"));
            Assert.Throws<VerifierException>(() => new NMEAVerifier().Verify("$GPRMC01" + Body.Substring(8) + signature));
            Assert.Throws<VerifierException>(() => new NMEAVerifier().Verify(Body + "," + new string('x', 40) + "*00"));
        }
    }
}
