using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using SeeConnector.Cryptography;

namespace SeeConnector.Company
{
    /// <summary>
    /// The company configurations, kept in one XML file with the salt of the account hashes. The
    /// private keys are stored encrypted with AesGcmCryptageDecryptage under each company's GUID;
    /// every configuration handed out carries its key in clear.
    /// </summary>
    public static class CompanyManager
    {
        [XmlRoot("SeeConnector")]
        public class CompanyStore
        {
            public string Salt;
            [XmlArray("Companies")]
            public List<CompanyConfiguration> Companies = new List<CompanyConfiguration>();
        }

        private static string StorePath
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SeeConnector", "Companies.xml");
            }
        }

        /// <summary>
        /// Reads the file, creating it with a new salt the first time.
        /// </summary>
        private static CompanyStore Load()
        {
            if (!File.Exists(StorePath))
            {
                byte[] MySalt = new byte[32];
                using (RNGCryptoServiceProvider MyRandom = new RNGCryptoServiceProvider())
                {
                    MyRandom.GetBytes(MySalt);
                }
                Save(new CompanyStore { Salt = Convert.ToBase64String(MySalt) });
            }
            using (StreamReader MyReader = new StreamReader(StorePath))
            {
                return TraitementDivers.DeserializeXML<CompanyStore>(MyReader);
            }
        }

        private static void Save(CompanyStore aStore)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(StorePath));
            using (StreamWriter MyWriter = new StreamWriter(StorePath, false, Encoding.UTF8))
            {
                new XmlSerializer(typeof(CompanyStore)).Serialize(MyWriter, aStore);
            }
        }

        /// <summary>
        /// A copy of the configuration whose private key is encrypted (aEncrypt) or decrypted.
        /// </summary>
        private static CompanyConfiguration WithPrivateKey(CompanyConfiguration aConf, bool aEncrypt)
        {
            AesGcmCryptageDecryptage MyCryptage = new AesGcmCryptageDecryptage(aConf.GUID);
            return new CompanyConfiguration
            {
                GUID = aConf.GUID,
                CompteSEE = aConf.CompteSEE,
                CleSEE = aConf.CleSEE,
                IdSocieteSEE = aConf.IdSocieteSEE,
                CodeInterne = aConf.CodeInterne,
                RaisonSociale = aConf.RaisonSociale,
                PublicKeySage = aConf.PublicKeySage,
                PrivateKeySage = aEncrypt ? MyCryptage.CrypteData(aConf.PrivateKeySage) : MyCryptage.DecrypteData(aConf.PrivateKeySage)
            };
        }

        public static List<CompanyConfiguration> GetAllCompanies()
        {
            return Load().Companies.Select(c => WithPrivateKey(c, false)).ToList();
        }

        /// <summary>
        /// The company with this platform id, or null.
        /// </summary>
        public static CompanyConfiguration FindCompanyById(string aIdSocieteSEE)
        {
            CompanyConfiguration MyConf = Load().Companies.FirstOrDefault(c => c.IdSocieteSEE == aIdSocieteSEE);
            return MyConf == null ? null : WithPrivateKey(MyConf, false);
        }

        /// <summary>
        /// The company of the payroll GUID whose salted account hash is aAccountSEE, as
        /// CreationCompany returned it.
        /// </summary>
        public static CompanyConfiguration LoadCompany(string aSocieteGUID, string aAccountSEE)
        {
            CompanyStore MyStore = Load();
            CompanyConfiguration MyConf = MyStore.Companies.FirstOrDefault(c => c.GUID == aSocieteGUID && HashAccount(c.CompteSEE, MyStore.Salt) == aAccountSEE);
            if (MyConf == null)
            {
                throw new Exception("CompanyManager => LoadCompany : société inconnue " + aSocieteGUID);
            }
            return WithPrivateKey(MyConf, false);
        }

        /// <summary>
        /// Stores the configuration, replacing the one with the same GUID.
        /// </summary>
        public static void AddCompanyConfiguration(CompanyConfiguration aConf)
        {
            CompanyStore MyStore = Load();
            MyStore.Companies.RemoveAll(c => c.GUID == aConf.GUID);
            MyStore.Companies.Add(WithPrivateKey(aConf, true));
            Save(MyStore);
        }

        public static string GetSalt()
        {
            return Load().Salt;
        }

        /// <summary>
        /// The salted account hash that CreationCompany returns and LoadCompany expects.
        /// </summary>
        internal static string HashAccount(string aCompteSEE, string aSalt)
        {
            using (SHA256 MySHA256 = SHA256.Create())
            {
                return Convert.ToBase64String(MySHA256.ComputeHash(Encoding.UTF8.GetBytes(aCompteSEE + aSalt)));
            }
        }
    }
}
