/*
 * XML output for event marking: a <Resultats> list of <Resultat> items, each holding a
 * CheminFichier string beside the GenericResult fields.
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
    public class ResultatsMarquageEvenement : List<ResultMarquageEvenement>
    { }

    [XmlType("Resultat"), XmlRoot("Resultat")]
    public class ResultMarquageEvenement : GenericResult
    {
        public string CheminFichier;
    }
}
