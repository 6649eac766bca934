/*
 * Declares the data shapes for ImportDesConges: an XML input of RaisonSociale, a BalanceDate
 * string and repeated Salarie values; a Resultats list of Resultat rows holding string counters;
 * and a response whose nested message rows carry counters, a period and an id of type
 * Compteur.IdCompteur.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SeeConnector.ImportDesConges
{
    [XmlRoot("ImportDesConges")]
    public class InputImportDesConges
    {
        public string RaisonSociale;
        public string BalanceDate;
        /// <summary>
        /// Written as repeated Salarie elements with no wrapper, so a null or empty array writes
        /// none.
        /// </summary>
        [XmlElement("Salarie")]
        public string[] Salarie;
    }
    [XmlRoot("Resultats")]
    public class ResultatImportConge : List<ResultImportConge>
    {
    }
    [XmlRoot("Resultat")]
    [XmlType("Resultat")]
    public class ResultImportConge : GenericResult
    {
        public string IdSEE;
        public string NomPrenom;
        public string CodeCP;
        public string AnneeCP;
        public string JourAcquis;
        public string JourPris;
        public string JourPerdu;
        public string Period;
    }

    public class ResponseImportDesConges : GenericResponse
    {
        public string link { get; set; }
        public MessageImportDesConges[][] message { get; set; }
        public int totalCount { get; set; }
    }
    public class MessageImportDesConges
    {
        public string lvtPlanningCode { get; set; }
        public string nbTotalEarned { get; set; }
        public string nbTotalLostToday { get; set; }
        public string nbTotalTaken { get; set; }
        public string period { get; set; }
        public string idUser { get; set; }
        public string userDetail { get; set; }
        public Compteur.IdCompteur id { get; set; }
    }
    public class FiltreToSend
    {
        /// <summary>
        /// This is a single string, so any structure must already be encoded in it.
        /// </summary>
        public string filters;
    }
    public class ImportDesConges
    {
    }
}
