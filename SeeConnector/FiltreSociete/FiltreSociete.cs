/*
 * JSON shapes of a filter response, grouped as an array of arrays of labelled filters, each filter
 * holding its items, plus an XML input that carries a company name under a FiltreSociete root.
 */
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace SeeConnector.FiltreSociete
{
    [XmlRoot("FiltreSociete")]
    public class InputFiltreSociete
    {
        public string RaisonSociale;
    }

   public class ResponseFiltreSociete : GenericResponse
    {
        public string link { get; set; }
        /// <summary>
        /// Each inner array is one group of filters; both levels deserialise as arrays, so a JSON
        /// null here leaves the property null.
        /// </summary>
        public MessageFiltreSociete[][] message { get; set; }
        public int totalCount { get; set; }
    }

    public class MessageFiltreSociete
    {
        public int? companyOrgIndex { get; set; }
        public ContentFiltreSociete[] filterItems { get; set; }
        public string filterLabel { get; set; }
        public string filterType { get; set; }
    }

    public class ContentFiltreSociete
    {
        public string detail { get; set; }
        public int? displayPosition { get; set; }
        public string filterType { get; set; }
        public object icon { get; set; }
        public string id { get; set; }
        public string idParent { get; set; }
    }

    /// <summary>
    /// les filtres de SEE
    /// </summary>
    public class FiltreSociete
    {

    }
}
