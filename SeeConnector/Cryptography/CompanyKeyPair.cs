/*
 * Holds a public key and a private key as two strings with no logic of its own; nothing in this
 * class checks their format or pairing.
 */
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Prng;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Extension;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;

namespace SeeConnector.Cryptography
{
    public class CompanyKeyPair
    {
        public string PublicKey { get; set; }

        public string PrivateKey { get; set; }
    }
}
