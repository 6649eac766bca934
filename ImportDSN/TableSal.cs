/*
 * Holds the main employee record taken from the declaration and writes it to T_SAL. InsertInDB
 * formats the matricule with the employee mask from the PP_10 columns of V_STRUCTUREMASQUE_PAI and
 * stores that formatted code. GetNumSalarie and ExistInDB format FMatricule with the same query to
 * find the row again, and GetNumSalarie returns the SA_CompteurNumero that the history tables use
 * as NumSalarie. UpdateInDB targets the row by that number rather than by matricule, so the number
 * must be read first. Country codes pass through FonctionCodePaysIso2ToCodePaysIso, and seniority
 * months come from DateDebut on both insert and update.
 */
using System;
using System.Data.SqlClient;
using System.Data.Common;

namespace ImportDSN
{
    /// <summary>
    /// The main employee record in T_SAL, located by the matricule once it is formatted with the
    /// employee mask.
    /// </summary>
    public class TableSal
    {
        public string FNomDeFamille;
        public string FNomUsage;
        public string FPrenom;
        public int FSexe;
        /// <summary>
        /// Stored in CommuneNaissance.
        /// </summary>
        public string FLieuDeNaissance;
        /// <summary>
        /// Stored in Rue1.
        /// </summary>
        public string FAdresse;
        public string FCodePostal;
        public string FCommune;
        /// <summary>
        /// Never stored directly: the value returned by FonctionCodePaysIso2ToCodePaysIso is bound
        /// to CodePays.
        /// </summary>
        public string FCodePays;
        /// <summary>
        /// Stored in CodeDistribuALEtranger.
        /// </summary>
        public string FCodeDistributionEtranger;
        /// <summary>
        /// Stored in Rue2.
        /// </summary>
        public string FComplement;
        /// <summary>
        /// Stored in BureauDistributeur.
        /// </summary>
        public string FBureauDeDistribution;
        public string FAdresseMail;
        /// <summary>
        /// The raw matricule; only the masked form produced by FormatCode is written to or searched
        /// in MatriculeSalarie.
        /// </summary>
        public string FMatricule;
        /// <summary>
        /// Stored in CodeFonctionEntreprise on T_SAL.
        /// </summary>
        public string EmploiOccupe;
        /// <summary>
        /// Start date passed to CalculMoisAnciennete on insert and on update.
        /// </summary>
        public string DateDebut;


