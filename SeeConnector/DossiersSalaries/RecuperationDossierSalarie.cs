/*
 * Fetches validated payroll change data for one company and PRH from the remote API, either as a
 * preview list of changes or as an exported text file. A caller first runs PreviewDossierSalarie
 * or RecuperationFichierDossierSalarie. Each one sets Preview, builds the filters query into
 * Method, and picks ResponseType and ResultType. Building that filter makes a nested API call
 * through RecuperationFiltreDossierSalarie to turn the input RaisonSociale into a PRH id. GetBody
 * opens a progress form, and GetOneObjectResult sends the response to the preview or file mapper
 * according to ResultType, closing that form in a finally block.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Xml.Linq;
using System.Runtime.Serialization.Json;
using System.Web.Script.Serialization;
using System.Xml.Serialization;
using System.Windows.Forms;
using log4net;
using SeeConnector.FiltreDossierSalarie;

namespace SeeConnector.DossiersSalaries
{
    class RecuperationDossierSalarie : ApiCallWithAuthentification
    {
        /// <summary>
        /// Picks the endpoint in GetUrl; both setup methods assign it before they build the URL.
        /// </summary>
        private bool Preview;
        // strings for calling API
        override protected string Method { get; set; }

        // type of response from API
        override protected Type ResponseType { get; set; }

        // type of result
        override protected Type ResultType { get; set; }

        /// <summary>
        /// Returns "datauserchanges" for a preview and "datauserchanges/export/txt" for a file, so
        /// Preview has to be set before this is called.
        /// </summary>
        public string GetUrl()
        {
            if (Preview == true)
            {
                return "datauserchanges";
            }
            return "datauserchanges/export/txt";
        }

        public string GetIdPrh(string aidSocieteSEE)
        {
            // Replaced by the IdPrh read from the filter result, which is returned as it is.
            string aidPrh = "";
            //on va chercher le IDPRH en fonction de la raison sociale
            XElement filtreXml = new XElement("FiltreDossierSalarie", new XElement("RaisonSociale", ((InputDossierSalarie)inputData).RaisonSociale));

            // Sends a filter input such as
            // <FiltreDossierSalarie><RaisonSociale>R1</RaisonSociale></FiltreDossierSalarie>,
            // built from the RaisonSociale of inputData. The filter object is configured, sent,
            // read and disposed inside this using block, so every call costs one extra request,
            // and disposal happens even if a step throws.
            using (RecuperationFiltreDossierSalarie MyFiltre = new RecuperationFiltreDossierSalarie(filtreXml.ToString()))
            {

                //Lecture du filtre
                MyFiltre.RecupereFiltreDossierSalarie();

                //appel d'API pour avoir les filtres
                MyFiltre.SendRequest();

                //on regarde si le code retour est bon
                string aresult = MyFiltre.Result();

                //on recupere le resultatdu filtre
                ResultFiltreDossierSalarie resultFiltre = TransformInputStringToObject<ResultFiltreDossierSalarie>(aresult);

                //on recupere l'IDPRH
                aidPrh = resultFiltre.IdPrh;

            }
            return aidPrh;
        }

        /// <summary>
        /// Takes the dates from the given input but resolves the PRH id from inputData through
        /// GetIdPrh; both setup methods pass inputData itself, so the two sources agree.
        /// </summary>
        public string GenereFiltre(InputDossierSalarie MyInputDossierSalarie, string aidSocieteSEE)
        {
            // Example: company "S1", PRH "P9" and dates "d1" and "d2" give
            // {"idCompany":["S1"],"idCompanyOrganization":[["P9"]],"fromDate":["d1"],"toDate":["d2"],"status":["VALIDATED"],"isPayrollData":["true"]}.
            // Note the nested array for the PRH id.
            string resultat = "{\"idCompany\":[\"" + aidSocieteSEE + "\"],\"idCompanyOrganization\":[[\"" + GetIdPrh(aidSocieteSEE) + "\"]],\"fromDate\":[\"" + MyInputDossierSalarie.DateDebut + "\"],\"toDate\":[\"" + MyInputDossierSalarie.DateFin + "\"],\"status\":[\"VALIDATED\"],\"isPayrollData\":[\"true\"]}";
            return resultat;
        }

        // create body to send for DossierSalarie
        protected override object GetBody()
        {
            // The form created here is closed by the finally block in GetOneObjectResult.
            FormProgress = new ProgressBarForm();
            FormProgress.OpenProgress();
            // Sets a 0 to 100 range and moves straight to 50.
            InitProgress("Lecture des filtres sur les dossiers salariés", "Lecture des filtres sur les dossiers salariés", 0, 100);
            UpdateProgress("Lecture des filtres sur les dossiers salariés", "Lecture des filtres sur les dossiers salariés", 50);
            // No body is sent with this GET request.
            return null;
        }

        // response for getting a file
        private object GetFileResult(object response)
        {
            // Requires ResponseType ResponseFichierDossierSalarie, as set by
            // RecuperationFichierDossierSalarie; any other response type makes this cast throw.
            ResponseFichierDossierSalarie MyGetFichierResponse = (ResponseFichierDossierSalarie)response;
            ResultDossierSalarie Result = new ResultDossierSalarie();

            // The response code is copied whether or not a file path came back.
            Result.CodeRetour = MyGetFichierResponse.Code;
            // Trame de dossier salarié; an error answer has none.
            Result.CheminFichier = MyGetFichierResponse.message?.FirstOrDefault();
            return Result;
        }

        // response for displaying file
        private object GetPreviewResult(object response)
        {
            // Builds one ResultDisplayDossierSalarie per entry of message[0], all sharing the
            // response Code; for example, three entries give a list of three results.
            ResultatDisplayDossierSalarie resultats = new ResultatDisplayDossierSalarie();
            ResponseDisplayDossierSalarie MyGetFichierResponse = (ResponseDisplayDossierSalarie)response;
            // Only the first inner array is read. A null or empty message throws here, and the
            // caller's finally block still closes the progress form.
            for (int i = 0; i < MyGetFichierResponse.message[0].Length; i++)
            {
                ResultDisplayDossierSalarie Result = new ResultDisplayDossierSalarie();
                Result.CodeRetour = MyGetFichierResponse.Code;
                Result.Salarie = MyGetFichierResponse.message[0][i].ownerName;
                Result.Description = MyGetFichierResponse.message[0][i].tagLabel;
                Result.OldValue = MyGetFichierResponse.message[0][i].oldValueToDescr;
                Result.NewValue = MyGetFichierResponse.message[0][i].newValueToDescr;
                Result.IdSEE = MyGetFichierResponse.message[0][i].idUser;
                resultats.Add(Result);
            }

            return resultats;
        }


        /// <summary>
        /// Chooses the mapper by comparing ResultType with the two result types; any other value
        /// returns null.
        /// </summary>
        override protected object GetOneObjectResult(object OneResponse)
        {
            try
            {
                // prévisualisation des dossiers salariés
                if (ResultType == typeof(ResultatDisplayDossierSalarie))
                {
                    return GetPreviewResult(OneResponse);
                }
                if (ResultType == typeof(ResultDossierSalarie))
                {

                    return GetFileResult(OneResponse);
                }
                return null;
            }
            finally
            {
                // Runs on every exit, including exceptions thrown by the mappers, so the form
                // opened in GetBody does not stay open.
                FormProgress.CloseProgress();
            }
        }

        /// <summary>
        /// Returns the mapped object unchanged.
        /// </summary>
        override protected object ProcessObjectResult(object objectResult, object OneResponse)
        {
            return objectResult;
        }

        public RecuperationDossierSalarie(String aFiltreDossierSalarie) : base(aFiltreDossierSalarie)
        {
        }

        override protected TypeHttpRequest TypeRequest { get; } = TypeHttpRequest.Get;

        override protected Type InputType { get; } = typeof(InputDossierSalarie);

        /// <summary>
        /// Sets Preview before the URL is built, so GetUrl returns "datauserchanges" and the
        /// outcome is a ResultatDisplayDossierSalarie list.
        /// </summary>
        public void PreviewDossierSalarie()
        {
            Preview = true;

            // The PRH lookup request runs here, before the main request's URL exists.
            string filtreJson = GenereFiltre((InputDossierSalarie)inputData, MyAuthentification.companyConfig.IdSocieteSEE);

            Method = GetUrl() + "?filters=" + filtreJson;
            // Logs the whole URL, including the filters JSON, at debug level.
            LogFactory.Debug("RécupérationDossierSlarie => Call PreviewDossierSalarie() --> URL : " + Method);

            ResponseType = typeof(ResponseDisplayDossierSalarie);
            ResultType = typeof(ResultatDisplayDossierSalarie);
        }

        /// <summary>
        /// Uses the same filter as the preview but with Preview false, so the export/txt path is
        /// used and the outcome is a single ResultDossierSalarie.
        /// </summary>
        public void RecuperationFichierDossierSalarie()
        {
            Preview = false;

            string filtreJson = GenereFiltre((InputDossierSalarie)inputData, MyAuthentification.companyConfig.IdSocieteSEE);

            Method = GetUrl() + "?filters=" + filtreJson;
            LogFactory.Debug("RécupérationDossierSlarie => Call RecuperationFichierDossierSalarie() --> URL : " + Method);

            ResponseType = typeof(ResponseFichierDossierSalarie);
            ResultType = typeof(ResultDossierSalarie);
        }

    }
}
