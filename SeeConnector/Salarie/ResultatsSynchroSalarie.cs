/*
 * XML output for employee sync: a <Resultats> list of <Resultat> items pairing IdSEE with
 * IdSalariePaie, beside the GenericResult fields.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization.Json;
using System.Web.Script.Serialization;
using System.Xml.Serialization;

namespace SeeConnector.Salarie
{
    [XmlRoot("Resultats")]
    public class ResultatsSynchroSalarie : List<ResultSynchroSalarie>
    {}

    [XmlRoot("Resultat"), XmlType("Resultat")]
    public class ResultSynchroSalarie : GenericResult
    {
        public string IdSEE;
        public string IdSalariePaie;
    }

}
