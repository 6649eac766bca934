/*
 * Composite id of an event message in ResponseDisplayEvenement: the company, payroll log and user
 * ids, plus a stringOf value.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization.Json;
using System.Web.Script.Serialization;

namespace SeeConnector.Evenements
{
    public class IdEvenement
    {
        public string idCompany { get; set; }
        public string idPayrollLog { get; set; }
        public string idUser { get; set; }
        public string stringOf { get; set; }
    }
}
