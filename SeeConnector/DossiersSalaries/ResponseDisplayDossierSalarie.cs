/*
 * Shape of the preview answer: RecuperationDossierSalarie reads only message[0] and the inherited
 * Code, not link or totalCount.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization.Json;
using System.Web.Script.Serialization;

namespace SeeConnector.DossiersSalaries
{
    public class ResponseDisplayDossierSalarie: GenericResponse
    {
        public string link { get; set; }
        public MessageDisplayDossierSalarie[][] message { get; set; }
        public int totalCount { get; set; }
    }
}
