/*
 * Answer to an employee sync request: link and an untyped message array, plus the inherited status
 * Code.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization.Json;
using System.Web.Script.Serialization;

namespace SeeConnector.Salarie
{
    public class ResponseSynchroSalarie : GenericResponse
    {
        public string link { get; set; }
        public object[] message { get; set; }
    }
}
