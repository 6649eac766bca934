/*
 * Response shape for listing events: message is an array of arrays of MessageEvenement, alongside
 * link and totalCount, with the status Code inherited from GenericResponse.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization.Json;
using System.Web.Script.Serialization;

namespace SeeConnector.Evenements
{
    public class ResponseDisplayEvenement : GenericResponse
    {
        public string link { get; set; }

        public MessageEvenement[][] message { get; set; }

        public int totalCount { get; set; }
    }

    /// <summary>
    /// One leave event: start and end dates with their AM/PM halves, descriptive texts, the leave
    /// type code and colour, and its day-by-day breakdown in leaveRequestPerDays.
    /// </summary>
    public class MessageEvenement
    {
        public string endDate { get; set; }
        public string endDateAmPm { get; set; }
        public string fullDescr { get; set; }
        public IdEvenement id { get; set; }
        public LeaverequestperdayEvenement[] leaveRequestPerDays { get; set; }
        public string leaveTypeCode { get; set; }
        public string leaveTypeColor { get; set; }
        public object nbDayUnit { get; set; }
        public object nbNonWorkedDays { get; set; }
        public string nbUnit { get; set; }
        public string shortDetail { get; set; }
        public string startDate { get; set; }
        public string startDateAmPm { get; set; }
        public string userDetail { get; set; }
    }

}
