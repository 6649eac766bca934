/*
 * Result of the PRH filter lookup, serialized under a <Resultat> root; it holds the matched IdPrh
 * beside the GenericResult fields.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization.Json;
using System.Web.Script.Serialization;
using System.Xml.Serialization;

namespace SeeConnector.FiltreSociete
{
    [XmlRoot("Resultat")]
    public class ResultFiltreSociete : GenericResult
    {
        public string IdPrh;
    }
}
