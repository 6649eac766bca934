/*
 * Holds one workplace-accident rate of an establishment and reads or writes it in
 * T_TARIFICATIONAT. The table holds numbered slots for each establishment, and
 * ListTarificationAT.TableIsInitialise creates them when none exist. GetIndice finds the lowest
 * slot whose risk code is empty. InsertInDB and UpdateTarificationInexistanteInDB both call
 * GetIndice first and store the result in FIndice. Rates are held as strings and turned into
 * doubles by FonctionGenerale.StrToDoubleMultiLanguage before binding; the two update methods
 * treat a null rate as "0". Every database error is rethrown as a SystemException with a fixed
 * message.
 */
using System;
using System.Data.OleDb;
using System.Data.Common;

namespace ImportDSN
{
	/// <summary>
	/// Workplace accident rate of one establishment, kept in one of the numbered Indice slots of
	/// T_TARIFICATIONAT.
	/// </summary>
	public class TarificationAT
	{
        // Paie Membre
        public int FIndice;
        /// <summary>
        /// A null or empty risk code in the table is what GetIndice treats as a free slot.
        /// </summary>
        public string FCodeRisque;
        /// <summary>
        /// LoadDbData fills this from a float through ToString, which uses the current culture.
        /// This is why the rate is always parsed back with StrToDoubleMultiLanguage rather than
        /// compared as text.
        /// </summary>
        public string FTauxRisque;

        public string FCodeEtab;

        /// <summary>
        /// SaveListInDBPaie writes only entries whose Nouveau is true.
        /// </summary>
        public bool Nouveau;

        /// <summary>
        /// This constructor leaves FIndice at 0, and IndexationListTarificationAT treats 0 as not
        /// yet numbered.
        /// </summary>
        public TarificationAT(string aCodeEtab, bool aNouveau = false)
        {
            FCodeEtab = aCodeEtab;
            Nouveau = aNouveau;
        }

        public TarificationAT(int aIndice, string aCodeEtab, string aCodeRisque, string aTaux, bool aNouveau = false)
        {
            FIndice = aIndice;
            FCodeEtab = aCodeEtab;
            FCodeRisque = aCodeRisque;
            FTauxRisque = aTaux;
            Nouveau = aNouveau;
        }

        /// <summary>
        /// Lowest slot whose risk code is empty. With no free slot, MIN returns NULL, and
        /// converting it gives 0.
        /// </summary>
        public int GetIndice(DbConnection aConnexionDB, string aCodeEtab)
        {
            try
            {
                using (DbCommand aSelectDbCommand =
                    ConnexionSql.CreateDbCommand("SELECT MIN(Indice) as Indice FROM T_TARIFICATIONAT WHERE CodeEtab=? AND ( CodeRisque is null OR CodeRisque ='')", aConnexionDB))
                {
                    ConnexionSql.NewParameter(aSelectDbCommand, "@FCodeEtab", aCodeEtab);
                    object aIndice = aSelectDbCommand.ExecuteScalar();
                    // For example, if slots 1 to 15 exist and slots 3 and 7 have an empty
                    // CodeRisque, MIN gives 3. If every slot is filled, no row matches and the
                    // result is 0.
                    return aIndice is DBNull ? 0 : Convert.ToInt32(aIndice);
                }
            }
            catch
            {
                throw new SystemException("Probleme de detection d'indice disponible pour les tarification AT");
            }
        }

        /// <summary>
        /// Compares the rate as a parsed double, so "1.5" and "1,5" match the same row.
        /// </summary>
        public bool ExistInDb(DbConnection aConnexionDB)
        {
            try
            {
                using (DbCommand aSelectDbCommand = ConnexionSql.CreateDbCommand(
                    "SELECT CASE WHEN EXISTS(SELECT * FROM T_TARIFICATIONAT where CodeEtab=? and CodeRisque=? and TauxRisque=?) THEN 1 ELSE 0 END",
                    aConnexionDB))
                {
                    ConnexionSql.NewParameter(aSelectDbCommand, "@FCodeEtab", FCodeEtab);
                    ConnexionSql.NewParameter(aSelectDbCommand, "@FCodeRisque", FCodeRisque);
                    // FTauxRisque is passed here without the null-to-"0" substitution that the
                    // update methods make.
                    ConnexionSql.NewParameter(aSelectDbCommand, "@FTauxRisque",
                        FonctionGenerale.StrToDoubleMultiLanguage(FTauxRisque));
                    return (int) aSelectDbCommand.ExecuteScalar() == 1;
                }
            }
            catch
            {
                throw new SystemException("Probleme de controle de l'existance pour les tarifications AT");
            }
        }

