/*
 * Represents one establishment, identified by its SIREN and NIC pair, with its employees, its
 * risk-rate entries and its social contracts, and reads or writes its T_ETA row. Insertion takes
 * the lowest free code counting up from 1, writes the row, then sets up rate entries for it.
 * MajTarificationAT rebuilds the rate list from the database plus the pair in each employee's
 * contract, indexes it and saves it. PropageTarificationATAuSalarie then copies the matching index
 * to each employee, so it belongs after that rebuild. Errors in the T_ETA methods come out as
 * SystemException with fixed messages.
 */
using System;
using System.Linq;
using System.Text;
using System.Data.Common;

namespace ImportDSN
{
    public class Etablissement
    {
        public ListFichePersonnel FListFichePersonnel = new ListFichePersonnel();
        public ListTarificationAT FListTarificationAT = new ListTarificationAT();
		public ListContratSocial FListContratSociaux = new ListContratSocial();

		/// <summary>
		/// FSiren and FNIC together locate the T_ETA row in ExistInDB, RecupereCodeEtab and
		/// UpdateInDb; the other fields map to T_ETA columns on insert and update.
		/// </summary>
		public string FSiren { get; set; }
		public string FNIC { get; set; }
		public string FCodeNaf2008 { get; set; }
		public string FAdresse { get; set; }
		public string FCodePostal { get; set; }
		public string FCommune { get; set; }
		public string FComplementAdresse { get; set; }
		public string FBureanDistributeur { get; set; }
		public string FCodePays { get; set; }
		public string FBureanDistributeurEtranger { get; set; }

		public void PropageCodeEtablissementAuSalarie(string aCodeEtab)
        {
            FListFichePersonnel.PropageCodeEtablissementAuSalarie(aCodeEtab);
        }

        /// <summary>
        /// Adds an entry for each employee's contract code and rate pair that ExistTarificationAT
        /// does not report yet, so pairs loaded from the database by MajTarificationAT are not
        /// added twice; new entries carry the code passed in.
        /// </summary>
        private void AjouteTarificationAT(string aCodeEtab)
        {
            for (int i = 0; i < FListFichePersonnel.Count(); i++)
            {
                if (!FListTarificationAT.
                        ExistTarificationAT(FListFichePersonnel.
                        GetFichePersonnel(i).FContrat.CodeRisqueTarificationAT,
                        FListFichePersonnel.GetFichePersonnel(i).FContrat.TauxRisqueTarificationAT))
                {
                    FListTarificationAT.Add(0, aCodeEtab, FListFichePersonnel.GetFichePersonnel(i).FContrat.CodeRisqueTarificationAT, FListFichePersonnel.GetFichePersonnel(i).FContrat.TauxRisqueTarificationAT, true);
				}
            }
        }

        /// <summary>
        /// Order matters: the list is cleared and reloaded from the database before employee pairs
        /// are added, so the existence check sees stored entries. Indexing happens before the save
        /// and before PropageTarificationATAuSalarie reads the indices. Clearing also drops entries
        /// left from an earlier call.
        /// </summary>
        public void MajTarificationAT(ConnexionSql aConnexionSql)
        {
            Console.WriteLine("Etablissement Debut Maj Tarification AT");
            Console.WriteLine(" Maj Tarification AT : récupération Code Etab : " + FSiren + FNIC);
            string myCodeEtab = aConnexionSql.RecupereCodeEtab(this);
            FListTarificationAT.Clear();
            Console.WriteLine(" Maj Tarification AT : récupération des tarifications AT en base");
            aConnexionSql.LoadTarificationAT(FListTarificationAT, myCodeEtab);

            Console.WriteLine(" Maj Tarification AT : Ajout des tarifications AT en base");
            AjouteTarificationAT(myCodeEtab);
            FListTarificationAT.IndexationListTarificationAT();

            Console.WriteLine(" Maj Tarification AT : Sauvegarde des tarifications AT en base");
            aConnexionSql.SaveTarificationAT(FListTarificationAT);
            Console.WriteLine("Etablissement Fin Maj Tarification AT");
        }
        public void MajFicheDuPersonnel(ConnexionSql aConnexionSql)
        {
            Console.WriteLine("Etablissement Debut Maj Fiche du personnel");            
            aConnexionSql.SaveListFicheDuPersonnel(FListFichePersonnel);
            Console.WriteLine("Etablissement Fin Maj Fiche du personnel");
        }

