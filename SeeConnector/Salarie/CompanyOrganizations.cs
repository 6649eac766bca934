/*
 * One organization assignment of an employee, such as PRH or Départements: the organization label,
 * the chosen item label, and an id whose idCompany the constructor fills in on the object created
 * by the field initializer.
 */
using SeeConnector.Company;

namespace SeeConnector.Salarie
{
    public class CompanyOrganizations
    {
        public CompanyOrganizations()
        {
        }

        public CompanyOrganizations(string aId, string aIdUser, string aLabel )
        {
            id.idCompany = aId;
            userCompanyOrganizationLabel = aLabel;
        }

        public string userCompanyOrganizationLabel;

        public string userCompanyOrganizationItemLabel;

        public Company.company id = new Company.company();
    }

 
 
}
