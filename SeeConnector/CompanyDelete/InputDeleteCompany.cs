/*
 * Maps an empty DeleteCompany XML root element to a memberless class.
 */
using System.Xml.Serialization;

namespace SeeConnector.CompanyDelete
{
    #region Input
    [XmlRoot("DeleteCompany")]
    public class InputDeleteCompany
    {
    }
    #endregion

}
