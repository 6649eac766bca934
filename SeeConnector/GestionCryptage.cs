/*
 * Turns base64 DER keys into BouncyCastle key parameters and applies raw RsaEngine encryption with
 * them. The logon uses two steps: the message is encrypted block by block with the private half of
 * a key pair, then the whole output goes through one block with another public key.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.X509;

namespace SeeConnector
{
    class GestionCryptage
    {
        /// <summary>
        /// Decodes a base64 public key, re-encodes its SubjectPublicKeyInfo as DER and parses that
        /// again, so the returned parameter matches a direct parse of the input.
        /// </summary>
        public AsymmetricKeyParameter DonneKeyEnPKCS8Public(string aKey)
        {
            var inputKeyPublic = PublicKeyFactory.CreateKey(Convert.FromBase64String(aKey));
            // PKCS#8 holds private keys only: a public key goes through its SubjectPublicKeyInfo.
            var PublicKey = SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(inputKeyPublic).GetDerEncoded();
            return PublicKeyFactory.CreateKey(PublicKey);
        }
        /// <summary>
        /// aKey is base64 PKCS#8 DER; the key is parsed, wrapped by an unencrypted Pkcs8Generator,
        /// and the PEM content parsed back into a parameter.
        /// </summary>
        public AsymmetricKeyParameter DonneKeyEnPKCS8Private(string aKey)
        {
            var inputKeyPrivate = PrivateKeyFactory.CreateKey(Convert.FromBase64String(aKey));
            Pkcs8Generator pemPrivateKey = new Pkcs8Generator(inputKeyPrivate);
            var PrivateKey = pemPrivateKey.Generate().Content;
            return PrivateKeyFactory.CreateKey(PrivateKey);
        }
        // Crypte l'algorithme en rsa avec la clé public 
        public byte[] EncryptWithPublicKey(byte[] aData, string aKey)
        {
            try
            {
                // aKey is a base64 DER public key. All of aData goes through one ProcessBlock
                // call, so it must be no longer than the modulus in bytes and, read as a number,
                // below it, or the engine throws and the error is wrapped here.
                AsymmetricKeyParameter publicKey = PublicKeyFactory.CreateKey(Convert.FromBase64String(aKey));
                var engine = new RsaEngine();
                engine.Init(true, publicKey);

                List<byte> encode = new List<byte>();

                encode.AddRange(engine.ProcessBlock(aData, 0, aData.Length));

                return encode.ToArray();
            }
            catch (Exception e)
            {
                throw new Exception("EncryptWithPublicKey failed", e);
            }
        }

        // Crypte l'algorithme en rsa avec la clé privée 
        public byte[] EncryptWithPrivateKey(string aData, AsymmetricCipherKeyPair akeyPair)
        {
            // Encoding.Default gives bytes in the system's default encoding, not fixed UTF-8.
            byte[] bytesData = System.Text.Encoding.Default.GetBytes(aData);

            //Create a global Cipher
            var engine = new Org.BouncyCastle.Crypto.Engines.RsaEngine();
            engine.Init(true, akeyPair.Private);


            //Get Input block size from the cipher 
            var inputBlockSize = engine.GetInputBlockSize();

            List<byte> encode = new List<byte>();

            int curPos = 0;
            int i = 0;
            // Blocks use the engine's input size, (bits-1)/8: 255 bytes for a 2048-bit key, so 600
            // bytes go as 255, 255 and 90; an empty string skips the loop and yields an empty
            // array.
            while (curPos < bytesData.Length)
            {
                int currentLength = Math.Min(inputBlockSize, bytesData.Length - i * inputBlockSize);
                encode.AddRange(engine.ProcessBlock(bytesData, curPos, currentLength));
                i++;
                curPos += inputBlockSize;
            }

            return encode.ToArray();
        }
    }
}