        /// <summary>
        /// The Indice is taken from the first free slot; a new row is added rather than that slot
        /// being filled.
        /// </summary>
        public void InsertInDB(DbConnection aConnexionDB)
        {
            try
            {
                //detection indice disponible
                FIndice = GetIndice(aConnexionDB, FCodeEtab);

                // For example, if slot 3 is the first free slot, a new row with Indice 3 is added
                // beside the empty slot 3. If there is no free slot, the row gets Indice 0.
                using (DbCommand aInsertDbCommand =
                    ConnexionSql.CreateDbCommand("INSERT INTO T_TARIFICATIONAT ( CodeEtab, Indice, CodeRisque, TauxRisque ) VALUES ( ?, ?, ? , ? )",
                        aConnexionDB))
                {
                    ConnexionSql.NewParameter(aInsertDbCommand, "@FCodeEtab", FCodeEtab);
                    ConnexionSql.NewParameter(aInsertDbCommand, "@FIndice", FIndice);
                    ConnexionSql.NewParameter(aInsertDbCommand, "@FCodeRisque", FCodeRisque);
                    ConnexionSql.NewParameter(aInsertDbCommand, "@FTauxRisque",
                        FonctionGenerale.StrToDoubleMultiLanguage(FTauxRisque));
                    aInsertDbCommand.ExecuteNonQuery();
                }
            }
            catch
            {
                throw new SystemException("Probleme d'ajout de Tarification AT");
            }
        }

        /// <summary>
        /// Changes the rate of every row of the establishment with this risk code, whatever their
        /// Indice.
        /// </summary>
        public void UpdateInDB(DbConnection aConnexionDB)
        {
            try
            {
                using (DbCommand aUpdateDbCommand =
                    ConnexionSql.CreateDbCommand("UPDATE T_TARIFICATIONAT SET TauxRisque=? WHERE CodeRisque = ? AND CodeEtab = ?",
                        aConnexionDB))
                {
                    // A null rate is stored as 0.
                    ConnexionSql.NewParameter(aUpdateDbCommand, "@FTauxRisque",
                        FonctionGenerale.StrToDoubleMultiLanguage(FTauxRisque == null ? "0" : FTauxRisque));
                    ConnexionSql.NewParameter(aUpdateDbCommand, "@FCodeRisque", FCodeRisque);

                    ConnexionSql.NewParameter(aUpdateDbCommand, "@FCodeEtab", FCodeEtab);
                    // Every matching row is changed, so a risk code present in several slots gets
                    // the same rate in all of them.
                    aUpdateDbCommand.ExecuteNonQuery();
                }
            }
            catch
            {
                throw new SystemException("Probleme de mise à jour de Tarification AT");
            }
        }

        /// <summary>
        /// Fills the first empty slot in place. The slot must come from the same connection state
        /// that this update uses.
        /// </summary>
        public void UpdateTarificationInexistanteInDB(DbConnection aConnexionDB)
        {
            try
            {
                // This replaces any Indice loaded from the table or assigned by
                // IndexationListTarificationAT with the first free slot in the database.
                FIndice = GetIndice(aConnexionDB, FCodeEtab);
                // CONVERT(float, ?) casts the bound double on the server side before it is stored
                // in TauxRisque.
                using (DbCommand aUpdateDbCommand =
                    ConnexionSql.CreateDbCommand("UPDATE T_TARIFICATIONAT SET TauxRisque=CONVERT(float,?), CodeRisque = ? WHERE Indice = ? AND CodeEtab = ?",
                        aConnexionDB))
                {
                    ConnexionSql.NewParameter(aUpdateDbCommand, "@FTauxRisque",
                        FonctionGenerale.StrToDoubleMultiLanguage(FTauxRisque == null ? "0" : FTauxRisque));
                    ConnexionSql.NewParameter(aUpdateDbCommand, "@FCodeRisque", FCodeRisque);

                    // If GetIndice returned 0 and no row has Indice 0, the WHERE clause matches
                    // nothing, and the rate is not stored, without any error.
                    ConnexionSql.NewParameter(aUpdateDbCommand, "@FIndice", FIndice);
                    ConnexionSql.NewParameter(aUpdateDbCommand, "@FCodeEtab", FCodeEtab);
                    // The slot is chosen and filled in two separate statements, so two callers
                    // that read the same free slot would both write to it.
                    aUpdateDbCommand.ExecuteNonQuery();
                }
            }
            catch
            {
                throw new SystemException("Probleme de mise à jour de Tarification AT");
            }
        }

    }
}
