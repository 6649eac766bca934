using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization.Json;
using System.Web.Script.Serialization;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace SeeConnector.DroitSee
{
    /// <summary>
    /// Reads which product options the company subscribes to: connector, leave requests and
    /// employee directory.
    /// </summary>
    class RecuperationDroitSee : ApiCallWithAuthentification
    {
        // strings for calling API
        override protected string Method { get; set; }

        // type of response from API
        override protected Type ResponseType { get; set; }

        // type of result
        override protected Type ResultType { get; set; }      

        public string GetUrl()
        {
            return "admin/company/";
        }

        public string GenereFiltre(string  aidSocieteSEE)
        {
            return aidSocieteSEE;
        }

        protected override object GetBody()
        {
            FormProgress = new ProgressBarForm();

            FormProgress.OpenProgress();

            InitProgress("Lecture des options actives", "Lecture des options sur la société", 0, 100);
            UpdateProgress("Lecture des options actives", "Lecture des options sur la société", 50);

            return null;

        }

        // response for getting the company options
        private object GetDroitSee(object response)
        {
            ResultDroitSee Result = new ResultDroitSee();

            ResponseDroitSee MyGetDroitSee= (ResponseDroitSee)response;
            Result.CodeRetour = MyGetDroitSee.Code;
            // Ids that are not listed are ignored. If a product is missing, its flag keeps its
            // default value. If a product appears twice, the last one wins. An error answer
            // without a company, or a company without subscriptions, leaves every flag false.
            for (int i = 0; i < (MyGetDroitSee.message?.FirstOrDefault()?.companyProductSubscription?.Length ?? 0); i++)
            {
                switch (MyGetDroitSee.message[0].companyProductSubscription[i].id.idProduct)
                {
                    //Droit connecteur
                    case "payroll_api_connection":
                        Result.Connecteur = MyGetDroitSee.message[0].companyProductSubscription[i].isActive;
                        break;
                    //Droit Absence Congé
                    case "leave_request":
                        Result.AbsenceConge = MyGetDroitSee.message[0].companyProductSubscription[i].isActive;
                        break;
                    //Droit Dossier Salarié
                    case "user_directory":
                        Result.DossierSalarie = MyGetDroitSee.message[0].companyProductSubscription[i].isActive;
                        break;
                }
            }
            return Result;
        }

        override protected object GetOneObjectResult(object OneResponse)
        {
            // The finally block closes the progress window opened in GetBody, even if mapping
            // fails.
            try
            {
                // lit la liste des options
                if (ResultType == typeof(ResultDroitSee))
                {
                    return GetDroitSee(OneResponse);
                }
                return null;
            }
            finally
            {
                FormProgress.CloseProgress();
            }
        }

        override protected object ProcessObjectResult(object objectResult, object OneResponse)
        {
            return objectResult;
        }

        public RecuperationDroitSee(string aDroitSee) : base(aDroitSee)
        {
        }

        override protected TypeHttpRequest TypeRequest { get; } = TypeHttpRequest.Get;

        override protected Type InputType { get; } = typeof(InputDroitSee);
   
        public void RecupereDroitSee()
        {
            string filtreJson = GenereFiltre(MyAuthentification.companyConfig.IdSocieteSEE);
            Method = GetUrl() + filtreJson;
           
            ResponseType = typeof(ResponseDroitSee);
            ResultType = typeof(ResultDroitSee);
        }


    }
}
