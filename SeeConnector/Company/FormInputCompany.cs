/*
 * Turns the XML sent by the caller into a company-creation input by way of a dialog. The
 * constructor deserializes the XML once. OpenCreationDialog prefills an InputCreateCompany from it
 * and lets the user edit it and choose between linking a new company and merging into an existing
 * one. It then reshapes the data for that choice. A null return means the dialog was cancelled.
 */
using System.IO;
using System.Windows.Forms;

namespace SeeConnector.Company
{
    public class FormInputCompany
    {
        private bool modeLinkCompany;
        private InputFormCreateCompany inputData;
        private bool FFirstSynchronisation;

        public FormInputCompany(string inputData)
        {
            // Line breaks are stripped so the XML is logged on a single line.
            LogFactory.Debug("Input data : " + inputData.Replace("\r\n",""), null);
            using (StringReader sr = new StringReader(inputData))
            {
                this.inputData = TraitementDivers.DeserializeXML<InputFormCreateCompany>(sr);
            }
        }

        public InputCreateCompany OpenCreationDialog()
        {
            FormCompanyCreation MyDialog = new FormCompanyCreation();
            InputCreateCompany data = new InputCreateCompany();
            data.companyName = inputData.RaisonSociale;
            data.referentEmailAddress = inputData.Email;
            data.numberOfEmployee = System.Convert.ToInt32(inputData.NbEmploye);
            // internalCode gets a fresh random GUID on each call, while internalGUID keeps the
            // GUID that came with the input.
            data.internalCode = System.Guid.NewGuid().ToString();
            data.internalGUID = inputData.Guid;

            // The first synchronisation is the case where no company is configured yet; the dialog
            // also receives the full company list.
            FFirstSynchronisation = CompanyManager.GetAllCompanies().Count == 0;
            // The dialog edits data and modeLinkCompany through ref; a false return means the user
            // cancelled.
            bool validclick = MyDialog.Affiche(ref data, ref modeLinkCompany, FFirstSynchronisation, CompanyManager.GetAllCompanies());
            if (validclick == true)
            {
                if (modeLinkCompany == false)
                {
                    //modeLinkCompany = false => la société est à fusionner
                    data.referentGender = null;
                    data.referentFirstName = null;
                    data.referentLastName = null;
                    data.referentEmailAddress = null;
                    data.phone = null;
                    data.locale = null;
                    data.companyType = null;

                    // The chosen destination becomes the billing company, which CompanyCreation
                    // looks up to borrow its keys.
                    data.isMerged = true;
                    data.companyBillingIdCompany = data.destIdCompany;
                    data.destIdCompany = null;
                }
                else
                {
                    data.isMerged = false;
                    if (FFirstSynchronisation == false)
                    {
                        //Le cas où on créé une entreprise mais qu'on observe plusieurs 
                        //Dans le but de lier une autre société
                        data.companyBillingIdCompany = data.destIdCompany;
                        data.destIdCompany = null;
                    }
                    // Empty dialog fields become null, so blank referent details are not kept as
                    // empty strings.
                    if (data.referentGender == "")
                    {
                        data.referentGender = null;
                    }
                    if (data.referentFirstName == "")
                    {
                        data.referentFirstName = null;
                    }
                    if (data.referentLastName == "")
                    {
                        data.referentLastName = null;
                    }
                    if (data.referentEmailAddress == "")
                    {
                        data.referentEmailAddress = null;
                    }
                    if (data.phone == "")
                    {
                        data.phone = null;
                    }
                }
                return data;
            }
            // Cancelling returns null, which the caller turns into an empty answer.
            return null;
        }
    }
}
