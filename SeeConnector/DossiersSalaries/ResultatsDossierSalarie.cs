/*
 * XML types for the file export: a <Resultats> list of <Resultat> items whose CheminFichier holds
 * the first message string of the export answer.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization.Json;
using System.Web.Script.Serialization;
using System.Xml.Serialization;

namespace SeeConnector.DossiersSalaries
{
    [XmlRoot("Resultats")]
    public class ResultatsDossierSalarie : List<ResultDossierSalarie>
    { }

    [XmlRoot("Resultat"), XmlType("Resultat")]
    public class ResultDossierSalarie : GenericResult
    {
        public string CheminFichier;
    }
}
