/*
 * Rights check for a SEE company: an empty XML input under DroitSee, a JSON response whose Message
 * entries describe the company and its product subscriptions, and an XML result carrying three
 * boolean flags. Each subscription is an OptionPriseDansSee with its key, its active state and its
 * product.
 */
using System.Xml.Serialization;

namespace SeeConnector.DroitSee
{
    /// <summary>
    /// Has no members, so it serialises to an empty DroitSee element.
    /// </summary>
    [XmlRoot("DroitSee")]
    public class InputDroitSee
    {
    }

    [XmlRoot("Resultat")]
    public class ResultDroitSee : GenericResult
    {
        /// <summary>
        /// Public fields with no initial value, so each flag stays false until it is set;
        /// XmlSerializer writes each one as an element of the same name.
        /// </summary>
        public bool Connecteur;
        public bool AbsenceConge;
        public bool DossierSalarie;
    }

    #region Droit SEE

    /// <summary>
    /// message is an array of Message; totalCount is an int, so a null count in the JSON fails
    /// deserialisation.
    /// </summary>
    public class ResponseDroitSee : GenericResponse
    {
        public string link { get; set; }
        public Message[] message { get; set; }
        public int totalCount { get; set; }
    }

    public class Message
    {
        public object[] affectedConnectors { get; set; }
        public object[] apiKeys { get; set; }
        public object appIdPartner { get; set; }
        public bool blockMobileAccess { get; set; }
        public object cnyDaysOffId { get; set; }
        public string cnyLocale { get; set; }
        public object cnyLocaleLabel { get; set; }
        public string cnyName { get; set; }
        public string cnyTimeZone { get; set; }
        public string cnyToken { get; set; }
        public string cnyType { get; set; }
        public object[] companyConstraints { get; set; }
        public object[] companyItemList { get; set; }
        public object[] companyOrgCollection { get; set; }
        /// <summary>
        /// The company's subscriptions; each entry's product and isActive flag arrive typed, unlike
        /// most members here, which stay object.
        /// </summary>
        public OptionPriseDansSee[] companyProductSubscription { get; set; }
        public object dataPermissionId { get; set; }
        /// <summary>
        /// Typed long, so a null or non-numeric value here fails deserialisation.
        /// </summary>
        public long dateCreate { get; set; }
        public long dateUpdate { get; set; }
        public bool disabledAssistanceTchat { get; set; }
        public string emailSupport { get; set; }
        public object externalAppSettings { get; set; }
        public object formMode { get; set; }
        public object hourProfileId { get; set; }
        public object id { get; set; }
        public string idCompany { get; set; }
        public object idUser { get; set; }
        public object internalCode { get; set; }
        public object isArchived { get; set; }
        public bool isBotEnabled { get; set; }
        public bool isCnyModel { get; set; }
        public object leaveVacationProfileBeanId { get; set; }
        public object locale { get; set; }
        public object logo { get; set; }
        public object logoFileBeanId { get; set; }
        public bool logoHasChanged { get; set; }
        public object[] payrollSettings { get; set; }
        public string phoneSupport { get; set; }
        public string planType { get; set; }
        public object[] tags { get; set; }
        public object theme { get; set; }
        public bool tsWorkPackageOn { get; set; }
        public string userCreate { get; set; }
        public string userNameSupport { get; set; }
        public object userProfileDetail { get; set; }
        public object userProfileId { get; set; }
        public string userUpdate { get; set; }
        public string welcomeText { get; set; }
        public object workflowBeanId { get; set; }
    }

    /// <summary>
    /// validTill is kept as text, so no date parsing happens on read; nbConsumed and nbUnit stay
    /// object and accept any JSON value.
    /// </summary>
    public class OptionPriseDansSee
    {
        public IdentifiantOption id { get; set; }
        public bool isActive { get; set; }
        public object nbConsumed { get; set; }
        public object nbUnit { get; set; }
        public OptionSee product { get; set; }
        public string validTill { get; set; }
    }

    /// <summary>
    /// Key of one subscription: company and product ids, with idUser and stringOf left as object.
    /// </summary>
    public class IdentifiantOption
    {
        public string idCompany { get; set; }
        public string idProduct { get; set; }
        public object idUser { get; set; }
        public string parentclass { get; set; }
        public object stringOf { get; set; }
    }
    /// <summary>
    /// The JSON key matched here is isActif, not isActive as in OptionPriseDansSee.
    /// </summary>
    public class OptionSee
    {
        public object[] detail { get; set; }
        public object id { get; set; }
        public bool isActif { get; set; }
        public string productImageName { get; set; }
        public string productType { get; set; }
    }
    /// <summary>
    /// Declares no members.
    /// </summary>
    public class DroitSee
    {

    }


    #endregion Droit SEE

}
