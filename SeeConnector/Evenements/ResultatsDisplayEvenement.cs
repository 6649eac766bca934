/*
 * XML output for displayed events: a <Resultats> list whose <Resultat> items carry the employee,
 * IdSEE and a description, beside the GenericResult fields.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization.Json;
using System.Web.Script.Serialization;
using System.Xml.Serialization;

namespace SeeConnector.Evenements
{
    [XmlRoot("Resultats")]
    public class ResultatsDisplayEvenement: List<ResultDisplayEvenement>
    { }

    [XmlType("Resultat"), XmlRoot("Resultat")]
    public class ResultDisplayEvenement: GenericResult
    {
        public string IdSEE;
        public string Description;
        public string Salarie;
    }
}
