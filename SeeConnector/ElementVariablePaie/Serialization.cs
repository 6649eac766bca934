/*
 * Declares the data shapes used for ElementVariablePaie: an XML input with DateDebut, DateFin,
 * RaisonSociale and repeated Salarie strings; XML result lists for display and marquage; and
 * response objects whose messages pair a dataLabel and value with a User. None of it holds logic,
 * since serializers fill and read these members.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SeeConnector.ElementVariablePaie
{
    #region Input
    [XmlRoot("ElementVariablePaie")]
    public class InputElementVariablePaie
    {
        public string DateDebut;
        public string DateFin;
        public string RaisonSociale;
        /// <summary>
        /// Each array entry becomes its own Salarie element directly under the root, with no
        /// wrapping element.
        /// </summary>
        [XmlElement("Salarie")]
        public string[] Salarie;
    }
    #endregion
    #region DISPLAY
    public class ResponseDisplayElementVariablePaie : GenericResponse
    {
        public string link { get; set; }
        /// <summary>
        /// Jagged array, so the outer array holds rows and each row holds its own messages.
        /// </summary>
        public MessageElementVariablePaie[][] message { get; set; }
        public int totalCount { get; set; }
    }
    public class MessageElementVariablePaie
    {
        public string dataLabel { get; set; }
        public User user { get; set; }
        public string value { get; set; }
    }

    /// <summary>
    /// Deriving from List makes XmlSerializer write a Resultats root with one Resultat element per
    /// item.
    /// </summary>
    [XmlRoot("Resultats")]
    public class ResultatsDisplayElementVariablePaie : List<ResultDisplayElementVariablePaie>
    {
    }
    [XmlRoot("Resultat")]
    [XmlType("Resultat")]
    public class ResultDisplayElementVariablePaie : GenericResult
    {
        public string IdSEE;
        public string Description;
        public string Salarie;

    }
    #endregion
    #region MARQUAGE
    [XmlRoot("Resultats")]
    public class ResultatsMarquageElementVariablePaie : List<ResultMarquageElementVariablePaie>
    {
    }
    [XmlRoot("Resultat")]
    [XmlType("Resultat")]
    public class ResultMarquageElementVariablePaie : GenericResult
    {
        public string CheminFichier;
    }
    #endregion

    /// <summary>
    /// Has the same members as ResponseDisplayElementVariablePaie but is a separate type.
    /// </summary>
    public class ResponseElementVariablePaie : GenericResponse
    {
        public string link { get; set; }
        public MessageElementVariablePaie[][] message { get; set; }
        public int totalCount { get; set; }
    }
    public class User
    {
        public string idUser { get; set; }
        public string userEmail { get; set; }
        public string userFirstName { get; set; }
        public string userGender { get; set; }
        public string userLastName { get; set; }
    }
    public class ResponseMarquageElementVariablePaie : GenericResponse
    {
        public string link { get; set; }
        /// <summary>
        /// Unlike the other responses, message here is a flat string array and there is no
        /// totalCount.
        /// </summary>
        public string[] message { get; set; }
    }
}
