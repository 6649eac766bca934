/*
 * Reads payroll events with an authenticated GET, either as a preview list or by marking them and
 * getting an export file path. PreviewEvenement or MarqueEtRecuperationFichier must run before
 * SendRequest. Each one sets marquageEvenement, builds Method from the path and a filter string,
 * and picks the response and result types. Building the filter sends a separate company-filter
 * request to get the organization id. GetOneObjectResult then dispatches on ResultType and closes
 * the progress form that GetBody opened.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace SeeConnector.Evenements
{
    class RecuperationEvenement : ApiCallWithAuthentification
    {
        /// <summary>
        /// Chooses between the marking path and the preview path; it is set only by the two setup
        /// methods.
        /// </summary>
        private bool marquageEvenement;

        protected override string Method { get; set; }
        protected override Type ResponseType { get; set; }
        protected override Type ResultType { get; set; }

        public string GetUrl()
        {
            if (marquageEvenement == true)
            {
                // Marquage des événements 
                return "payroll/export";
            }
            else
            {
                // Recherche des événements 
                return "payroll/export/preview";
            }
        }
        public string GetIdPrh(string aidSocieteSEE)
        {
            string idprh = "";
            // The company name from the input is the only filter criterion, and XElement escapes
            // it as XML text.
            XElement filtreXml = new XElement("FiltreSociete", new XElement("RaisonSociale", ((InputEvenement)inputData).RaisonSociale));
            using (FiltreSociete.RecuperationFiltreSociete MyFiltre = new FiltreSociete.RecuperationFiltreSociete(filtreXml.ToString()))
            {
                // A separate request runs here, so generating the filter costs one extra call
                // before the main one.
                MyFiltre.RecupereFiltreSociete();
                MyFiltre.SendRequest();
                string reponse = MyFiltre.Result();
                var result = this.TransformInputStringToObject<FiltreSociete.ResultFiltreSociete>(reponse);
                idprh= result.IdPrh;
            } 
            return idprh;
        }

        public string GenereFiltre(InputEvenement MyInputFilterEvenement, string aidSocieteSEE)
        {
            // Values are inserted as given; with company 12, organization 7 and dates d1 and d2,
            // this gives
            // {"idCompany":["12"],"idCompanyOrganization":[["7"]],"fromDate":["d1"],"toDate":["d2"]}.
            string filter = "{\"idCompany\":[\"" + aidSocieteSEE + "\"],\"idCompanyOrganization\":[[\"" + GetIdPrh(aidSocieteSEE) + "\"]],\"fromDate\":[\"" + MyInputFilterEvenement.DateDebut + "\"],\"toDate\":[\"" + MyInputFilterEvenement.DateFin + "\"]}";
            // Marquage des événements 
            if (marquageEvenement == true)
            {
                // Because the caller puts "?filters=" in front of the filter, these two pairs
                // become extra query parameters rather than part of the JSON.
                filter = filter + "&closePayroll=true&preview=false";
            }
            return filter;
        }

        protected override object GetBody()
        {
            // A GET sends no body, and the form opened here stays at 50 until GetOneObjectResult
            // closes it.
            FormProgress = new ProgressBarForm();
            FormProgress.OpenProgress();
            InitProgress("Lecture des filtres sur les évènements", "Lecture des filtres sur les évènements", 0, 100);
            UpdateProgress("Lecture des filtres sur les évènements", "Lecture des filtres sur les évènements", 50);
            return null;
        }
        private object GetFileResult(object response)
        {
            ResponseMarquageEvenement myResponse = (ResponseMarquageEvenement)response;
            ResultMarquageEvenement resultMarquage = new ResultMarquageEvenement();
            // The return code is copied whether or not a file path came back.
            resultMarquage.CodeRetour = myResponse.Code;
            // The first message element holds the path of the export file; an error answer has none.
            resultMarquage.CheminFichier = myResponse.message?.FirstOrDefault();
            return resultMarquage;
        }

        private object GetPreviewResult(object response)
        {
            ResultatsDisplayEvenement results = new ResultatsDisplayEvenement();
            ResponseDisplayEvenement myResponse= (ResponseDisplayEvenement)response;
            // Only the first message array is read, so message must hold at least one element;
            // each entry in it gives one row carrying the same return code.
            for (int i = 0; i < myResponse.message[0].Length; i++)
            {
                ResultDisplayEvenement detailDisplayeEvenement = new ResultDisplayEvenement();
                detailDisplayeEvenement.CodeRetour = myResponse.Code;
                detailDisplayeEvenement.Salarie=myResponse.message[0][i].userDetail;
                detailDisplayeEvenement.Description= myResponse.message[0][i].shortDetail;
                detailDisplayeEvenement.IdSEE = myResponse.message[0][i].id.idUser;
                results.Add(detailDisplayeEvenement);
            }

            return results;
        }

        protected override object GetOneObjectResult(object OneResponse)
        {
            
            try
            {
                // If neither setup method ran, ResultType is unset, so neither branch matches and
                // null is returned.
                if (ResultType == typeof(ResultatsDisplayEvenement))
                {
                    return GetPreviewResult(OneResponse);
                }
                else if (ResultType == typeof(ResultMarquageEvenement))
                {
                    return GetFileResult(OneResponse);
                }
                else
                {
                    return null;
                }
            }
            finally
            {
                // Closing in finally means the form also goes away when the casts or indexing
                // above throw.
                FormProgress.CloseProgress();
            }
            
        }

        protected override object ProcessObjectResult(object objectResult, object OneResponse)
        {
            // Results are already complete after GetOneObjectResult, so they pass through
            // unchanged.
            return objectResult;
        }

        protected override TypeHttpRequest TypeRequest { get; } = TypeHttpRequest.Get;
        protected override Type InputType { get; } = typeof(InputEvenement);
        public RecuperationEvenement(string aFiltreEvenement) : base(aFiltreEvenement)
        {
        }

        public void PreviewEvenement()
        {
            marquageEvenement = false;
            // Needs an authentication whose company configuration holds the company id.
            string strFilter = GenereFiltre((InputEvenement)inputData, MyAuthentification.companyConfig.IdSocieteSEE);
            // In preview mode, Method becomes payroll/export/preview?filters= followed by the JSON
            // filter.
            Method = GetUrl() + "?filters=" + strFilter;
            LogFactory.Debug("DownloadFile => Call PreviewEvenement() --> URL : " + Method, null);
            ResponseType = typeof(ResponseDisplayEvenement);
            ResultType = typeof(ResultatsDisplayEvenement);
        }

        public void MarqueEtRecuperationFichier()
        {
            marquageEvenement = true;
            string strFilter = GenereFiltre((InputEvenement)inputData, MyAuthentification.companyConfig.IdSocieteSEE);
            // In marking mode, Method becomes payroll/export?filters= followed by the JSON and the
            // two marking parameters.
            Method = GetUrl() + "?filters=" + strFilter;
            LogFactory.Debug("DownloadFile => Call PreviewEvenement() --> URL : " + Method, null);
            ResponseType = typeof(ResponseMarquageEvenement);
            ResultType = typeof(ResultMarquageEvenement);
        }
    }
}
