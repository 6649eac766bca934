/*
 * Preview output: a list serialized as <Resultats> with one <Resultat> per changed value. Each
 * item carries the employee name, IdSEE, the field description and the old and new values.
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
    public class ResultatDisplayDossierSalarie : List<ResultDisplayDossierSalarie>
    { }

    [XmlType("Resultat"), XmlRoot("Resultat")]
    public class ResultDisplayDossierSalarie : GenericResult
    {
        public string IdSEE;
        public string Description;
        public string OldValue;
        public string NewValue;
        public string Salarie;
    }
}
