// Stand-in for Galvetec.SensorBox's signature verifier (another vendor's library, not served).
// It holds no keys and cannot verify a file: Verify always returns false, so an AXFY track is
// reported as having an invalid signature.
namespace Galvetec.SensorBox.SignatureLibBl
{
    public class Verifier
    {
        /// <summary>
        /// Cannot verify without the vendor's library: always false.
        /// </summary>
        public bool Verify(string filename)
        {
            return false;
        }
    }
}
