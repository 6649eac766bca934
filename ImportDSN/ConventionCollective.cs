/*
 * Holds one collective agreement (id, label, code and a new flag) and writes it as one row of
 * T_COL through a command built by ConnexionSql. Any failure of that insert is rethrown as a
 * SystemException with a fixed message.
 */
using System;
using System.Data.Common;
namespace ImportDSN
{
    public class ConventionCollective
    {
        public string IdConvention;
        public string LibelleConvention;
        public string CodeConvention;
        public bool Nouveau;
        /// <summary>
        /// Leaves IdConvention null and builds the label from the code, so code "X" gives the label
        /// "Convention collective X".
        /// </summary>
        public ConventionCollective(string aCodeConvention, bool aNew = false)
        {
            LibelleConvention = "Convention collective " + aCodeConvention;
            CodeConvention = aCodeConvention;
            Nouveau = aNew;
        }
        public ConventionCollective(string aIdConvention,string aLibelleConvention, string aCodeConvention, bool aNew =false)
        {
            IdConvention = aIdConvention;
            LibelleConvention = aLibelleConvention;
            CodeConvention = aCodeConvention;
            Nouveau = aNew;
        }
        public void InsertInDb(DbConnection aConnexionDB)
        {
            try
            {
                // The ? placeholders are positional, so values bind in the order they are added:
                // IdConvention fills CodeConvention, LibelleConvention fills Intitule and
                // CodeConvention fills CodeDADSU.
                using(DbCommand MyReq = ConnexionSql.CreateDbCommand("INSERT INTO T_COL (CodeConvention,Intitule,CodeDADSU) Values(?,?,?)", aConnexionDB))
                {
                    ConnexionSql.NewParameter(MyReq, "@IdConvention", IdConvention);
                    ConnexionSql.NewParameter(MyReq, "@LibelleConvention", LibelleConvention);
                    ConnexionSql.NewParameter(MyReq, "@CodeConvention", CodeConvention);
                    MyReq.ExecuteNonQuery();
                }            
            }
            catch
            {
                throw new SystemException("Probleme de sauvegarde des conventions collectives");
            }
        }
     
    }
}
