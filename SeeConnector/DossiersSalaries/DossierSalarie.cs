/*
 * JSON-bound shapes for employee-record change messages and for the file lookup response.
 * MessageDisplayDossierSalarie is the top-level item; nested types carry the parent and field
 * references, the composite id and the history entries, and each history entry has its own id and
 * responsible-person id. Properties typed object accept whatever JSON value arrives, without
 * conversion.
 */
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace SeeConnector.DossiersSalaries
{
    #region Get Message to Display


    public class MessageDisplayDossierSalarie
    {
        public string action { get; set; }
        public object actionLabel { get; set; }
        public string companyDetail { get; set; }
        /// <summary>
        /// Object-typed members such as this one receive Json.NET's raw token or primitive rather
        /// than a typed model, so callers must inspect the value before using it.
        /// </summary>
        public object[] currentResponsibles { get; set; }
        public object dateCreate { get; set; }
        public object dateUpdate { get; set; }
        public MessageDisplayDossierSalarieParent fatherInfo { get; set; }
        public MessageDisplayDossierSalarieInfo fieldInfo { get; set; }
        public object formMode { get; set; }
        public MessageDisplayDossierSalarieHistory[] histories { get; set; }
        public MessageDisplayDossierSalarieID id { get; set; }
        public string idCompany { get; set; }
        public string idUser { get; set; }
        public object internalCode { get; set; }
        public object isArchived { get; set; }
        /// <summary>
        /// The only boolean in the message: a JSON null here fails deserialisation, unlike the
        /// object-typed members around it.
        /// </summary>
        public bool isLastWorkLevel { get; set; }
        public object level { get; set; }
        public object locale { get; set; }
        public string newValue { get; set; }
        public string newValueToDescr { get; set; }
        public string oldValue { get; set; }
        public string oldValueToDescr { get; set; }
        public string ownerName { get; set; }
        public string ownerPhotoUrl { get; set; }
        public string status { get; set; }
        public string statusLabel { get; set; }
        public string tagLabel { get; set; }
        public string userCreate { get; set; }
        public string userUpdate { get; set; }
    }

    /// <summary>
    /// Shares its three fields with MessageDisplayDossierSalarieInfo, yet the two are distinct
    /// types, so a value of one cannot be assigned to the other.
    /// </summary>
    public class MessageDisplayDossierSalarieParent
    {
        public string id { get; set; }
        public string idKlass { get; set; }
        public string objectKlass { get; set; }
    }

    public class MessageDisplayDossierSalarieInfo
    {
        public string id { get; set; }
        public string idKlass { get; set; }
        public string objectKlass { get; set; }
    }

    public class MessageDisplayDossierSalarieHistory
    {
        public object actionDate { get; set; }
        public string actionId { get; set; }
        public string actionLabel { get; set; }
        public object comment { get; set; }
        public object historyDetail { get; set; }
        public MessageDisplayDossierSalarieHistoryId id { get; set; }
        public MessageDisplayDossierSalarieHistoryRespId respId { get; set; }
        public string respName { get; set; }
        public string respPhotoUrl { get; set; }
    }

    /// <summary>
    /// Composite key of one change, made of company, tag pair, user and change id; stringOf is a
    /// string here but object in the history id.
    /// </summary>
    public class MessageDisplayDossierSalarieID
    {
        public string idCompany { get; set; }
        public string idCompanyTag { get; set; }
        public string idTag { get; set; }
        public string idUser { get; set; }
        public string idUserChangeWf { get; set; }
        public string parentclass { get; set; }
        public string stringOf { get; set; }
    }
    /// <summary>
    /// Same fields as the change id, plus idUserChangeWfHistory; stringOf is object here, so it
    /// also accepts non-string JSON values.
    /// </summary>
    public class MessageDisplayDossierSalarieHistoryId
    {
        public string idCompany { get; set; }
        public string idCompanyTag { get; set; }
        public string idTag { get; set; }
        public string idUser { get; set; }
        public string idUserChangeWf { get; set; }
        public string idUserChangeWfHistory { get; set; }
        public string parentclass { get; set; }
        public object stringOf { get; set; }
    }

    public class MessageDisplayDossierSalarieHistoryRespId
    {
        public string idCompany { get; set; }
        public string idUser { get; set; }
        public string parentclass { get; set; }
        public string stringOf { get; set; }
    }

    #endregion Get Message
    #region pour trouver le fichier a uploader
    /// <summary>
    /// Response for the file-to-upload lookup: message deserialises as an array of strings and
    /// totalCount as an integer, so a null or non-numeric count in the JSON makes deserialisation
    /// fail.
    /// </summary>
    public class ResponseFichierDossierSalarie : GenericResponse
    {
        #region json response properties
        public string link { get; set; }
        public string[] message { get; set; }
        public int totalCount { get; set; }
        #endregion json response properties
    }
    #endregion
    /// <summary>
    /// Declares no members; the data shapes of this namespace are the classes above.
    /// </summary>
    public class DossierSalarie
    {

    }
}
