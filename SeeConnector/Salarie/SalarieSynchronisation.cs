/*
 * Sends employees to the user endpoint with PATCH, one request item per employee. GetBody pairs
 * each input with a SalarieToSend built from the session's company GUID and the authenticated
 * company id. GetOneObjectResult starts a per-employee result carrying its payroll id, and
 * ProcessObjectResult adds the returned user id or a translated error. The progress overrides show
 * a running counter across the items.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SeeConnector.Salarie
{
    class SalarieSynchronisation: ApiCallWithAuthentification
    {
        protected override object GetOneObjectResult(object OneResponse)
        {
            // The per-item response carries the data that was sent with it, which is how the
            // result recovers its payroll employee id.
            var apiresult = (ApiCall.DataSendResult)OneResponse;
            ResultSynchroSalarie result = new ResultSynchroSalarie();
            try
            {
                InputDataSend inputSend = apiresult.DataSend;
                result.IdSalariePaie = ((InputSynchroSalarie)inputSend.InputData).IdSalariePaie;
                if (apiresult.Result == null)
                {
                    // -1 marks an item that got no response.
                    result.CodeRetour = -1;
                }

            }
            catch
            {
                // Any failure while reading the item is only logged, and the partly filled result
                // is still returned.
                LogFactory.Debug("Erreur Synchronisation One Salarié", null);
            }
            return result;
        }

        protected override object ProcessObjectResult(object objectResult, object OneResponse)
        {
            // Here objectResult must hold the send result and OneResponse the result built above;
            // the casts throw otherwise.
            var result = (DataSendResult)objectResult;
            var myResult = (ResultSynchroSalarie)OneResponse;
           
            var myResultat = (ResponseSynchroSalarie)result.Result;
            
            if (myResultat.Code == 2000)
            {
                object valsalariid;

                // The user id is read from the second message element, which must be a dictionary;
                // without idUser, IdSEE stays unset.
                if (((Dictionary<string, object>)myResultat.message[1]).TryGetValue("idUser", out valsalariid))
                {
                    myResult.IdSEE = Convert.ToString(valsalariid);
                }
            }
            else
            {
                // The error text is looked up by this class and the return code.
                myResult.Message = ErrorTranslator.GetErrorMessage(GetType(), myResultat.Code);
            }
            return myResult;
        }

        protected override object GetBody()
        {
            List<InputDataSend> listSalarieSend = new List<InputDataSend>();

            List<InputSynchroSalarie> listSalarieInput = (List<InputSynchroSalarie>)inputData;
            foreach (InputSynchroSalarie input in listSalarieInput)
            {
                SalarieToSend salarie = new SalarieToSend();
                salarie.SetObjetSalarie(input, SessionManager.GetCurrentSession().SocieteGUID, MyAuthentification.companyConfig.IdSocieteSEE);
                // Each item keeps its original input next to what is sent, so later steps can
                // match a response to its employee.
                listSalarieSend.Add(new InputDataSend(input, salarie));
            }
            return listSalarieSend;
        }

        protected override string Method { get; set; } = "admin/user/userEmail";

        protected override TypeHttpRequest TypeRequest { get; } = TypeHttpRequest.Patch;
        protected override Type InputType { get; } = typeof(ListSalarie);
        protected override Type ResponseType { get; set; } = typeof(ResponseSynchroSalarie);
        protected override Type ResultType { get; set; } = typeof(ResultatsSynchroSalarie);

        public SalarieSynchronisation(string input) : base(input)
        {
        }

        protected override void InitProgressBar(int nbItems = 100)
        {
            FormProgress = new ProgressBarForm();
            FormProgress.OpenProgress();
            InitProgress("Synchronisation des salariés", "Synchronisation des salariés", 0, nbItems);
        }

        protected override void UpdateProgressBar(int currentIndex, int nbItems)
        {
            // currentIndex is both shown and used as the bar value; for example, 3 of 10 reads
            // "Synchronisation des Salariés : 3 sur 10".
            UpdateProgress("Synchronisation des salariés", String.Format("Synchronisation des Salariés : {0} sur {1}", currentIndex, nbItems), currentIndex);
        }

        protected override void FinishProgressBar()
        {
            FormProgress.CloseProgress();
        }
    }
}
