/*
 * Groups the sections of one employee record and writes them to their tables. InsertInDB writes
 * the T_sal section first and reads back the employee number. It then passes that number to every
 * other section, to five tables that only get a current-row marker, to the cumulative setup and to
 * the social contracts. UpdateInDB reads the number first and updates the main sections and the
 * social contracts only. Any failure in either path becomes a SystemException with a fixed
 * message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;

namespace ImportDSN
{
    public class FichePersonnel
    {
        /// <summary>
        /// Each section is created with the record; FContrat carries the risk code and rate used by
        /// the establishment's rate rebuild, and FDeclaratif receives the resulting rate index.
        /// </summary>
        public TableSal FSal = new TableSal();
        public TableSecu FSecu = new TableSecu();
        public TableFamille FFamille = new TableFamille();
        public TableEtablissement FEtablissement = new TableEtablissement();
        public TableDadSu FDadSu = new TableDadSu();
        public TableContrat FHstContrat = new TableContrat();
        public TableAffectation FAffectation = new TableAffectation();
        public TableSalaire FSalaire = new TableSalaire();
        public TableDeclaratif FDeclaratif = new TableDeclaratif();
        public TableInfoSociete FInfoSociete = new TableInfoSociete();
        public TableMedecine FMedecine = new TableMedecine();
        public Contrat FContrat = new Contrat();
        public ListConventionCollective FListConventionCollective = new ListConventionCollective();
        public ListContratSocial FListContratSociaux = new ListContratSocial();
        /// <summary>
        /// Tables that get a single row holding only NumSalarie and InfoEnCours = 1 when an
        /// employee is inserted; the names are placed into SQL text, so only fixed names belong
        /// here.
        /// </summary>
        private List<string> TableAInitialiser=new List<string>(new string[] { "T_HST_ACCIDENTTRAVAIL", "T_HST_NATIONALITE", "T_HST_POSTE", "T_HST_ARRET", "T_HST_BTP" });
        /// <summary>
        /// Delegates to the T_sal section; InsertInDB calls it only after that row is written.
        /// </summary>
        public int GetNumSalarie(DbConnection aConnexionDB)
        {
            return FSal.GetNumSalarie(aConnexionDB);
        }

        /// <summary>
        /// No transaction is opened here, so if a later step fails, rows already written remain and
        /// the error is reported as a generic SystemException.
        /// </summary>
        public void InsertInDB(DbConnection aConnexionDB)
        {
            try
            {
                Console.WriteLine("Sauvegarde Salarie T_sal : " + FSal.FNomDeFamille);
                FSal.InsertInDB(aConnexionDB);
                // Read after the T_sal insert because every following table is keyed on this
                // number; calling it before the insert would look for a row not yet written.
                int myNumSalarie=GetNumSalarie(aConnexionDB);
                Console.WriteLine("Sauvegarde Salarie T_HST_SECU : " + FSal.FNomDeFamille);
                FSecu.InsertInDB(aConnexionDB, myNumSalarie);
                Console.WriteLine("Sauvegarde Salarie T_HST_FAMILLE : " + FSal.FNomDeFamille);
                FFamille.InsertInDB(aConnexionDB, myNumSalarie);
                Console.WriteLine("Sauvegarde Salarie T_HST_Etablissement : " + FSal.FNomDeFamille);
                FEtablissement.InsertInDB(aConnexionDB, myNumSalarie);
                Console.WriteLine("Sauvegarde Salarie T_HST_DadSu : " + FSal.FNomDeFamille);
                FDadSu.InsertInDB(aConnexionDB, myNumSalarie);
                Console.WriteLine("Sauvegarde Salarie T_HST_contrat : " + FSal.FNomDeFamille);
                FHstContrat.InsertInDB(aConnexionDB, myNumSalarie);
                Console.WriteLine("Sauvegarde Salarie T_Hst_Affectation : " + FSal.FNomDeFamille);
                FAffectation.InsertInDB(aConnexionDB, myNumSalarie);
                Console.WriteLine("Sauvegarde Salarie T_HST_Salaire : " + FSal.FNomDeFamille);
                FSalaire.InsertInDB(aConnexionDB, myNumSalarie);
                Console.WriteLine("Sauvegarde Salarie T_Declaratif : " + FSal.FNomDeFamille);
                FDeclaratif.InsertInDB(aConnexionDB, myNumSalarie);
                Console.WriteLine("Sauvegarde Salarie T_HST_InfosSociete : " + FSal.FNomDeFamille);
                FInfoSociete.InsertInDB(aConnexionDB, myNumSalarie);
                Console.WriteLine("Sauvegarde Salarie Initialisation Table diverse: " + FSal.FNomDeFamille);
                FMedecine.InsertInDB(aConnexionDB, myNumSalarie);
                Console.WriteLine("Sauvegarde Salarie Initialisation Table Medecine: " + FSal.FNomDeFamille);
                // Each listed table gets one row for the new employee marked InfoEnCours = 1; with
                // the five names above, five inserts run.
                for (int i = 0; i < TableAInitialiser.Count(); i++)
                {
                    using (DbCommand myInsert = ConnexionSql.CreateDbCommand(string.Format("INSERT INTO {0} (NumSalarie, InfoEnCours)VALUES(?,1)", TableAInitialiser[i]), aConnexionDB))
                    {
                        ConnexionSql.NewParameter(myInsert, "@FPNumSalarie", myNumSalarie);
                        myInsert.ExecuteNonQuery();
                    }
                }
                // Cumulative values are initialised only here on insert; UpdateInDB does not
                // repeat this step.
                CumSal myCumSal = new CumSal();
                myCumSal.InitialiseCumSal(aConnexionDB, myNumSalarie);
                Console.WriteLine("FIn Sauvegarde Salarie : " + FSal.FNomDeFamille);
                FListContratSociaux.SaveInDB(aConnexionDB, myNumSalarie);
            }
            catch
            {
                throw new SystemException("Probleme d'ajout du salarie");
            }
        }

        /// <summary>
        /// The number is looked up before any update, so the employee must already exist. Medical
        /// data, cumulative values and the five initialised tables are left untouched. Social
        /// contracts go through the same SaveInDB call as on insert.
        /// </summary>
        public void UpdateInDB(DbConnection aConnexionDB)
        {
            try
            {
                int myNumSalarie=GetNumSalarie(aConnexionDB);
                Console.WriteLine("Maj Salarie T_sal : " + FSal.FNomDeFamille);
                FSal.UpdateInDB(aConnexionDB, myNumSalarie);
                Console.WriteLine("Maj Salarie T_HST_SECU : " + FSal.FNomDeFamille);
                FSecu.UpdateInDB(aConnexionDB, myNumSalarie);
                Console.WriteLine("Maj Salarie T_HST_FAMILLE : " + FSal.FNomDeFamille);
                FFamille.UpdateInDB(aConnexionDB, myNumSalarie);
                Console.WriteLine("Maj Salarie T_HST_Etablissement : " + FSal.FNomDeFamille);
                FEtablissement.UpdateInDB(aConnexionDB, myNumSalarie);
                Console.WriteLine("Maj Salarie T_HST_DadSu : " + FSal.FNomDeFamille);
                FDadSu.UpdateInDB(aConnexionDB, myNumSalarie);
                Console.WriteLine("Maj Salarie T_HST_contrat : " + FSal.FNomDeFamille);
                FHstContrat.UpdateInDB(aConnexionDB, myNumSalarie);
                Console.WriteLine("Maj Salarie T_Hst_Affectation : " + FSal.FNomDeFamille);
                FAffectation.UpdateInDB(aConnexionDB, myNumSalarie);
                Console.WriteLine("Maj Salarie T_HST_Salaire : " + FSal.FNomDeFamille);
                FSalaire.UpdateInDB(aConnexionDB, myNumSalarie);
                Console.WriteLine("Maj Salarie T_Declaratif : " + FSal.FNomDeFamille);
                FDeclaratif.UpdateInDB(aConnexionDB, myNumSalarie);
                Console.WriteLine("Maj Salarie T_HST_InfosSociete : " + FSal.FNomDeFamille);
                FInfoSociete.UpdateInDB(aConnexionDB, myNumSalarie);
                Console.WriteLine("FIn Maj Salarie : " + FSal.FNomDeFamille);
                FListContratSociaux.SaveInDB(aConnexionDB, myNumSalarie);
            }
            catch
            {
                throw new SystemException("Probleme de mise à jour du salarie");
            }
        }

        /// <summary>
        /// Existence is decided by the T_sal section alone.
        /// </summary>
        public bool ExistInDB(DbConnection aConnexionDB)
        {
            return FSal.ExistInDB(aConnexionDB);
        }
    }
}
