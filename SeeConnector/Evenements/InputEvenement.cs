/*
 * XML input read from an <Evenement> root, with a date range and RaisonSociale; it has the same
 * shape as InputDossierSalarie.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization.Json;
using System.Web.Script.Serialization;
using System.Xml.Serialization;

namespace SeeConnector.Evenements
{
    [XmlRoot("Evenement")]
    public class  InputEvenement
    {
        public string DateDebut;
        public string DateFin;
        public string RaisonSociale;
    }
}