        public void InsertInDB(DbConnection aConnexionDB)
        {
            // The employee mask is used here, and not the establishment one, so lookups in
            // GetNumSalarie and ExistInDB must format with the same query, or they will not find
            // the row.
            string myCodeSalarie =FonctionGenerale.FormatCode(aConnexionDB,"SELECT IsNull(PP_10FORME,'EEEEEEEEEE') as FORME, IsNull(PP_10JUSTIFICATION,0) AS JUSTIFICATION, IsNull(PP_10LONGUEUR,10) AS LONGUEUR FROM V_STRUCTUREMASQUE_PAI",FMatricule);
            // An empty result from FormatCode is treated as a failure, and the insert stops before
            // any row is written.
            if (myCodeSalarie.Length==0) throw new SystemException("Probleme Format Matricule du salarie");
            
            string myPays="";
            // Fixed values on insert: Confidentialite=0, EtatPaie=1, BanqueActive=1,
            // MoisDeClotureDesConges=13, DebutDePriseDesConges=2 and DureeDePriseDesConges=0. The
            // bind order must follow the column list, skipping these literals.
            using (DbCommand myInsert = ConnexionSql.CreateDbCommand("INSERT INTO T_SAL( MatriculeSalarie, Civilite, Nom, NomJeuneFille, Prenom, Confidentialite, Rue1, CommuneNaissance, CodePostal, Commune, CodePays, EMail , Rue2, BureauDistributeur, CodeDistribuALEtranger, CodeFonctionEntreprise, EtatPaie, MoisAnciennetePoste, MoisAncienneteSociete, MoisAncienBrancheOuSecteur, MoisAncienneteEtablissement, MoisAncienneteGroupe, BanqueActive, MoisDeClotureDesConges, DebutDePriseDesConges, DureeDePriseDesConges ) VALUES (?, ?, ?, ?, ?, 0, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, 1, ?,?,?,?,?, 1, 13,2,0)", aConnexionDB))
            {                
                // The formatted code, not FMatricule, is stored, which is what GetNumSalarie and
                // ExistInDB later search for.
                ConnexionSql.NewParameter(myInsert, "@FPMatricule", myCodeSalarie);
                // FSexe is stored in Civilite, and the usage name is stored in NomJeuneFille.
                ConnexionSql.NewParameter(myInsert, "@FPSexe", FSexe);
                ConnexionSql.NewParameter(myInsert, "@FPNomDeFamille", FNomDeFamille);
                ConnexionSql.NewParameter(myInsert, "@FPNomUsage", FNomUsage);
                ConnexionSql.NewParameter(myInsert, "@FPPrenom", FPrenom);
                // Rue1 comes before CommuneNaissance in the column list, so FAdresse is bound
                // before FLieuDeNaissance even though the fields are declared the other way round.
                ConnexionSql.NewParameter(myInsert, "@FPAdresse", FAdresse);
                ConnexionSql.NewParameter(myInsert, "@FPLieuDeNaissance", FLieuDeNaissance);
                ConnexionSql.NewParameter(myInsert, "@FPCodePostal", FCodePostal);
                ConnexionSql.NewParameter(myInsert, "@FPCommune", FCommune);
                ConnexionSql.NewParameter(myInsert, "@FCodePays", FonctionGenerale.FonctionCodePaysIso2ToCodePaysIso(aConnexionDB, FCodePays,ref myPays));
                ConnexionSql.NewParameter(myInsert, "@FPAdresseMail", FAdresseMail);
                ConnexionSql.NewParameter(myInsert, "@FPComplement", FComplement);
                ConnexionSql.NewParameter(myInsert, "@FPServiceDeDistribution", FBureauDeDistribution);
                ConnexionSql.NewParameter(myInsert, "@FPCodeDistributionAEtranger", FCodeDistributionEtranger);
                // EmploiOccupe fills CodeFonctionEntreprise, the last bound column before the
                // EtatPaie literal.
                ConnexionSql.NewParameter(myInsert, "@FPEmploiOccupe", EmploiOccupe);
                // One seniority value, computed from DateDebut, is written to all five seniority
                // columns. Position, company, branch, establishment and group seniority therefore
                // always start out equal.
                int myMoisAnciennnete= FonctionGenerale.CalculMoisAnciennete(aConnexionDB,DateDebut);
                // The five seniority parameters follow the EtatPaie literal in the column list, in
                // the order Poste, Societe, Branche, Etablissement, Groupe.
                ConnexionSql.NewParameter(myInsert, "@MoisAnciennetePoste", myMoisAnciennnete);
                ConnexionSql.NewParameter(myInsert, "@MoisAncienneteSociete", myMoisAnciennnete);
                ConnexionSql.NewParameter(myInsert, "@MoisAncienBrancheOuSecteur", myMoisAnciennnete);
                ConnexionSql.NewParameter(myInsert, "@MoisAncienneteEtablissement", myMoisAnciennnete);
                ConnexionSql.NewParameter(myInsert, "@MoisAncienneteGroupe", myMoisAnciennnete);
                // SA_CompteurNumero is not supplied by this insert; GetNumSalarie reads it back
                // afterwards through the formatted matricule.
                myInsert.ExecuteNonQuery();                
            }
        }

