/*
 * XML input read from a DossierSalarie root: the two dates become fromDate and toDate in the
 * filter, and RaisonSociale is used to look up the PRH id.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization.Json;
using System.Web.Script.Serialization;
using System.Xml.Serialization;

namespace SeeConnector.DossiersSalaries
{
    [XmlRoot("DossierSalarie")]
    public class InputDossierSalarie
    {
        public string DateDebut;
        public string DateFin;
        public string RaisonSociale;
    }
}
