/*
 * Checks for and inserts population codes, either for a scheme code alone in t_PopulationCode or,
 * when an establishment code is given, in t_EtaPopulationCode. Each instance holds one code, and
 * both methods pick the table the same way, by whether aCodeEtab is empty.
 */
using System;
using System.Data.Common;

namespace ImportDSN
{
    public class CodePopulation
    {
        public string CodePop;
        public CodePopulation(string aValue)
        {
            CodePop = aValue;
        }

        /// <summary>
        /// Returns true when a matching row exists; the SQL CASE yields only 1 or 0, so the scalar
        /// is cast straight to int. Any failure is rethrown as a SystemException carrying only the
        /// French message below.
        /// </summary>
        public bool ExistInDB(DbConnection aConnexionDB, string aCodePrevoyance, string aCodeEtab = "")
        {
            try
            {
                using (var cmd =
                    ConnexionSql.CreateDbCommand(
                        aCodeEtab == ""
                        ? "SELECT CASE WHEN EXISTS(SELECT * FROM t_PopulationCode WHERE CodePrevoyance =? and Code = ?) THEN 1 ELSE 0 END"
                        : "SELECT CASE WHEN EXISTS(SELECT * FROM t_EtaPopulationCode WHERE CodeEtablissement = ? and CodePrevoyance =? and Code = ? ) THEN 1 ELSE 0 END"
                    , aConnexionDB)
                    )
                {
                    // The ? markers are positional, so parameters are added in query order:
                    // establishment first, and only when present, then scheme code, then
                    // population code.
                    if (aCodeEtab != "")
                    {
                        ConnexionSql.NewParameter(cmd, "@CodeEtab", aCodeEtab);
                    }
                    ConnexionSql.NewParameter(cmd, "@CodePrevoyance", aCodePrevoyance);
                    ConnexionSql.NewParameter(cmd, "@CodePopulation", CodePop);
                    return (int)cmd.ExecuteScalar() == 1;
                }
            }
            catch
            {
                throw new SystemException("Probleme de controle de l'existance du code population");
            }
        }

        public void InsertInDB(DbConnection aConnexionDB, string aCodePrevoyance, string aCodeEtab = "")
        {
            try
            {
                using (var cmd =
                    ConnexionSql.CreateDbCommand(
                        aCodeEtab == ""
                        ? "INSERT t_PopulationCode (CodePrevoyance, intitule, Code ) VALUES(?,?,?)"
                        : "INSERT t_EtaPopulationCode (CodePrevoyance, intitule, Code, CodeEtablissement ) VALUES(?,?,?, ?)"
                        , aConnexionDB)
                    )

                {
                    ConnexionSql.NewParameter(cmd, "@CodePrevoyance", aCodePrevoyance);
                    // Label stored as intitule, e.g. code A1 gives "Code Population :A1"; the
                    // establishment code goes last to match the fourth ? in the longer INSERT.
                    ConnexionSql.NewParameter(cmd, "@IntitulePopulation", "Code Population :" + CodePop );
                    ConnexionSql.NewParameter(cmd, "@CodePopulation", CodePop);
                    if (aCodeEtab != "")
                    {
                        ConnexionSql.NewParameter(cmd, "@CodeEtab", aCodeEtab);
                    }

                    cmd.ExecuteNonQuery();
                }
            }
            catch
            {
                throw new SystemException("Probleme d'insertion de code population dans la table societe ou établissment");
            }
        }

    }
}
