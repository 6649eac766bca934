/*
 * Company settings mapped to XML under a Company root element; Authentification reads its account,
 * identifiers and base64 keys from these fields.
 */
using System.Xml.Serialization;

namespace SeeConnector.Company
{
    [XmlRoot("Company")]
    [XmlType("Company")]
    public class CompanyConfiguration
    {
        public string GUID;
        public string CompteSEE;
        public string CleSEE;
        public string IdSocieteSEE;
        public string CodeInterne;
        public string RaisonSociale;
        public string PublicKeySage;
        public string PrivateKeySage;
    }
}
