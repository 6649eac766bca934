/*
 * Finds the PRH id matching a RaisonSociale. RecupereFiltreSociete prepares a GET to
 * payroll/filters, filtered on the configured company id. GetOneObjectResult then maps the answer
 * by searching the filter labelled "PRH" for the item whose detail equals the input RaisonSociale.
 * GetBody opens a progress form, and the result step closes it in a finally block.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization.Json;
using System.Web.Script.Serialization;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace SeeConnector.FiltreSociete
{
    class RecuperationFiltreSociete : ApiCallWithAuthentification
    {
        // strings for calling API
        override protected string Method { get; set; }

        // type of response from API
        override protected Type ResponseType { get; set; }

        // type of result
        override protected Type ResultType { get; set; }

        public string GetUrl()
        { 
            return "payroll/filters";
        }

        /// <summary>
        /// Example: "S1" gives {"idCompany":["S1"]}, which is appended as the filters query
        /// parameter.
        /// </summary>
        public string GenereFiltre(string aidSocieteSEE)
        {
            return "{\"idCompany\":[\"" + aidSocieteSEE + "\"]}";
        }
        protected override object GetBody()
        {
            FormProgress = new ProgressBarForm();

            FormProgress.OpenProgress();

            InitProgress("Lecture des filtres de la société", "Lecture des filtres sur la société", 0, 100);
            UpdateProgress("Lecture des filtres sur la société", "Lecture des filtres sur la société", 50);

            // No body is sent with this GET request.
            return null;

        }

        // response for getting filtre société
        private object GetFiltreSociete(object response)
        {
            // The result is filled and returned only on a match; otherwise CodeRetour is never
            // set.
            ResultFiltreSociete Result = new ResultFiltreSociete();

            ResponseFiltreSociete MyGetFiltreSocieteResponse = (ResponseFiltreSociete)response;

            // Only message[0] is scanned. A null or empty message throws here, and the caller's
            // finally block still closes the form.
            int lenghtListFiltre = MyGetFiltreSocieteResponse.message[0].Length;

            for (int i=0;i< lenghtListFiltre; i++)
            {
                // Every filter labelled exactly "PRH" is searched, in order, with a case-sensitive
                // comparison.
                if (MyGetFiltreSocieteResponse.message[0][i].filterLabel=="PRH")
                {
                    int lenghtListIdPRH = MyGetFiltreSocieteResponse.message[0][i].filterItems.Length;
                      
                    for (int j = 0; j < lenghtListIdPRH; j++)
                    {
                        // Exact string equality; the first match ends both loops. Example: items
                        // ("A", "1") and ("B", "2") with RaisonSociale "B" give IdPrh "2".
                        if (MyGetFiltreSocieteResponse.message[0][i].filterItems[j].detail==((InputFiltreSociete)inputData).RaisonSociale)
                        {
                            Result.CodeRetour = MyGetFiltreSocieteResponse.Code;
                            Result.IdPrh= MyGetFiltreSocieteResponse.message[0][i].filterItems[j].id;
                            return Result;
                        }
                    }
                }
            }
            // With no match, an empty string comes back instead of a ResultFiltreSociete.
            return ""; 
        }

        override protected object GetOneObjectResult(object OneResponse)
        {
            try
            {
                // lit la liste de filtres
                if (ResultType == typeof(ResultFiltreSociete))
                {
                    return GetFiltreSociete(OneResponse);
                }
                return null;
            }
            finally
            {
                // Runs on every exit, so the form opened in GetBody is closed even when mapping
                // throws.
                FormProgress.CloseProgress();
            }
        }

        override protected object ProcessObjectResult(object objectResult, object OneResponse)
        {
            return objectResult;
        }

        public RecuperationFiltreSociete(string aFiltreSociete) : base(aFiltreSociete)
        {
        }

        override protected TypeHttpRequest TypeRequest { get; } = TypeHttpRequest.Get;

        override protected Type InputType { get; } = typeof(InputFiltreSociete);
   
        /// <summary>
        /// Sets Method, ResponseType and ResultType; GetOneObjectResult maps only when ResultType
        /// equals ResultFiltreSociete.
        /// </summary>
        public void RecupereFiltreSociete()
        {
            string filtreJson = GenereFiltre(MyAuthentification.companyConfig.IdSocieteSEE);
            Method = GetUrl() +  "?filters=" +filtreJson;
           
            ResponseType = typeof(ResponseFiltreSociete);
            ResultType = typeof(ResultFiltreSociete);
        }


    }
}