        /// <summary>
        /// aNumSalarie is the SA_CompteurNumero returned by GetNumSalarie; an unknown number makes
        /// the update change no row without raising an error.
        /// </summary>
        public void UpdateInDB(DbConnection aConnexionDB, int aNumSalarie)
        {
            string myPays = "";
            // The update leaves the matricule and the leave settings unchanged, but it sets
            // EtatPaie back to 1 and recomputes every seniority column.
            using (DbCommand myUpdate = ConnexionSql.CreateDbCommand("UPDATE T_SAL SET Civilite = ?, Nom = ?, NomJeuneFille = ?, Prenom = ?, Rue1 = ?, CommuneNaissance = ?, CodePostal = ?, Commune = ?, CodePays = ?, EMail = ? , Rue2 = ?, BureauDistributeur=?, CodeDistribuALEtranger=?, CodeFonctionEntreprise = ?, EtatPaie = 1,MoisAnciennetePoste = ?, MoisAncienneteSociete = ?, MoisAncienBrancheOuSecteur = ?, MoisAncienneteEtablissement = ?, MoisAncienneteGroupe = ? WHERE SA_CompteurNumero = ?", aConnexionDB))
            {
                // Bind order follows the SET clause, with aNumSalarie last for the WHERE clause.
                ConnexionSql.NewParameter(myUpdate, "@FPSexe", FSexe);
                ConnexionSql.NewParameter(myUpdate, "@FPNomDeFamille", FNomDeFamille);
                ConnexionSql.NewParameter(myUpdate, "@FPNomUsage", FNomUsage);
                ConnexionSql.NewParameter(myUpdate, "@FPPrenom", FPrenom);
                ConnexionSql.NewParameter(myUpdate, "@FPAdresse", FAdresse);
                ConnexionSql.NewParameter(myUpdate, "@FPLieuDeNaissance", FLieuDeNaissance);
                ConnexionSql.NewParameter(myUpdate, "@FPCodePostal", FCodePostal);
                ConnexionSql.NewParameter(myUpdate, "@FPCommune", FCommune);
                ConnexionSql.NewParameter(myUpdate, "@FCodePays", FonctionGenerale.FonctionCodePaysIso2ToCodePaysIso(aConnexionDB, FCodePays,ref myPays));
                ConnexionSql.NewParameter(myUpdate, "@FPAdresseMail", FAdresseMail);
                ConnexionSql.NewParameter(myUpdate, "@FPComplement", FComplement);
                ConnexionSql.NewParameter(myUpdate, "@FPServiceDeDistribution", FBureauDeDistribution);
                ConnexionSql.NewParameter(myUpdate, "@FPCodeDistributionAEtranger", FCodeDistributionEtranger);
                ConnexionSql.NewParameter(myUpdate, "@FPEmploiOccupe", EmploiOccupe);
                // Seniority is recomputed at every update, overwriting any values edited in T_SAL
                // since the row was inserted.
                int myMoisAnciennnete= FonctionGenerale.CalculMoisAnciennete(aConnexionDB,DateDebut);
                ConnexionSql.NewParameter(myUpdate, "@MoisAnciennetePoste", myMoisAnciennnete);
                ConnexionSql.NewParameter(myUpdate, "@MoisAncienneteSociete", myMoisAnciennnete);
                ConnexionSql.NewParameter(myUpdate, "@MoisAncienBrancheOuSecteur", myMoisAnciennnete);
                ConnexionSql.NewParameter(myUpdate, "@MoisAncienneteEtablissement", myMoisAnciennnete);
                ConnexionSql.NewParameter(myUpdate, "@MoisAncienneteGroupe", myMoisAnciennnete);
                ConnexionSql.NewParameter(myUpdate, "@FPIdSalarie", aNumSalarie);
                myUpdate.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// ExecuteScalar returns null when no row matches, so the cast fails and is rethrown as the
        /// generic read error. If the matricule is duplicated, the first row wins.
        /// </summary>
        public int GetNumSalarie(DbConnection aConnexionDB)
        {
            try
            {
                // Same mask query as InsertInDB; unlike there, an empty formatted result is not
                // rejected and is searched for as is.
                string myCodeSalarie = FonctionGenerale.FormatCode(aConnexionDB, "SELECT IsNull(PP_10FORME,'EEEEEEEEEE') as FORME, IsNull(PP_10JUSTIFICATION,0) AS JUSTIFICATION, IsNull(PP_10LONGUEUR,10) AS LONGUEUR FROM V_STRUCTUREMASQUE_PAI", FMatricule);
                using (DbCommand mySelect = ConnexionSql.CreateDbCommand("SELECT SA_CompteurNumero FROM T_SAL WHERE MatriculeSalarie = ?", aConnexionDB))
                {
                    ConnexionSql.NewParameter(mySelect, "@FPMatricule", myCodeSalarie);
                    // The unboxing cast needs an Int32 value, so any other column type or a null
                    // result fails and is reported through the catch.
                    return (int)mySelect.ExecuteScalar();
                }
            }
            catch
            {
                // The original exception is dropped, so the caller only sees this message.
                throw new SystemException("Probleme de lecture du numéro de salarié");
            }
        }
        /// <summary>
        /// Returns true when at least one T_SAL row holds the formatted matricule, so duplicated
        /// matricules still count as existing.
        /// </summary>
        public bool ExistInDB(DbConnection aConnexionDB)
        {
            try
            {
                using (DbCommand mySelect = ConnexionSql.CreateDbCommand("SELECT CASE WHEN EXISTS(SELECT * FROM T_SAL WHERE MatriculeSalarie=?) THEN 1 ELSE 0 END", aConnexionDB))
                {
                    // Formatting happens inside the try, so a FormatCode failure is reported with
                    // the same message as a query failure.
                    string myCodeSalarie = FonctionGenerale.FormatCode(aConnexionDB, "SELECT IsNull(PP_10FORME,'EEEEEEEEEE') as FORME, IsNull(PP_10JUSTIFICATION,0) AS JUSTIFICATION, IsNull(PP_10LONGUEUR,10) AS LONGUEUR FROM V_STRUCTUREMASQUE_PAI", FMatricule);
                    ConnexionSql.NewParameter(mySelect, "@FMatriculeSalarie", myCodeSalarie);
                    // The CASE expression yields only 0 or 1, so the int cast holds for any query
                    // that runs.
                    if ((int)mySelect.ExecuteScalar() == 1) return true;
                    return false;
                }
            }
            catch
            {
                // Any failure, whether in formatting, binding or the query, surfaces with this one
                // message and without the original exception.
                throw new SystemException("Probleme de controle de l'existance d'un salarié en base");
            }
        }
    }
}
