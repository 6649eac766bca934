/*
 * Turns a list of leave-balance inputs into a list of payloads to send and converts each response
 * into a per-employee result. GetBody pairs every input with its CompteurToSend in an
 * InputDataSend, so GetOneObjectResult can read the payroll id back from the pair it receives.
 * ProcessObjectResult then takes that pair and the built result, and sets the success code or a
 * translated error message. The progress overrides open a window sized to the item count, move it
 * per item and close it at the end.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SeeConnector.Compteur
{
    /// <summary>
    /// Sends each leave balance as a separate PATCH and maps each response back to the employee's
    /// payroll id.
    /// </summary>
    class CompteurSynchronisation : ApiCallWithAuthentification
    {
        protected override object GetBody()
        {
            List<InputDataSend> listCompteurSend = new List<InputDataSend>();

            // inputData must hold a list of InputSynchroCompteur, and an empty list gives an empty
            // list to send.
            List<InputSynchroCompteur> listCompteurInput = (List<InputSynchroCompteur>)inputData;
            foreach (InputSynchroCompteur input in listCompteurInput)
            {
                CompteurToSend compteur = new CompteurToSend();
                // Every balance carries the session company GUID and the platform company id.
                compteur.SetObjetCompteur(input, SessionManager.GetCurrentSession().SocieteGUID, MyAuthentification.companyConfig.IdSocieteSEE);
                // Each pair keeps the original input next to the object sent, which is how each
                // response is matched back to its employee.
                listCompteurSend.Add(new InputDataSend(input, compteur));
            }

            return listCompteurSend;
        }

        protected override object GetOneObjectResult(object OneResponse)
        {
            var apiresult = (ApiCall.DataSendResult)OneResponse;
            ResultSynchroCompteur result = new ResultSynchroCompteur();
            // If DataSend or its InputData is not of the expected type, the cast throws, the error
            // is only logged at debug level, and the result is still returned with IdSalariePaie
            // unset.
            try
            {
                InputDataSend inputSend = apiresult.DataSend;
                result.IdSalariePaie = ((InputSynchroCompteur)inputSend.InputData).IdSalariePaie;
                // Without a response, CodeRetour is -1. Otherwise it holds the API code.
                if (apiresult.Result != null)
                {
                    var apiresponse = (ResponseSynchroCompteur)apiresult.Result;
                    result.CodeRetour = apiresponse.Code;
                }
                else
                {
                    result.CodeRetour = -1;
                }
            }
            catch
            {
                LogFactory.Debug("Erreur Synchronisation One Compteur", null);
            }

            return result;
        }

        protected override object ProcessObjectResult(object objectResult, object OneResponse)
        {
            // Here objectResult is cast to the DataSendResult and OneResponse to the result built
            // by GetOneObjectResult.
            var result = (DataSendResult)objectResult;
            var myResult = (ResultSynchroCompteur)OneResponse;
            var myResultat = (ResponseSynchroCompteur)result.Result;
            // CodeRetour is set again only on success. On failure, the translated message is added
            // instead.
            if (myResultat.Code == 2000)
            {
                myResult.CodeRetour = myResultat.Code;
            }
            else
            {
                myResult.Message = ErrorTranslator.GetErrorMessage(GetType(), myResultat.Code);
            }

            return myResult;
        }

        protected override string Method { get; set; } = "admin/leavevacationright";

        protected override TypeHttpRequest TypeRequest { get; } = TypeHttpRequest.Patch;
        protected override Type InputType { get; } = typeof(ListCompteur);
        protected override Type ResponseType { get; set; } = typeof(ResponseSynchroCompteur);
        protected override Type ResultType { get; set; } = typeof(ResultatsSynchroCompteur);

        public CompteurSynchronisation(string aCompteur) : base(aCompteur)
        {
        }

        /// <summary>
        /// nbItems sets the bar maximum, and the current index is used as the position.
        /// </summary>
        protected override void InitProgressBar(int nbItems = 100)
        {
            // FormProgress is created here, so this must run before UpdateProgressBar and
            // FinishProgressBar use it.
            FormProgress = new ProgressBarForm();
            FormProgress.OpenProgress();
            InitProgress("Synchronisation des compteurs", "Synchronisation des compteurs", 0, nbItems);
        }

        protected override void UpdateProgressBar(int currentIndex, int nbItems)
        {
            // For item 3 of 10, the text reads "Synchronisation des compteurs : 3 sur 10" and the
            // bar moves to 3 of the maximum 10.
            UpdateProgress("Synchronisation des compteurs", String.Format("Synchronisation des compteurs : {0} sur {1}", currentIndex, nbItems), currentIndex);
        }

        protected override void FinishProgressBar()
        {
            FormProgress.CloseProgress();
        }
    }
}
