/*
 * Sends the company-creation POST and turns its answer into a stored local company configuration.
 * GetBody runs first: it opens the progress form and fills the request body from the input. For a
 * company that is not merged into another, it also creates a key pair and keeps it in kp.
 * ProcessObjectResult depends on that state: on code 2000 it builds a CompanyConfiguration from
 * the response, takes its keys either from the absorbing company or from kp, and saves it. It
 * returns the result with a salted hash of the account and closes the progress form at the end.
 */
using SeeConnector.Cryptography;
using System;
using System.Windows.Forms;

namespace SeeConnector.Company
{
    public class CompanyCreation : ApiCall
    {
        /// <summary>
        /// Key pair created in GetBody for a non-merged company and read back in
        /// ProcessObjectResult; it stays null on the merged path.
        /// </summary>
        private CompanyKeyPair kp;

        protected override string Method { get; set; } = "companyUtil/noSession/cny";

        protected override TypeHttpRequest TypeRequest { get; } = TypeHttpRequest.Post;
        protected override Type InputType { get; } = typeof(InputCreateCompany);
        protected override Type ResponseType { get; set; } = typeof(ResponseCreateCompany);
        protected override Type ResultType { get; set; } = typeof(ResultCreateCompany);

        public CompanyCreation(InputCreateCompany input) : base(input)
        {
        }

        public CompanyCreation(string input, string CodeUnique, bool prod) : base(input)
        {
        }

        protected override object GetBody()
        {
            InputCreateCompany myInput = (InputCreateCompany)inputData;
            FormProgress = new ProgressBarForm();
            FormProgress.OpenProgress();
            InitProgress("Génération des clés d'identification", "Récupération des données d'identification", 0, 100);
            // The input object is read as the request body, so the fields set below are sent along
            // with the rest of the input.
            BodyCreateCompany bodycreatecompany = (BodyCreateCompany)inputData;
            if (SessionManager.GetCurrentSession().Env == Environnement.preprod)
            {
                bodycreatecompany.srcIdCompany = "SRC_ID_COMPANY_PLACEHOLDER";
            }
            else
            {
                bodycreatecompany.srcIdCompany = "SRC_ID_COMPANY_PLACEHOLDER";
            }
            // A merged company reuses the absorbing company's keys, so no public key is sent; if
            // that company is not configured locally, no body is produced at all.
            if (myInput.isMerged)
            {
                if (CompanyManager.FindCompanyById(myInput.companyBillingIdCompany) != null)
                {
                    bodycreatecompany.publicKey = null;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                kp = KeyManager.CreateNewKeyPair();
                bodycreatecompany.publicKey = kp.PublicKey;
            }
            UpdateProgress("Liaison avec Sage Espace employés", "Liaison avec Sage Espace employés", 50);
            return bodycreatecompany;
        }

        /// <summary>
        /// Only an empty result is created here; ProcessObjectResult fills it from the response.
        /// </summary>
        protected override object GetOneObjectResult(object OneResponse)
        {
            ResultCreateCompany oneResult = new ResultCreateCompany();

            return oneResult;
        }

        protected override object ProcessObjectResult(object objectResult, object OneResponse)
        {
            ResultCreateCompany myResult = (ResultCreateCompany)objectResult;
            ResponseCreateCompany myResponse = (ResponseCreateCompany)OneResponse;
            InputCreateCompany myInput = (InputCreateCompany)this.inputData;

            myResult.CodeRetour = myResponse.Code;
            // 2000 is the success code; with any other code, the result is returned with only
            // CodeRetour set.
            if (myResponse.Code == 2000)
            {
                UpdateProgress("Liaison réussie", "Liaison réussie avec Sage Espace employés ", 100);
                CompanyConfiguration conf = new CompanyConfiguration();

                //Récupération compte SEE retourné par l'API
                foreach (RetourMessage rm in myResponse.message)
                {
                    // With several messages the last one wins; with none, these three fields keep
                    // whatever the new configuration started with.
                    conf.CompteSEE = rm.apiUserEmail;
                    conf.CleSEE = rm.publicKeyAzuneed;
                    conf.IdSocieteSEE = rm.idCnyCreated;
                }
                
                conf.GUID = myInput.internalGUID;
                conf.CodeInterne = myInput.internalGUID;
                conf.RaisonSociale = myInput.companyName;
                // For a merger, the account, the key and both Sage keys are copied from the
                // absorbing company, overriding what the response gave; that company is looked up
                // again here, and a missing one yields null.
                if (myInput.isMerged)
                {
                    CompanyConfiguration absorbenteConf = CompanyManager.FindCompanyById(myInput.companyBillingIdCompany);
                    if (absorbenteConf != null)
                    {
                        conf.CompteSEE = absorbenteConf.CompteSEE;
                        conf.PublicKeySage = absorbenteConf.PublicKeySage;
                        conf.PrivateKeySage = absorbenteConf.PrivateKeySage;
                        conf.CleSEE = absorbenteConf.CleSEE;
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    // kp is set only when GetBody took the non-merged branch, which matches this
                    // branch because both test isMerged.
                    conf.PrivateKeySage = kp.PrivateKey;
                    conf.PublicKeySage = kp.PublicKey;
                }

                // The result exposes only the salted hash of the account, while the plain account
                // stays in the configuration stored next.
                myResult.CompteSEE = CompanyManager.HashAccount(conf.CompteSEE, CompanyManager.GetSalt());

                CompanyManager.AddCompanyConfiguration(conf);
            }
            // Reached for both success and error codes, so the form opened in GetBody is closed on
            // either answer.
            FormProgress.CloseProgress();
            return myResult;
        }

    }
}
