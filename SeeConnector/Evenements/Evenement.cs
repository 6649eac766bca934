/*
 * Declares an empty Evenement class; it carries no fields and no behaviour.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization.Json;
using System.Web.Script.Serialization;
using System.Xml.Serialization;

namespace SeeConnector.Evenements
{
    public class Evenement
    {
    }
}
