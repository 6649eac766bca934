/*
 * Seeds the t_cumsal rows of one employee, each row an operand code with a 12-byte value built by
 * Constante. InitialiseCumSal first writes thirteen fixed codes one by one, then copies every
 * type-6 constant from t_cst that the employee still lacks. Inserts never overwrite, so rerunning
 * adds only what is missing and keeps existing values.
 */
using System;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Linq;
using static ImportDSN.Constante;

namespace ImportDSN
{
    public class CumSal
    {
        /// <summary>
        /// Copies codeoperande1 and constante1 from each t_cst row of TypeConstante 6 whose code
        /// the employee has no row for yet; the employee number is bound twice because it fills two
        /// ? markers.
        /// </summary>
        void InitialiseAllCumSal(DbConnection aConnexionDB, int aNumSal)
        {
            try
            {
                using (var cmd =
                    ConnexionSql.CreateDbCommand("insert into t_cumsal (NumSalarie, OpCstCumul, ElementCumul) select ?, codeoperande1, constante1 from t_cst where TypeConstante = 6 and CodeOperande1 not in (select OpCstCumul from t_cumsal where NumSalarie = ?)", aConnexionDB)
                    )
                {
                    ConnexionSql.NewParameter(cmd, "@NumSal", aNumSal);
                    ConnexionSql.NewParameter(cmd, "@NumSal2", aNumSal);
                    cmd.ExecuteNonQuery();
                }
            }
            catch
            {
                throw new SystemException("Probleme d'initialisation de toute les constante");
            }
        }

        void InsertDB(DbConnection aConnexionDB, int aNumSal, int aCodeOp, byte[] aValue)
        {
            try
            {
                // The T-SQL guard makes the insert a no-op when the employee already has this
                // code, leaving its stored value unchanged.
                using (var cmd =
                    ConnexionSql.CreateDbCommand("IF NOT EXISTS (SELECT 1 FROM T_CUMSAL WHERE NumSalarie = ? and OpCstCumul = ?) BEGIN INSERT INTO T_CUMSAL(NumSalarie, OpCstCumul, ElementCumul) VALUES(?, ?, ?) END;", aConnexionDB)
                    )
                {
                    // There are five positional markers, so employee and code are each added
                    // twice, in query order, before the value.
                    ConnexionSql.NewParameter(cmd, "@NumSal", aNumSal);
                    ConnexionSql.NewParameter(cmd, "@CodeOp", aCodeOp);
                    ConnexionSql.NewParameter(cmd, "@NumSal2", aNumSal);
                    ConnexionSql.NewParameter(cmd, "@CodeOp2", aCodeOp);
                    ConnexionSql.NewParameter(cmd, "@ElementCumul", aValue);
                    cmd.ExecuteNonQuery();
                }
            }
            catch
            {
                throw new SystemException("Probleme d'initilaisation des constantes");
            }
        }
        public void InsertCumSal(DbConnection aConnexionDB, int aNumSal, int aCodeOp, double aValue)
        {
            InsertDB(aConnexionDB, aNumSal, aCodeOp, Constante.ConvertToByteArray(aValue));
        }

        public void InsertCumSal(DbConnection aConnexionDB, int aNumSal, int aCodeOp, string aValue)
        {
            InsertDB(aConnexionDB, aNumSal, aCodeOp, Constante.ConvertToByteArray(aValue));
        }

        public void InitialiseCumSal(DbConnection aConnexionDB, int aNumSal)
        {
            // Integer literals pick the double overload. Codes written here come before
            // InitialiseAllCumSal, which then skips them, so these values win over any t_cst
            // constant with the same code.
            InsertCumSal(aConnexionDB, aNumSal, 16, 0);
            InsertCumSal(aConnexionDB, aNumSal, 55, 35);
            InsertCumSal(aConnexionDB, aNumSal, 59, 0);
            InsertCumSal(aConnexionDB, aNumSal, 63, 0);
            InsertCumSal(aConnexionDB, aNumSal, 64, 0);
            InsertCumSal(aConnexionDB, aNumSal, 68, 1);
            InsertCumSal(aConnexionDB, aNumSal, 81, 0);
            InsertCumSal(aConnexionDB, aNumSal, 82, 0);
            InsertCumSal(aConnexionDB, aNumSal, 89, 35);
            InsertCumSal(aConnexionDB, aNumSal, 121, 0);
            InsertCumSal(aConnexionDB, aNumSal, 1097, 0);
            InsertCumSal(aConnexionDB, aNumSal, 1098, 0);
            InsertCumSal(aConnexionDB, aNumSal, 1099, 0);

            InitialiseAllCumSal(aConnexionDB, aNumSal);
        }
    }
}
