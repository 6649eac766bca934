/*
 * Writes an employee's current job assignment to T_HST_Affectation, keyed by the employee number
 * that the caller has already read back from T_SAL. InsertInDB adds a row flagged InfoEnCours = 1,
 * and UpdateInDB rewrites the job and both dates of the row carrying that flag.
 */
using System.Data.SqlClient;
using System.Data.Common;

namespace ImportDSN
{
    /// <summary>
    /// The current job assignment of an employee, where DateFin is stored as DateSortiePoste.
    /// </summary>
    public class TableAffectation
    {
        public string EmploiOccupe;
        public string DateEntreePoste;
        public string DateFin;

        public void InsertInDB(DbConnection aConnexionDB, int aNumSalarie)
        {
            // Placeholders are positional: NumSalarie, job, entry date, exit date; InfoEnCours is
            // the literal 1, so the inserted row is the one UpdateInDB later targets.
            using (DbCommand myInsert = ConnexionSql.CreateDbCommand("INSERT INTO T_HST_Affectation(NumSalarie, EmploiOccupe, DateEntreePoste, DateSortiePoste, InfoEnCours) VALUES(?,?, ?, ? ,1)", aConnexionDB))
            {
                ConnexionSql.NewParameter(myInsert, "@FPNumSalarie", aNumSalarie);
                ConnexionSql.NewParameter(myInsert, "@FPEmploiOccupe", EmploiOccupe);
                FonctionGenerale.AddParamDate(myInsert, "DateEntreePoste", DateEntreePoste);
                FonctionGenerale.AddParamDate(myInsert, "DateSortiePoste", DateFin);
                myInsert.ExecuteNonQuery();                
            }
        }

        public void UpdateInDB(DbConnection aConnexionDB, int aNumSalarie)
        {
            // As with the contract, this only updates an existing current row and never inserts
            // one.
            using (DbCommand myUpdate = ConnexionSql.CreateDbCommand("UPDATE T_HST_Affectation SET EmploiOccupe = ?, DateEntreePoste = ?, DateSortiePoste = ? WHERE NumSalarie = ? AND InfoEnCours = 1", aConnexionDB))
            {
                ConnexionSql.NewParameter(myUpdate, "@FPEmploiOccupe", EmploiOccupe);
                FonctionGenerale.AddParamDate(myUpdate, "DateEntreePoste", DateEntreePoste);
                FonctionGenerale.AddParamDate(myUpdate, "DateSortiePoste", DateFin);
                // NumSalarie is bound last because it belongs to the WHERE clause, after the three
                // SET placeholders.
                ConnexionSql.NewParameter(myUpdate, "@FPNumSalarie", aNumSalarie);
                myUpdate.ExecuteNonQuery();
            }
        }

    }
}
