/*
 * Holds a company id, a user id and a stringOf value; the employee payload classes embed it as
 * their id field.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization.Json;
using System.Web.Script.Serialization;
using System.Xml.Serialization;

namespace SeeConnector.Company
{
    public class company
    {
        public string idCompany;
        public string idUser;
        public string stringOf;
    }
}
