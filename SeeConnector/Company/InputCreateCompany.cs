namespace SeeConnector.Company
{
    /// <summary>
    /// The creation request as the dialog fills it, plus the payroll company's GUID, which is kept
    /// locally as the configuration's key.
    /// </summary>
    public class InputCreateCompany : BodyCreateCompany
    {
        public string internalGUID { get; set; }
    }
}