        /// <summary>
        /// Returns the smallest counter from 1 upward whose formatted form is not a CodeEtab in
        /// T_ETA, using the mask from V_STRUCTUREMASQUE_PAI with defaults when its columns are
        /// null. Example: if formatted 1 and 2 exist and 3 does not, the loop runs twice and
        /// returns "3". The raw counter is returned, so callers format it again.
        /// </summary>
        public string FindNextCode(DbConnection aConnexionDB)
        {
            int myCodeAvecMasque = 1;
            using (DbCommand mySelectEtab = ConnexionSql.CreateDbCommand("SELECT CASE WHEN EXISTS(SELECT * FROM T_ETA where CodeEtab = ?) THEN 1 ELSE 0 END", aConnexionDB))
            {
                ConnexionSql.NewParameter(mySelectEtab, "@CodeEtab", FonctionGenerale.FormatCode(aConnexionDB, "SELECT IsNull(PP_05FORME,'EEEEEEEEEE') as FORME,IsNull( PP_05JUSTIFICATION,0) AS JUSTIFICATION, IsNull( PP_05LONGUEUR,10) AS LONGUEUR FROM V_STRUCTUREMASQUE_PAI", myCodeAvecMasque.ToString()));
                // The CASE yields 1 while the code is taken; parameters are cleared before
                // rebinding so the single placeholder gets only the next value.
                while ((int)mySelectEtab.ExecuteScalar()==1)
                {
                    myCodeAvecMasque++;
                    mySelectEtab.Parameters.Clear();
                    ConnexionSql.NewParameter(mySelectEtab, "@CodeEtab", FonctionGenerale.FormatCode(aConnexionDB, "SELECT IsNull(PP_05FORME,'EEEEEEEEEE') as FORME,IsNull( PP_05JUSTIFICATION,0) AS JUSTIFICATION, IsNull( PP_05LONGUEUR,10) AS LONGUEUR FROM V_STRUCTUREMASQUE_PAI", myCodeAvecMasque.ToString()));
                }
            }
            return myCodeAvecMasque.ToString();
        }
        
        /// <summary>
        /// True when a T_ETA row has this SIREN and NIC. Any error is replaced by a SystemException
        /// with a fixed message, so the original cause is not passed on.
        /// </summary>
        public bool ExistInDB(DbConnection aConnexionDB)
        {
            try
            {
                using (DbCommand mySelectEtab = ConnexionSql.CreateDbCommand("SELECT CASE WHEN EXISTS(SELECT * FROM T_ETA where SIREN=? and NIC=?) THEN 1 ELSE 0 END", aConnexionDB))
                {
                    ConnexionSql.NewParameter(mySelectEtab, "@FSiren", FSiren);
                    ConnexionSql.NewParameter(mySelectEtab, "@FNIC", FNIC);
                    if ((int)mySelectEtab.ExecuteScalar() == 1) return true;
                    return false;
                }
            }
            catch
            {
                throw new SystemException("Probleme de lecture de la table Etablissement");
            }
        }

        /// <summary>
        /// Returns the CodeEtab of the row matching SIREN and NIC, or an empty string when none
        /// matches; with several matches only the first row read is used. A null CodeEtab makes
        /// GetString fail, which surfaces as the generic SystemException.
        /// </summary>
        public string RecupereCodeEtab(DbConnection aConnexionDB)
        {
            string myResult="";
            try
            {
                using (DbCommand mySelectEtab = ConnexionSql.CreateDbCommand("SELECT CodeEtab FROM T_ETA WHERE SIREN = ? AND NIC = ?", aConnexionDB))
                {
                    ConnexionSql.NewParameter(mySelectEtab, "@FSiren", FSiren);
                    ConnexionSql.NewParameter(mySelectEtab, "@FNIC", FNIC);
                    using (DbDataReader myDataEtab = mySelectEtab.ExecuteReader())
                    {
                        if (myDataEtab.HasRows)
                        {
                            myDataEtab.Read();
                            myResult = myDataEtab.GetString(myDataEtab.GetOrdinal("CodeEtab"));
                        }
                    }
                }
                return myResult;
            }
            catch
            {
                throw new SystemException("Probleme de lecture de la table Etablissement");
            }
        }

