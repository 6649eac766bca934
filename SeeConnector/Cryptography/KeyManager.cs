/*
 * Generates a 4096-bit RSA key pair with BouncyCastle and returns it as a CompanyKeyPair holding
 * two Base64 strings. DonneClePublicPrive runs the generator and passes the pair to the two
 * encoders. The public key is DER-encoded as SubjectPublicKeyInfo and the private key as
 * PrivateKeyInfo. CreateNewKeyPair unpacks the resulting two-element array by position.
 */
using System;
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
    /// <summary>
    /// Creates RSA key pairs for companies.
    /// </summary>
    public static class KeyManager
    {
        private static byte[] EncodeUserKeyPairPublic(AsymmetricCipherKeyPair userKey)
        {
            // SubjectPublicKeyInfo is the X.509 public-key structure, so the bytes carry the
            // algorithm identifier along with the modulus and exponent.
            var subjectPublicKeyInfo = SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(userKey.Public);

            return subjectPublicKeyInfo.ToAsn1Object().GetDerEncoded();
        }

        private static byte[] EncodeUserKeyPairPrivate(AsymmetricCipherKeyPair userKey)
        {
            // PrivateKeyInfo is the PKCS#8 structure, and its DER bytes are not
            // password-protected.
            var privateKeyInfo = PrivateKeyInfoFactory.CreatePrivateKeyInfo(userKey.Private);

            return privateKeyInfo.ToAsn1Object().GetDerEncoded();
        }

        /// <summary>
        /// Returns the pair as two strings, public key first and private key second;
        /// CreateNewKeyPair relies on this order.
        /// </summary>
        private static string[] DonneClePublicPrive()
        {
            var rsaKeyPairGenerator = new RsaKeyPairGenerator();
            // 4096-bit RSA; generating a key can take several seconds.
            rsaKeyPairGenerator.Init(new KeyGenerationParameters(new SecureRandom(), 4096));
            var keyPair = rsaKeyPairGenerator.GenerateKeyPair();

            var publicKeyEncoded = EncodeUserKeyPairPublic(keyPair);
            var privateKeyEncoded = EncodeUserKeyPairPrivate(keyPair);
            return new string[2] { Convert.ToBase64String(publicKeyEncoded), Convert.ToBase64String(privateKeyEncoded) };
        }

        /// <summary>
        /// Each call generates a fresh pair, so two calls return unrelated keys.
        /// </summary>
        public static CompanyKeyPair CreateNewKeyPair()
        {
            var clefPublicPrive = DonneClePublicPrive();
            CompanyKeyPair keyPair = new CompanyKeyPair()
            {
                PublicKey = clefPublicPrive[0],
                PrivateKey = clefPublicPrive[1]
            };

            return keyPair;
        }
    }
}
