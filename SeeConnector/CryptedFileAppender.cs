/*
 * Provides an INI reader and writer over the Windows profile functions, and a rolling log appender
 * that encrypts what it writes. Each time a log file is opened, the appender derives an AES key by
 * hashing a built string plus CodeUnique with SHA-256. It draws a random 16-byte IV and hands the
 * base class a writer over a CryptoStream, so text written through that writer reaches the file
 * encrypted.
 */
using log4net.Appender;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace SeeConnector
{
    class IniFile
    {
        /// <summary>
        /// Path passed unchanged to every profile call.
        /// </summary>
        public string path;

        [System.Runtime.InteropServices.DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        [System.Runtime.InteropServices.DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, System.Text.StringBuilder retVal, int size, string filePath);

        /// <summary>
        /// INIFile Constructor.
        /// </summary>
        /// <PARAM name="INIPath"></PARAM>
        public IniFile(string INIPath)
        {
            path = INIPath;
        }
        /// <summary>
        /// Write Data to the INI File
        /// </summary>
        /// <PARAM name="Section"></PARAM>
        /// Section name
        /// <PARAM name="Key"></PARAM>
        /// Key Name
        /// <PARAM name="Value"></PARAM>
        /// Value Name
        public void IniWriteValue(string Section, string Key, string Value)
        {
            WritePrivateProfileString(Section, Key, Value, path);
        }

        /// <summary>
        /// Read Data Value From the Ini File
        /// </summary>
        /// <PARAM name="Section"></PARAM>
        /// <PARAM name="Key"></PARAM>
        /// <PARAM name="Path"></PARAM>
        /// <returns></returns>
        public string IniReadValue(string Section, string Key)
        {
            // The 255-character buffer caps a read value at 254 characters plus the terminator; a
            // missing key yields the empty default.
            System.Text.StringBuilder temp = new System.Text.StringBuilder(255);
            int i = GetPrivateProfileString(Section, Key, "", temp, 255, path);
            return temp.ToString();
        }
    }
    public class CryptedFileAppender : RollingFileAppender
    {
        /// <summary>
        /// The current code unique
        /// </summary>
        public string CodeUnique = "";

        private AesCryptoServiceProvider aes;
        private ICryptoTransform cryptor;

        /// <summary>
        /// The product is computed in int arithmetic before the long modulo, so inputs whose
        /// product exceeds the int range wrap before the modulo applies.
        /// </summary>
        private long GetK2(int intValue)
        {
            int intMultiplicator = 48156;

            return (intValue * intMultiplicator) % 4294967295;
        }

        /// <summary>
        /// Shifts each character up by one code unit; for example, "ab" becomes "bc".
        /// </summary>
        private string GetK3(string stringValue)
        {
            string newString = "";

            foreach (char c in stringValue)
            {
                newString += ((char)(Convert.ToUInt16(c) + 1)).ToString();
            }

            return newString;
        }

        /// <summary>
        /// The hash covers the built string with CodeUnique appended, so the key changes with
        /// CodeUnique and is always 32 bytes, which makes it an AES-256 key.
        /// </summary>
        private byte[] GetKey()
        {
            using (SHA256 mySHA256 = SHA256.Create())
            {
                string key = "LOG_KEY_PREFIX_PLACEHOLDER" + GetK2(32845).ToString("X8") + GetK3("LOG_KEY_SUFFIX_PLACEHOLDER");

                byte[] result = mySHA256.ComputeHash(Encoding.UTF8.GetBytes(key + CodeUnique));

                key = "#-#-#-#-#-#-#-#-#-#-#-#-#-#-#-#-";

                return result;
            }
        }

        /// <summary>
        /// Runs for each opened file, so every file gets its own random IV while the key stays the
        /// same for a given CodeUnique; CodeUnique must therefore be set before the first file
        /// opens.
        /// </summary>
        protected override void SetQWForFiles(Stream fileStream)
        {
            // Initialize the AES instance.
            aes = new AesCryptoServiceProvider();
            aes.Key = GetKey();

            byte[] rndBytes = new byte[16];
            using (var rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(rndBytes);
                aes.IV = rndBytes;
            }
            // The encryptor uses the key and IV just assigned, and the CryptoStream wraps the raw
            // file stream beneath the StreamWriter given to the base class.
            cryptor = aes.CreateEncryptor(aes.Key, rndBytes);

            // Call the base class's method.
            base.SetQWForFiles(new StreamWriter(new CryptoStream(fileStream, cryptor, CryptoStreamMode.Write)));
        }
    }
}
