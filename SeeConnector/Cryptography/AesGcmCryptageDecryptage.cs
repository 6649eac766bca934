using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;
using System;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

namespace SeeConnector.Cryptography
{
    /// <summary>
    /// Attributes are placed before the doc comment, so the summary may not attach to the type.
    /// </summary>
    [Serializable()]
    /// <summary>
    ///     Exception triggered when Decryption fails <br />
    ///     Exception déclenché lorsque le décryptage échoue
    /// </summary>
    public class DecryptExcpetion : Exception
    {
        public DecryptExcpetion(string message) : base(message) { }
    }


    [Serializable()]
    /// <summary>
    ///     Exception triggered when crytpage fails <br />
    ///     Exception déclenché lorsque le cryptage échoue
    /// </summary>
    public class CryptExcpetion : Exception
    {
        public CryptExcpetion(string message) : base(message) { }
    }


    /// <summary>
    ///     Provides AES-GCM cryptage and decryptage <br />
    ///     Fourni le cryptage AES-GCM et le décryptage
    /// </summary>
    public class AesGcmCryptageDecryptage : ICryptageDecryptage
    {
        /// <summary>
        /// Key material split into four parts; the key is derived from them in a different order.
        /// </summary>
        private readonly string a1 = "KEY_PART_1";
        private readonly string a2 = "KEY_PART_2";
        private readonly string a3 = "KEY_PART_3";
        private readonly string a4 = "KEY_PART_4";

        private string internalGUID;

        /// <summary>
        ///     GUID Internal (for validity check)  <br />
        ///     GUID Interne (pour verification de validité)
        /// </summary>
        public AesGcmCryptageDecryptage(string InternalGUID)
        {
            this.internalGUID = InternalGUID;
        }

        /// <summary>
        ///     Return a SHA-256 hash of the key parts <br />
        ///     Retourne un hash SHA-256 des parties de la clé
        /// </summary>
        /// <returns> Byte array - Tableau de byte </returns>
        private byte[] GetKey()
        {
            // SHA-256 always yields 32 bytes, which gives an AES-256 key.
            using (var hash = SHA256.Create())
            {
                // Order 1,3,2,4: changing it changes the key and makes earlier ciphertexts
                // unreadable.
                string apikey = a1 + a3 + a2 + a4;
                byte[] tmpSource = hash.ComputeHash(Encoding.UTF8.GetBytes(apikey));
                // Only the local reference is overwritten; the original string stays in memory.
                apikey = "--------------------------------";

                return tmpSource;
            }
        }


        /// <summary>
        ///     Return a new Initialization Vector (CryptoStrong 16 bytes) <br />
        ///     Retourne un nouvel Initialization Vector (CryptoStrong 16 octets)
        /// </summary>
        /// <returns></returns>
        private byte[] GetIV()
        {
            // A new random IV is made for each encryption; GCM must never reuse an IV with the
            // same key.
            byte[] iv = new byte[16];
            using (RNGCryptoServiceProvider _rng = new RNGCryptoServiceProvider())
            {
                _rng.GetBytes(iv);
            }

            return iv;
        }

        /// <summary>
        ///     Cryptage données---Data encryption
        /// </summary>
        /// <param name="Data"> String </param>
        /// <returns> AES-GCM Encryption B64 IV [16] Int,  </returns>
        public string CrypteData(string Data)
        {
            string Out = string.Empty;
            //Creation de la Config Param
            try
            {
                // The GUID is appended so that decryption can check it as a suffix.
                byte[] pin = Encoding.UTF8.GetBytes(Data + internalGUID);
                //creation clé
                byte[] key = GetKey();
                //creation d'un IV
                byte[] iv = GetIV();
                //Creation du moteur AES GCM
                GcmBlockCipher EngineGcm = new GcmBlockCipher(new AesEngine());
                //Initialisation du moteur
                AeadParameters PrmGcm = new AeadParameters(new KeyParameter(key), 128, iv);
                // Tag length of 128 bits: the output is the ciphertext followed by a 16-byte tag.
                EngineGcm.Init(true, PrmGcm);
                //Création du Out buffer
                byte[] encryptedBytes = new byte[EngineGcm.GetOutputSize(pin.Length)];
                //Cryptage
                int len = EngineGcm.ProcessBytes(pin, 0, pin.Length, encryptedBytes, 0);
                // DoFinal writes the authentication tag; without it, decryption fails.
                EngineGcm.DoFinal(encryptedBytes, len);
                //Creation du tableau B64
                //tab[16] IV + AES encryptedBytes
                byte[] Fin = new byte[encryptedBytes.Length + iv.Length];
                Array.Copy(iv, 0, Fin, 0, iv.Length);
                Array.Copy(encryptedBytes, 0, Fin, iv.Length, encryptedBytes.Length);
                Out = Convert.ToBase64String(Fin);
            }
            catch
            {
                // Any failure here raises DecryptExcpetion, not CryptExcpetion.
                throw new DecryptExcpetion("Unable to Crypt");
            }

            return Out;
        }

        /// <summary>
        ///     Decryption part <br />
        ///     partie Décryptage
        /// </summary>
        /// <param name="Data"> AES-GCM Encryption B64 </param>
        /// <returns> String </returns>
        public string DecrypteData(string Data)
        {
            string Out = string.Empty;

            try
            {
                //conversion 64 To bytearray
                byte[] combinedData = Convert.FromBase64String(Data);

                // Input shorter than 16 bytes gives a negative length; the general catch then
                // throws DecryptExcpetion.
                byte[] iv = new byte[16];
                byte[] encryptedBytes = new byte[combinedData.Length - iv.Length];

                //copy IV
                Array.Copy(combinedData, 0, iv, 0, iv.Length);
                //copy message
                Array.Copy(combinedData, iv.Length, encryptedBytes, 0, encryptedBytes.Length);

                //Creation du moteur
                GcmBlockCipher EngineGcm = new GcmBlockCipher(new AesEngine());
                //creation des paramètres
                AeadParameters PrmGcm = new AeadParameters(new KeyParameter(GetKey()), 128, iv);
                //initialisation du moteur
                EngineGcm.Init(false, PrmGcm);
                //creation du Out buffer
                byte[] decryptedData = new byte[EngineGcm.GetOutputSize(encryptedBytes.Length)];
                //décryptage
                int len = EngineGcm.ProcessBytes(encryptedBytes, 0, encryptedBytes.Length, decryptedData, 0);
                // Throws if the tag does not match, which means the data or the key is wrong.
                EngineGcm.DoFinal(decryptedData, len);
                // Trailing CR, LF and NUL characters are trimmed off the plaintext.
                Out = Encoding.UTF8.GetString(decryptedData).TrimEnd("\r\n\0".ToCharArray());
                //recuperation du GUID - Checksum
                if (Out.Substring(Out.Length - internalGUID.Length).Equals(internalGUID))
                {
                    //enleve le GUID
                    Out = Out.Remove(Out.Length - internalGUID.Length);
                }
                else { throw new DecryptExcpetion("Unable to Decrypt"); }
            }
            catch (DecryptExcpetion) { Out = ""; throw; }
            catch { throw new DecryptExcpetion("Unable to Decrypt"); }

            return Out;
        }

    }
}
