/*
 * One day of a leave request, nested in MessageEvenement.leaveRequestPerDays and keyed by
 * IdLeaverequestperdayEvenement. detail, idPayrollLog and the day counts are typed object, so no
 * particular JSON value type is imposed on them.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization.Json;
using System.Web.Script.Serialization;

namespace SeeConnector.Evenements
{
    public class LeaverequestperdayEvenement
    {
        public object detail { get; set; }
        public string endHour { get; set; }
        public IdLeaverequestperdayEvenement id { get; set; }
        public object idPayrollLog { get; set; }
        public object nbDayUnit { get; set; }
        public object nbNonWorkedDays { get; set; }
        public string nbUnit { get; set; }
        public string payrollLogDetail { get; set; }
        public string startHour { get; set; }
    }
}
