/*
 * Answer to an event-marking call: a flat string array in message, plus link and the inherited
 * Code.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization.Json;
using System.Web.Script.Serialization;

namespace SeeConnector.Evenements
{
    public class ResponseMarquageEvenement : GenericResponse
    {
        public string link { get; set; }

        public string[] message { get; set; }
    }
}
