/*
 * Writes one employee's contract start, reference and end date to T_HST_Contrat, inserting a
 * current row or updating the current one.
 */
using System.Data.SqlClient;
using System.Data.Common;

namespace ImportDSN
{
    public class TableContrat
    {
        public string CTDateDebutContrat;
        public string NumeroContrat;
        public string DateFin;

        public void InsertInDB(DbConnection aConnexionDB, int aNumSalarie)
        {
            // The new row gets an id from SelectIdContrat and InfoEnCours = 1, the flag UpdateInDB
            // later filters on. Parameters bind by position, so the add order matches the column
            // list.
            using (DbCommand myInsert = ConnexionSql.CreateDbCommand("INSERT INTO T_HST_Contrat(NumSalarie, IDHstContrat, DateDebutContrat, RefContratOuNoContratMi, DateFinContrat, InfoEnCours) VALUES(?,?,?, ?,? ,1)", aConnexionDB))
            {
                ConnexionSql.NewParameter(myInsert, "@FPNumSalarie", aNumSalarie);
                ConnexionSql.NewParameter(myInsert, "@FIDContrat",FonctionGenerale.SelectIdContrat(aConnexionDB));
                FonctionGenerale.AddParamDate(myInsert, "CTDateDebutContrat", CTDateDebutContrat);
                ConnexionSql.NewParameter(myInsert, "@FPNumeroContrat", NumeroContrat);
                FonctionGenerale.AddParamDate(myInsert, "DateFin", DateFin);
                myInsert.ExecuteNonQuery();                
            }
        }

        public void UpdateInDB(DbConnection aConnexionDB, int aNumSalarie)
        {
            // Changes every row of this employee with InfoEnCours = 1; the employee number is
            // added last because its placeholder sits in the WHERE clause.
            using (DbCommand myUpdate = ConnexionSql.CreateDbCommand("UPDATE T_HST_Contrat SET DateDebutContrat = ?, RefContratOuNoContratMi = ?, DateFinContrat = ? WHERE NumSalarie = ? AND InfoEnCours = 1", aConnexionDB))
            {
                FonctionGenerale.AddParamDate(myUpdate, "CTDateDebutContrat", CTDateDebutContrat);
                ConnexionSql.NewParameter(myUpdate, "@FPNumeroContrat", NumeroContrat);
                FonctionGenerale.AddParamDate(myUpdate, "DateFin", DateFin);
                ConnexionSql.NewParameter(myUpdate, "@FPNumSalarie", aNumSalarie);
                myUpdate.ExecuteNonQuery();
            }
        }

    }
}
