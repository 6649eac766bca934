/*
 * Composite id of one day of a leave request: the day date and part, the company, request,
 * leave-type and period ids, and the user. idPeriod is numeric; every other member is a string.
 */
namespace SeeConnector.Evenements
{
    public class IdLeaverequestperdayEvenement
    {
        public string dayDate { get; set; }
        public string dayPart { get; set; }
        public string idCompany { get; set; }
        public string idCompanyLeaveVacationType { get; set; }
        public string idLeaveRequest { get; set; }
        public string idLeaveRequestPerType { get; set; }
        public string idLeaveVacationType { get; set; }
        public int idPeriod { get; set; }
        public string idUser { get; set; }
        public string stringOf { get; set; }
    }
}
