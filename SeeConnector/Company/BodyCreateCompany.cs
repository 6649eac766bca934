/*
 * Carries the fields of a company-creation request. The constructor presets company type, locale
 * and source call, and nulls the billing id, internal code and destination id, so a caller sets
 * only what differs. CompanyCreation later fills srcIdCompany and publicKey on this same kind of
 * object before sending it.
 */
using System.Security.Cryptography;

namespace SeeConnector.Company
{
    public class BodyCreateCompany
    {
        public string companyName { get; set; }
        public string referentGender { get; set; }
        public string referentFirstName { get; set; }
        public string referentLastName { get; set; }
        public string referentEmailAddress { get; set; }
        public string locale { get; set; }
        public string companyType { get; set; }
        public string companyBillingIdCompany { get; set; }
        public string internalCode { get; set; }
        public string phone { get; set; }
        public int numberOfEmployee { get; set; }
        public string sourceCall { get; set; }
        public string srcIdCompany { get; set; }
        public string destIdCompany { get; set; }
        public bool isMerged { get; set; }
        public string publicKey { get; set; }

        /// <summary>
        /// These defaults apply to every new instance, so a caller that wants another locale or
        /// company type must overwrite them after construction.
        /// </summary>
        public BodyCreateCompany()
        {
            this.companyBillingIdCompany = null;
            this.companyType = "icustomer";
            this.locale = "fr_FR";
            this.sourceCall = "SAGE";
            this.internalCode = null;
            this.destIdCompany = null;
        }
    }
}
