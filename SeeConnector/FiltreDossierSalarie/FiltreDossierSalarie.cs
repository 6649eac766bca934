/*
 * Looks up the SEE identifier of the PRH filter item whose label equals a company name.
 * RecupereFiltreDossierSalarie must be called first: it builds the GET path from a JSON filter on
 * the configured SEE company id and sets the response and result types; without it,
 * GetOneObjectResult returns null. GetBody opens a progress form and returns a null body.
 * GetOneObjectResult scans the first message group for a match and then closes the form in its
 * finally block.
 */
using Newtonsoft.Json;
using System;
using System.Xml.Serialization;

namespace SeeConnector.FiltreDossierSalarie
{
    class RecuperationFiltreDossierSalarie : ApiCallWithAuthentification
    {

        #region protected attributes
        protected override TypeHttpRequest TypeRequest => TypeHttpRequest.Get;

        protected override string Method { get; set; }

        protected override Type ResponseType { get; set; }
        protected override Type ResultType { get; set; }

        protected override Type InputType => typeof(InputFiltreDossierSalarie);
        #endregion


        #region Generation de l'url
        public string GetUrl()
        {
            return "datauserchanges/filters";
        }

        public string GenereFiltre(string aidSocieteSEE)
        {
            return $"{{\"idCompany\":[\"{aidSocieteSEE}\"]}}";
        }
        #endregion Generation de l'url

        #region Generation de l'objet a envoyer au serveur de l'api
        protected override object GetBody()
        {
            // Each call creates a new ProgressBarForm and assigns it to the shared FormProgress,
            // which GetOneObjectResult later closes.
            FormProgress = new ProgressBarForm();

            FormProgress.OpenProgress();

            InitProgress("Lecture des filtres liés au Dossier Salarié",
                   "Lecture des filtres liés au Dossier Salarié",
                   0,
                   100);

            UpdateProgress("Lecture des filtres liés au Dossier Salarié",
                   "Lecture des filtres liés au Dossier Salarié",
                   50);

        
            return null;
        }
        #endregion Generation de l'objet a envoyer au serveur de l'api

        #region Traitement de la reponse du serveur de l'api
        /// <summary>
        /// Assumes that message holds at least one group and that each filterItems array is
        /// non-null; an empty or null outer array throws here. Returns the first match, with
        /// CodeRetour copied from the response Code. When no PRH item has a detail equal to
        /// RaisonSociale, it returns an empty string instead, so callers must check the returned
        /// type.
        /// </summary>
        private object GetFiltreDossierSalarie(object response)
        {
            ResultFiltreDossierSalarie Result = new ResultFiltreDossierSalarie();
            ResponseFiltreDossierSalarie myResponse = (ResponseFiltreDossierSalarie)response;
           
            for (int k=0; k < myResponse.message[0].Length; k++)
            {
                if(myResponse.message[0][k].filterLabel == "PRH")
                {
                    for (int l = 0; l < myResponse.message[0][k].filterItems.Length; l++)
                    {
                        // Exact, case-sensitive comparison; inputData must be an
                        // InputFiltreDossierSalarie, or the cast throws.
                        if (myResponse.message[0][k].filterItems[l].detail == ((InputFiltreDossierSalarie)inputData).RaisonSociale)
                        {
                            Result.CodeRetour = myResponse.Code;
                            Result.IdPrh = myResponse.message[0][k].filterItems[l].id;
                            return Result;
                        }
                    }
                }
            }
            return "";
        }
        
        /// <summary>
        /// The finally block closes the progress form whether the scan succeeds, throws or finds
        /// the result type unset, so GetBody must already have assigned FormProgress in the same
        /// run.
        /// </summary>
        protected override object GetOneObjectResult(object OneResponse)
        {
            try
            {
                if (ResultType == typeof(ResultFiltreDossierSalarie))
                {
                    return GetFiltreDossierSalarie(OneResponse);
                }
                else
                {
                    return null;
                }
            }
            finally
            {
                FormProgress.CloseProgress();
            }
        }

        /// <summary>
        /// Passes the result through unchanged.
        /// </summary>
        protected override object ProcessObjectResult(object objectResult, object OneResponse)
        {          
            return objectResult;
        }

        #endregion Traitement de la reponse du serveur de l'api
        #region class et constructeur 
        /// <summary>
        /// Only forwards aFiltreSociete to the base constructor; Method, ResponseType and
        /// ResultType stay unset until RecupereFiltreDossierSalarie runs.
        /// </summary>
        public RecuperationFiltreDossierSalarie(string aFiltreSociete) : base(aFiltreSociete)
        {

        }

        public void RecupereFiltreDossierSalarie()
        {
            string filtreSalarie = GenereFiltre(MyAuthentification.companyConfig.IdSocieteSEE);
            // For company id 42 the path becomes
            // datauserchanges/filters?filters={"idCompany":["42"]}, with the JSON inserted as is.
            Method = this.GetUrl() + "?filters=" + filtreSalarie;
            ResponseType = typeof(ResponseFiltreDossierSalarie);
            ResultType = typeof(ResultFiltreDossierSalarie);
        }
     }
        #endregion class et constructeur


    #region class DE Resultats

    /// <summary>
    /// XmlSerializer writes this under a Resultat root; IdPrh carries the id of the matched filter
    /// item.
    /// </summary>
    [XmlRoot("Resultat")]
    public class ResultFiltreDossierSalarie : GenericResult
    {
        public string IdPrh;
    }
    #endregion

    #region class d'entrees
    [XmlRoot("FiltreDossierSalarie")]
    public class InputFiltreDossierSalarie
    {
        public string RaisonSociale;
    }
    #endregion

    #region Reponse au json schema
    public class ResponseFiltreDossierSalarie : GenericResponse
    {
        public string link { get; set; }
        /// <summary>
        /// Jagged array: the lookup above searches only the first inner array.
        /// </summary>
        public MessageFiltreDossierSalarie[][] message { get; set; }
        public int totalCount { get; set; }
    }

    public class MessageFiltreDossierSalarie
    {
        public int? companyOrgIndex { get; set; }
        public ContentFiltreDossierSalarie[] filterItems { get; set; }
        public string filterLabel { get; set; }
        public string filterType { get; set; }
    }

    public class ContentFiltreDossierSalarie
    {
        public string detail { get; set; }
        public int? displayPosition { get; set; }
        public string filterType { get; set; }
        public object icon { get; set; }
        public string id { get; set; }
        public string idParent { get; set; }
    }
    #endregion Reponse

    #region class FiltreDossierSalarie
    public class FiltreDossierSalarie
    {

    }
    #endregion class FiltreDossierSalarie
}
