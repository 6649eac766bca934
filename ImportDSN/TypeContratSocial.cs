/*
 * Lists three social-contract levels (company, establishment and employee), valued 0, 1 and 2.
 */
using System.Data.Common;
using System.Security.Policy;

namespace ImportDSN
{
    public enum TypeContratSocial
    {
        CSSociete = 0,
        CSEtablissement,
        cSSalarie
    }
}