        /// <summary>
        /// Inserts a new T_ETA row under a freshly found code, then sets up rate entries for it.
        /// CodeEtab stores the formatted code while Intitule uses the raw counter, e.g.
        /// "Etablissement 3"; the five trailing columns get the fixed literals 1, 1, 0, 1, 0.
        /// </summary>
        public void InsertInDb(DbConnection aConnexionDB)
        {
            try
            {
                string myCodeEtab = FindNextCode(aConnexionDB);
                string myCodeEtabNorm = FonctionGenerale.FormatCode(aConnexionDB,"SELECT IsNull(PP_05FORME,'EEEEEEEEEE') as FORME,IsNull( PP_05JUSTIFICATION,0) AS JUSTIFICATION, IsNull( PP_05LONGUEUR,10) AS LONGUEUR FROM V_STRUCTUREMASQUE_PAI",myCodeEtab);
                // An empty formatted code stops the insert; the exception thrown below is caught
                // by this method's own handler and reported with the general insertion message.
                if (myCodeEtabNorm.Length > 0)
                {
                    string myPays = "";
                    // The ? placeholders are filled in the order parameters are added, so these
                    // calls must follow the column list; the parameter names do not decide the
                    // binding.
                    using (DbCommand myInsert = ConnexionSql.CreateDbCommand("INSERT INTO T_ETA (CodeEtab, Intitule, SIREN, NIC, CodeNAF2008, Rue1, CodePostal, Commune, Rue2, BureauDistributeur, CodePays, CodeDistribuALEtranger,Visible, TaxeSurSalaire, ContribSupplemDApprent, AssujTaxeProf, AssujFormationProf )VALUES(?,?,?,?,?,?,?,?,?,?,?,?,1, 1, 0, 1, 0)", aConnexionDB))
                    {
                        ConnexionSql.NewParameter(myInsert, "@FCodeEtab", myCodeEtabNorm);
                        ConnexionSql.NewParameter(myInsert, "@FIntitule", "Etablissement " + myCodeEtab);
                        ConnexionSql.NewParameter(myInsert, "@FSiren", FSiren);
                        ConnexionSql.NewParameter(myInsert, "@FNIC", FNIC);
                        ConnexionSql.NewParameter(myInsert, "@FCodeNaf2008", FCodeNaf2008);
                        ConnexionSql.NewParameter(myInsert, "@FAdresse", FAdresse);
                        ConnexionSql.NewParameter(myInsert, "@FCodePostal", FCodePostal);
                        ConnexionSql.NewParameter(myInsert, "@FCommune", FCommune);
                        ConnexionSql.NewParameter(myInsert, "@FComplementAdresse", FComplementAdresse);
                        ConnexionSql.NewParameter(myInsert, "@FBureanDistributeur", FBureanDistributeur);
                        ConnexionSql.NewParameter(myInsert, "@FCodePays", FonctionGenerale.FonctionCodePaysIso2ToCodePaysIso(aConnexionDB, FCodePays, ref myPays));
                        ConnexionSql.NewParameter(myInsert, "@FBureanDistributeurEtranger", FBureanDistributeurEtranger);
                        myInsert.ExecuteNonQuery();
                    }
					// Runs only after the row insert succeeds and uses the formatted code, the
					// value actually stored.
					FonctionGenerale.InitialisationTarificationAT(aConnexionDB, myCodeEtabNorm);
				}
                else
                {
                    throw new SystemException("Probleme format code Etablissement");
                }
            }
            catch
            {
                throw new SystemException("Probleme d'ajout d'Etablissement");
            }
        }
        /// <summary>
        /// Rewrites NAF, address and country columns of the row matching SIREN and NIC, which are
        /// added last for the WHERE clause; CodeEtab and Intitule stay as inserted. No matching row
        /// means nothing changes and no error is raised.
        /// </summary>
        public void UpdateInDb(DbConnection aConnexionDB)
        {
            try
            {
                string myPays = "";
                using (DbCommand myUpdate = ConnexionSql.CreateDbCommand("UPDATE T_ETA SET CodeNAF2008 = ?, Rue1 = ?, CodePostal = ?, Commune = ?, Rue2 = ?, BureauDistributeur = ?, CodePays = ?, CodeDistribuALEtranger =? where SIREN=? and NIC=?", aConnexionDB))
                {
                    ConnexionSql.NewParameter(myUpdate, "@FCodeNaf2008", FCodeNaf2008);
                    ConnexionSql.NewParameter(myUpdate, "@FAdresse", FAdresse);
                    ConnexionSql.NewParameter(myUpdate, "@FCodePostal", FCodePostal);
                    ConnexionSql.NewParameter(myUpdate, "@FCommune", FCommune);
                    ConnexionSql.NewParameter(myUpdate, "@FComplementAdresse", FComplementAdresse);
                    ConnexionSql.NewParameter(myUpdate, "@FBureanDistributeur", FBureanDistributeur);
                    ConnexionSql.NewParameter(myUpdate, "@FCodePays", FonctionGenerale.FonctionCodePaysIso2ToCodePaysIso(aConnexionDB, FCodePays, ref myPays));
                    ConnexionSql.NewParameter(myUpdate, "@FBureanDistributeurEtranger", FBureanDistributeurEtranger);
                    ConnexionSql.NewParameter(myUpdate, "@FSiren", FSiren);
                    ConnexionSql.NewParameter(myUpdate, "@FNIC", FNIC);
                    myUpdate.ExecuteNonQuery();
                }
            }
            catch
            {
                throw new SystemException("Probleme de mise à jour Etablissement");
            }
        }

        /// <summary>
        /// Copies each employee's rate index from the entry matching its contract's code and rate;
        /// every employee's pair must be in the list or the lookup throws, and MajTarificationAT
        /// adds missing pairs beforehand.
        /// </summary>
        public void PropageTarificationATAuSalarie()
        {
            FListFichePersonnel.PropageTauxAuxSalaries(FListTarificationAT.FListTarificationAT);
        }
    }
}
