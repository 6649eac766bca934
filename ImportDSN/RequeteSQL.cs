/*
 * Holds SQL statement texts as string constants in SQL Server dialect (IsNull, TOP, CONVERT, IF
 * NOT EXISTS). Parameters are positional ? marks, so values must be added in the exact order the
 * marks appear, and a value that appears twice in a statement must be bound twice. Most tables
 * have an existence test returning 1 or 0, an insert and an update. The T_HST_* history tables
 * mark the current row with InfoEnCours = 1, which their inserts set and their updates filter on.
 * The last statements mostly add default rows wherever none exist yet.
 */
using System.Linq;
using System.Resources;

namespace ImportDSN
{
    /// <summary>
    /// Like the field-code class, it is internal and static; it only holds text, and nothing here
    /// opens a connection or runs a query.
    /// </summary>
    static class RequeteSQL
    {
        // Requete Récupération Code ISO2 à partir du Code ISO3
        public const string SelectCodePaysIso2 = "SELECT CodeISO2 FROM T_PAYS where code = ?";
        // Requete Récupération Code Pays à partir du Code ISO2
        public const string SelectCodePays = "SELECT code, Intitule as Pays FROM T_PAYS where CodeISO2 = ?";
                
        /// <summary>
        /// With no WHERE clause, this returns every row of T_PAI with its current month and year,
        /// leaving the choice of row to the caller.
        /// </summary>
        public const string SelectMoisAnneeDePaie = "SELECT MoisEnCours, AnneeEnCours FROM T_PAI";
        
        /// <summary>
        /// Takes ten parameters in column order, from NoSiret to Pays. With no WHERE clause, the
        /// update applies to every row of T_PSC.
        /// </summary>
        public const string UpdateSociete = "UPDATE T_PSC SET NoSiret = ?, CodeNAF2008 = ?, Rue1 = ?, CodePostal = ?, Commune = ?, Rue2 = ?, BureauDistributeur = ?, Effectif3112 = ?, CodePays = ?, Pays = ?";
        /// <summary>
        /// Takes SIREN then NIC. The subquery gives NULL when no establishment matches, so CodeEtab
        /// is cleared; SQL Server raises an error if more than one establishment matches.
        /// </summary>
        public const string ConnexionEtabPrincipalSociete = "UPDATE T_PSC SET CodeEtab = (SELECT CodeEtab FROM T_ETA WHERE SIREN = ? AND NIC = ?)";

        // Requete Test Existence Etablissement
        public const string ExistEtablissement = "SELECT CASE WHEN EXISTS(SELECT * FROM T_ETA where SIREN=? and NIC=?) THEN 1 ELSE 0 END";
        // Requete Création Etablissement
        public const string InsertEtablissement = "INSERT INTO T_ETA (CodeEtab, Intitule, SIREN, NIC, CodeNAF2008, Rue1, CodePostal, Commune, Rue2, BureauDistributeur, CodePays, CodeDistribuALEtranger," +
            "Visible, TaxeSurSalaire, ContribSupplemDApprent, AssujTaxeProf, AssujFormationProf )" +
            "VALUES(?,?,?,?,?,?,?,?,?,?,?,?,1, 1, 0, 1, 0)";
        // Requete Update Etablissement
        public const string UpdateEtablissement = "UPDATE T_ETA SET CodeNAF2008 = ?, Rue1 = ?, CodePostal = ?, Commune = ?, Rue2 = ?, BureauDistributeur = ?, CodePays = ?, CodeDistribuALEtranger =? " +
            "where SIREN=? and NIC=?";

        // Requete Test Existence Code Etablissement
        public const string ExistCodeEtablissement = "SELECT CASE WHEN EXISTS(SELECT * FROM T_ETA where CodeEtab = ?) THEN 1 ELSE 0 END";

        /// <summary>
        /// Reads the code-format settings from V_STRUCTUREMASQUE_PAI. For each NULL column it falls
        /// back to the form 'EEEEEEEEEE', justification 0 or length 10, so the default form string
        /// is exactly ten characters long, matching the default length. IsNull only covers NULL
        /// columns: if the view has no row, the result is empty.
        /// </summary>
        public const string RecuperationParamCodeEtab = "SELECT IsNull(PP_05FORME,'EEEEEEEEEE') as FORME," +
                                                            "IsNull( PP_05JUSTIFICATION,0) AS JUSTIFICATION, IsNull( PP_05LONGUEUR,10) AS LONGUEUR FROM V_STRUCTUREMASQUE_PAI";

        // Récupération du nouveau code Etablissement
        public const string RecupereCodeEtab = "SELECT CodeEtab FROM T_ETA WHERE SIREN = ? AND NIC = ?";

        // Requete Test Existence du personnel
        public const string ExistFicheDuPersonnel = "SELECT CASE WHEN EXISTS(SELECT * FROM T_SAL WHERE MatriculeSalarie=?) THEN 1 ELSE 0 END";

        /// <summary>
        /// Takes twenty parameters: five from matricule to first name, ten from Rue1 to
        /// CodeFonctionEntreprise, then the five seniority month counts. Fixed values fill the
        /// rest: Confidentialite 0, EtatPaie 1, BanqueActive 1, and 13, 2 and 0 for the three leave
        /// settings.
        /// </summary>
        public const string InsertFPSAL = "INSERT INTO T_SAL( MatriculeSalarie, Civilite, Nom, NomJeuneFille, Prenom, Confidentialite, Rue1, CommuneNaissance, CodePostal, Commune, CodePays, EMail , Rue2, " +
            "BureauDistributeur, CodeDistribuALEtranger, CodeFonctionEntreprise, EtatPaie, MoisAnciennetePoste, MoisAncienneteSociete, MoisAncienBrancheOuSecteur, MoisAncienneteEtablissement, MoisAncienneteGroupe, " +
            "BanqueActive, MoisDeClotureDesConges, DebutDePriseDesConges, DureeDePriseDesConges ) " +
            "VALUES (?, ?, ?, ?, ?, 0, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, 1, ?,?,?,?,?, 1, 13,2,0)";

        /// <summary>
        /// Also takes twenty parameters, but the matricule is not among them. The row is found by
        /// SA_CompteurNumero, bound last, which is the counter RecupereNumSalarie returns for a
        /// matricule. EtatPaie is reset to 1, while Confidentialite and the leave settings written
        /// at insert are left unchanged.
        /// </summary>
        public const string UpdateFPSAL = "UPDATE T_SAL SET Civilite = ?, Nom = ?, NomJeuneFille = ?, Prenom = ?, Rue1 = ?, CommuneNaissance = ?, CodePostal = ?, Commune = ?, CodePays = ?, EMail = ? , Rue2 = ?, BureauDistributeur=?, " +
            "CodeDistribuALEtranger=?, CodeFonctionEntreprise = ?, EtatPaie = 1,MoisAnciennetePoste = ?, MoisAncienneteSociete = ?, MoisAncienBrancheOuSecteur = ?, MoisAncienneteEtablissement = ?, MoisAncienneteGroupe = ? WHERE SA_CompteurNumero = ?";

        /// <summary>
        /// The T_HST_* statements share one pattern: inserts add a row with InfoEnCours = 1, and
        /// updates touch only rows with that NumSalarie and InfoEnCours = 1. An update therefore
        /// changes nothing when the employee has no current row yet, and changes every current row
        /// when there are several.
        /// </summary>
        public const string InsertFPSECU = "INSERT INTO T_HST_SECU(NumSalarie, NoSecu, NoTechnique, AlsaceMoselle, cle, InfoEnCours) VALUES(?,?,?,?,?,1)";
        /// <summary>
        /// The parameter order differs from the insert: NumSalarie moves from first to last.
        /// </summary>
        public const string UpdateFPSECU = "UPDATE T_HST_SECU SET NoSecu= ?, NoTechnique=?, AlsaceMoselle=?, cle=? WHERE NumSalarie = ? AND InfoEnCours = 1";
        public const string InsertFPFAMILLE = "INSERT INTO T_HST_FAMILLE(NumSalarie, DateNaissance, DeptNaissance, CodePaysNaissance, InfoEnCours)VALUES(?,?,?,?,1)";
        public const string UpdateFPFAMILLE = "UPDATE T_HST_FAMILLE SET DateNaissance=?, DeptNaissance=?, CodePaysNaissance=? WHERE NumSalarie = ? AND InfoEnCours = 1";
        /// <summary>
        /// The insert sets CodeTypeEntree to the fixed code 'EM' along with InfoEnCours; the update
        /// that follows leaves CodeTypeEntree as it is.
        /// </summary>
        public const string InsertFPETABLISSEMENT = "INSERT INTO T_HST_ETABLISSEMENT(NumSalarie, CodeEtab, DateEntree, DateSortie,LieuDeTravailDifferent, InfoEnCours, CodeTypeEntree) VALUES(?,?,?,?,?,1, 'EM')";
        public const string UpdateFPETABLISSEMENT = "UPDATE T_HST_ETABLISSEMENT SET CodeEtab = ?, DateEntree = ?, DateSortie = ?, LieuDeTravailDifferent = ? " +
            " WHERE NumSalarie = ? AND InfoEnCours = 1";

        // Requete pour la table T_HST_DADSU
        public const string InsertFPDADSU = "INSERT INTO T_HST_DADSU(NumSalarie, NbEnfant, StatutALetrangerFiscal, CodeInsee,CategorielConvention,ComplementsPCS,StatutCategoriel,CodeRisqueMaladie,SiretLieuDeTravail,CodeRisqueVPat,TauxDeduction,CodeStatutDemploi,CodeAffectation,NumeroEmployeurPublic,CodeAssujetEmployeurPublic,DateAdhesion,DateDenonciation," +
                                            "DateEffetDeConventionDeGestion,NumeroDeConventionDeGestion,CodeDelegMutuelle,CodeEmploisMultiples,MultiEmployeursNonConnu,CodeMetier,CodeRisqueAT,AuPourboire,CodeClassification,Convention,DateEntreeProfession,AncienneteProfession,InfoEnCours,CodeExtension) " +
                                            "VALUES(?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,(select case when ? = 0 then null else ? end),?,?,1,4)";

        /// <summary>
        /// Takes thirty parameters, as InsertFPDADSU does. The Convention value is bound twice in a
        /// row for the CASE, which turns 0 into NULL: binding 0 and 0 stores NULL, while binding 12
        /// and 12 stores 12. The insert also sets CodeExtension to 4, which this update does not
        /// change.
        /// </summary>
        public const string UpdateFPDADSU = "UPDATE T_HST_DADSU SET NbEnfant = ?, StatutALetrangerFiscal = ?, CodeInsee = ?,CategorielConvention = ?,ComplementsPCS = ?,StatutCategoriel = ?,CodeRisqueMaladie = ?,SiretLieuDeTravail = ?,CodeRisqueVPat = ?,TauxDeduction = ?,CodeStatutDemploi = ?," +
                                            "CodeAffectation = ?,NumeroEmployeurPublic = ?,CodeAssujetEmployeurPublic = ?,DateAdhesion = ?,DateDenonciation = ?,DateEffetDeConventionDeGestion = ?,NumeroDeConventionDeGestion = ?,CodeDelegMutuelle = ?,CodeEmploisMultiples = ?,MultiEmployeursNonConnu= ?,CodeMetier = ?,CodeRisqueAT = ?,AuPourboire = ?,CodeClassification =? ,Convention =(select case when ? = 0 then null else ? end), DateEntreeProfession = ?, AncienneteProfession = ? " +
                                            "WHERE NumSalarie = ? AND InfoEnCours = 1";

        // Requete pour la table T_HST_Contrat
        public const string InsertFPContrat = "INSERT INTO T_HST_Contrat(NumSalarie, IDHstContrat, DateDebutContrat, RefContratOuNoContratMi, DateFinContrat, InfoEnCours) VALUES(?,?,?, ?,? ,1)";
        /// <summary>
        /// Changes only the dates and the contract reference; the IDHstContrat written by the
        /// insert is kept.
        /// </summary>
        public const string UpdateFPContrat = "UPDATE T_HST_Contrat SET DateDebutContrat = ?, RefContratOuNoContratMi = ?, DateFinContrat = ? " +
                                            "WHERE NumSalarie = ? AND InfoEnCours = 1";

        // Requete pour la table T_HST_Affectation
        public const string InsertFPAffectation = "INSERT INTO T_HST_Affectation(NumSalarie, EmploiOccupe, DateEntreePoste, DateSortiePoste, InfoEnCours) VALUES(?,?, ?, ? ,1)";
        /// <summary>
        /// Takes three values, then NumSalarie, in the same column order as the insert minus its
        /// leading NumSalarie.
        /// </summary>
        public const string UpdateFPAffectation = "UPDATE T_HST_Affectation SET EmploiOccupe = ?, DateEntreePoste = ?, DateSortiePoste = ? " +
                                            "WHERE NumSalarie = ? AND InfoEnCours = 1";

        // Requete pour la table T_HST_Salaire
        public const string InsertFPSalaire = "INSERT INTO T_HST_Salaire(NumSalarie, ModaliteDeRemuneration, ModaliteDExerciceDuTravail, MotifDExclusionDSN, QuotiteDeTravailMensuelle, InfoEnCours, PeriodiciteDePaiement, ModaliteDeLActivite) VALUES(?, ?,?, ?, ? ,1, ?, ?)";
        /// <summary>
        /// The insert also writes PeriodiciteDePaiement and ModaliteDeLActivite; this update keeps
        /// their existing values and sets only the four listed columns.
        /// </summary>
        public const string UpdateFPSalaire = "UPDATE T_HST_Salaire SET ModaliteDeRemuneration = ?, ModaliteDExerciceDuTravail = ?, MotifDExclusionDSN = ?, QuotiteDeTravailMensuelle = ? " +
                                            "WHERE NumSalarie = ? AND InfoEnCours = 1";

        // Requete pour la table T_InfosSociete
        public const string InsertFPInfoSociete = "INSERT INTO T_HST_InfosSociete(NumSalarie, DateEmbauche, DateDepart, Convention, DateAnciennete, InfoEnCours) VALUES(?,?, ?, (select CodeConvention FROM T_COL WHERE CodeDADSU=?), ? ,1)";
        /// <summary>
        /// Convention is looked up in T_COL from a CodeDADSU value bound third. No match stores
        /// NULL, and more than one match makes SQL Server raise an error; the insert above uses the
        /// same lookup.
        /// </summary>
        public const string UpdateFPInfoSociete = "UPDATE T_HST_InfosSociete SET DateEmbauche = ?, DateDepart = ?, Convention = (select CodeConvention FROM T_COL WHERE CodeDADSU=?), DateAnciennete = ? " +
                                            "WHERE NumSalarie = ? AND InfoEnCours = 1";

        // Requete pour la table T_Declaratif
        public const string InsertFPDeclaratif = "INSERT INTO T_Declaratif(NumSalarie, TravailALetranger, CodeCaisseDeCongesPayes, TauxAT, DUCSCategorieEffectifs) VALUES(?,?, ?, ?, 2 )";
        /// <summary>
        /// Unlike the T_HST_* statements, there is no InfoEnCours filter, so every row of the
        /// employee is updated. DUCSCategorieEffectifs is fixed to 2 by the insert and not touched
        /// here.
        /// </summary>
        public const string UpdateFPDeclaratif = "UPDATE T_Declaratif SET TravailALetranger = ?, CodeCaisseDeCongesPayes = ?, TauxAT=? WHERE NumSalarie = ?";

        // Requete pour la table T_HST_MEDECINE
        public const string InsertFPMedecine = "INSERT INTO T_HST_MEDECINE(NumSalarie, Aptitude, InfoEnCours ) VALUES (?, 1, 1)";

        // Requete Code Entreprise de la T_FonctionEntreprise
        public const string RecupereCodeEntreprise = "select TOP 1 Code From t_FonctionEntreprise where intitule like ? + '%'";

        // Requete Code Convention de la T_ClassificationQualif
        public const string RecupereCodeConventionClassificationQualif = "SELECT Code, Convention FROM t_ClassificationQualif WHERE INTITULE = ? ";

        // Requete pour le Generator ID
        public const string SelectValueGeneratorIDContrat = "Select Valeur FROM T_GeneratorID where Classe = 'T_HST_Contrat'";
        /// <summary>
        /// Seeds the T_HST_Contrat counter row with the value 2 and does no existence check of its
        /// own; the update next to it overwrites Valeur with the bound value.
        /// </summary>
        public const string InsertValueGeneratorIDContrat = "Insert Into T_GeneratorID (Classe, Valeur)VALUES( 'T_HST_Contrat', 2) ";
        public const string UpdateValueGeneratorIDContrat = "Update T_GeneratorID set Valeur = ? where Classe = 'T_HST_Contrat'";
        
        // Requete Tables Initialisation
        public const string InsertInitialisation = "INSERT INTO {0} (NumSalarie, InfoEnCours)VALUES(?,1)";

        // Requete Récupération numéro du salarié
        public const string RecupereNumSalarie = "SELECT SA_CompteurNumero FROM T_SAL WHERE MatriculeSalarie = ?";

        // Requete Récupération format matricule
        public const string RecuperationParamFormatMatricule = "SELECT IsNull(PP_10FORME,'EEEEEEEEEE') as FORME, IsNull(PP_10JUSTIFICATION,0) AS JUSTIFICATION, IsNull(PP_10LONGUEUR,10) AS LONGUEUR FROM V_STRUCTUREMASQUE_PAI";

        // Requetes Tarification AT
        public const string InsertTarificationAT = "INSERT INTO T_TARIFICATIONAT ( CodeEtab, Indice, CodeRisque, TauxRisque ) VALUES ( ?, ?, ? , ? )";
        /// <summary>
        /// Values are bound as rate, risk code, then establishment code, which is not the column
        /// order of the insert above.
        /// </summary>
        public const string UpdateTarificationAT = "UPDATE T_TARIFICATIONAT SET TauxRisque=? WHERE CodeRisque = ? AND CodeEtab = ?";
        /// <summary>
        /// All three values must match, so an existing risk code with a different rate gives 0.
        /// </summary>
        public const string ExistTarificationAT = "SELECT CASE WHEN EXISTS(SELECT * FROM T_TARIFICATIONAT where CodeEtab=? and CodeRisque=? and TauxRisque=?) THEN 1 ELSE 0 END";
        /// <summary>
        /// MIN without grouping always returns one row: the lowest free Indice, or NULL when every
        /// slot of the establishment already holds a risk code. A slot is free when CodeRisque is
        /// NULL or empty; for example, with free indices 3 and 5 it returns 3.
        /// </summary>
        public const string RecupereIndiceDispoTarificationAT = "SELECT MIN(Indice) as Indice FROM T_TARIFICATIONAT WHERE CodeEtab=? AND ( CodeRisque is null OR CodeRisque ='')";
        /// <summary>
        /// Fills a slot such as the one found by the previous query. The rate passes through
        /// CONVERT(float, ?), so it may be bound as text, and a value that cannot be converted
        /// makes the statement fail.
        /// </summary>
        public const string UpdateTarificationATInexistante = "UPDATE T_TARIFICATIONAT SET TauxRisque=CONVERT(float,?), CodeRisque = ? WHERE Indice = ? AND CodeEtab = ?";
        // Requete tarification AT Initialisé
        public const string TarificationATIsInitialise = "SELECT CASE WHEN EXISTS(SELECT * FROM T_TARIFICATIONAT where CodeEtab=?) THEN 1 ELSE 0 END";
        // Requete Recupere taux pour fin d'initialisation
        public const string SelectTarificationAT = "SELECT Indice, CodeEtab, CodeRisque, TauxRisque  FROM T_TARIFICATIONAT WHERE CodeEtab=? AND ( CodeRisque is not null AND CodeRisque <>'')";

        // Requete Convention Collective T_COL
        public const string SelectConventionCollective = "SELECT CodeConvention, Intitule, CodeDADSU FROM T_COL";
        /// <summary>
        /// Takes three values in column order: code, label and CodeDADSU, the key the InfoSociete
        /// statements use for their T_COL lookup.
        /// </summary>
        public const string InsertConventionCollective = "INSERT INTO T_COL (CodeConvention,Intitule,CodeDADSU) Values(?,?,?)";

        // Requetes pour le code Prevoyance
        public const string CodePrevoyanceSocieteExist = "SELECT CASE WHEN EXISTS(SELECT * FROM T_PREVOYANCE where CodePrevoyance = ?) THEN 1 ELSE 0 END";
        /// <summary>
        /// Can return several rows when more than one CodePrevoyance shares a ReferenceDSN, whereas
        /// the employee statements below keep only TOP 1 of them.
        /// </summary>
        public const string CodePrevoyanceSocieteSelectPrevoyance = "SELECT CodePrevoyance FROM T_PREVOYANCE where ReferenceDSN = ?";
        public const string CodePrevoyanceSocieteExistReferenceExist = "SELECT CASE WHEN EXISTS(SELECT * FROM T_PREVOYANCE where ReferenceDSN = ?) THEN 1 ELSE 0 END";
        /// <summary>
        /// Takes four values: label, reference and declare flag, then the CodePrevoyance that
        /// selects the row and is itself left unchanged.
        /// </summary>
        public const string CodePrevoyanceSocieteUpdate = "UPDATE T_PREVOYANCE SET intitule = ?, ReferenceDSN = ?, DeclarerDSN = ? where CodePrevoyance = ?";
        /// <summary>
        /// Uses INSERT without INTO, which SQL Server accepts. DeclarerDSN is always stored as 1
        /// here, whereas the update takes it as a parameter.
        /// </summary>
        public const string CodePrevoyanceSocieteInsert = "INSERT T_PREVOYANCE(CodePrevoyance, Intitule, ReferenceDSN, DeclarerDSN) VALUES(?,?,?,1)";
        public const string CodePrevoyanceSocieteSelect = "Select CodePrevoyance, Intitule, ReferenceDSN, DeclarerDSN FROM T_PREVOYANCE";
        /// <summary>
        /// The existence test takes CodePrevoyance then Code, while the insert next to it takes
        /// CodePrevoyance, label, then Code.
        /// </summary>
        public const string CodePoPulationSocieteExist = "SELECT CASE WHEN EXISTS(SELECT * FROM t_PopulationCode WHERE CodePrevoyance =? and Code = ?) THEN 1 ELSE 0 END";
        public const string CodePoPulationSocieteInsert = "INSERT t_PopulationCode (CodePrevoyance, intitule, Code ) VALUES(?,?,?)";

        // Requetes pour le code Prevoyance par Etablissement
        public const string CodePrevoyanceEtablissementExist = "SELECT CASE WHEN EXISTS(SELECT * FROM T_PREVOYANCE_ETAB where ReferenceDSN = ? and CodeEtab = ?) THEN 1 ELSE 0 END";
        /// <summary>
        /// Only the row of that code on the given site is changed.
        /// </summary>
        public const string CodePrevoyanceEtablissementUpdate = "UPDATE T_PREVOYANCE_ETAB SET CodePrevoyance = ?, DeclarerDSN = ? where CodePrevoyance = ? and CodeEtab = ?";
        /// <summary>
        /// CodeEtab comes last here but second in the existence test above, so the same values are
        /// bound in a different order.
        /// </summary>
        public const string CodePrevoyanceEtablissementInsert = "INSERT T_PREVOYANCE_ETAB(CodePrevoyance, ReferenceDSN, DeclarerDSN, CodeEtab) VALUES (?,?,?,?)";
        /// <summary>
        /// Returns only the rows of the one establishment bound as CodeEtab.
        /// </summary>
        public const string CodePrevoyanceEtablissementSelect = "Select CodePrevoyance, ReferenceDSN, DeclarerDSN FROM T_PREVOYANCE_ETAB WHERE CodeEtab = ?";
        /// <summary>
        /// The establishment code is bound first here but last in the insert that follows.
        /// </summary>
        public const string CodePoPulationEtablissementExist = "SELECT CASE WHEN EXISTS(SELECT * FROM t_EtaPopulationCode WHERE CodeEtablissement = ? and CodePrevoyance =? and Code = ? ) THEN 1 ELSE 0 END";
        public const string CodePoPulationEtablissementInsert = "INSERT t_EtaPopulationCode (CodePrevoyance, intitule, Code, CodeEtablissement ) VALUES(?,?,?, ?)";

        // Requetes code prevoyance pour salariés
        public const string CodePrevoyanceSalarieExist = "SELECT CASE WHEN EXISTS(SELECT * FROM T_PREVOYANCESALARIE where ReferenceDSN = ? and NumSalarie = ?) THEN 1 ELSE 0 END";
        /// <summary>
        /// With no WHERE clause, this returns the contracts of every employee, one line per
        /// matching T_HST_DADSU row, with NbEnfant taken from that history table.
        /// </summary>
        public const string CodePrevoyanceSalarieSelect = "SELECT CodePrevoyance, DebutContrat, FinContrat, CodeOptionDSN, CodePopulationDSN, ReferenceDSN, NbAdultesAyantsDroit, NbAyantsDroitDSN, NbAutresAyantsDroit, NbEnfantCouvert, NbEnfant " +
                                                            "FROM T_PREVOYANCESALARIE JOIN T_HST_DADSU ON T_HST_DADSU.NumSalarie = T_PREVOYANCESALARIE.NumSalarie";
        /// <summary>
        /// Takes eleven values: the nine SET columns, ReferenceDSN again for the subquery, then
        /// NumSalarie. TOP 1 with no ORDER BY takes whichever matching T_Prevoyance row the server
        /// reads first. If none matches, the subquery is NULL, the comparison is never true and no
        /// row changes.
        /// </summary>
        public const string CodePrevoyanceSalarieUpdate = "UPDATE T_PREVOYANCESALARIE SET DebutContrat= ?, FinContrat = ?, CodeOptionDSN = ?, CodePopulationDSN = ?, ReferenceDSN = ?, NbAdultesAyantsDroit = ?, NbAyantsDroitDSN = ?, NbAutresAyantsDroit = ?, NbEnfantCouvert = ? where CodePrevoyance = (select TOP 1 CodePrevoyance FROM T_Prevoyance where ReferenceDSN = ?) and NumSalarie = ?";
        /// <summary>
        /// Writes NbEnfant on the employee's current DADSU row only.
        /// </summary>
        public const string CodePrevoyanceSalarieUpdateNbEnfant = "UPDATE T_HST_DADSU SET NbEnfant = ?  WHERE NumSalarie= ? AND InfoEnCours = 1";
        /// <summary>
        /// Takes eleven values: NumSalarie, the ReferenceDSN used to look up CodePrevoyance, then
        /// the nine contract values, where ReferenceDSN appears again. When no T_Prevoyance row
        /// matches, the subquery supplies NULL for CodePrevoyance.
        /// </summary>
        public const string CodePrevoyanceSalarieInsert = "INSERT T_PREVOYANCESALARIE ( NumSalarie, CodePrevoyance, DebutContrat , FinContrat , CodeOptionDSN , CodePopulationDSN , ReferenceDSN , NbAdultesAyantsDroit , NbAyantsDroitDSN , NbAutresAyantsDroit, NbEnfantCouvert ) " +
                                                            "VALUES (?,(select TOP 1 CodePrevoyance FROM T_Prevoyance where ReferenceDSN = ?),?,?,?,?,?,?,?,?,?)";

        // Requetes Cum Sal 
        public const string CumSalInsert = "IF NOT EXISTS (SELECT 1 FROM T_CUMSAL WHERE NumSalarie = ? and OpCstCumul = ?) BEGIN INSERT INTO T_CUMSAL(NumSalarie, OpCstCumul, ElementCumul) VALUES(?, ?, ?) END;";

        // Requetes Initiale pour T_CUMSAL
        public const string InitialiseAllCumSal = "insert into t_cumsal (NumSalarie, OpCstCumul, ElementCumul) select ?, codeoperande1, constante1 from t_cst where TypeConstante = 6 and CodeOperande1 not in (select OpCstCumul from t_cumsal where NumSalarie = ?)";

        // Requetes pour initialisation aprés recuperation info Salarié
        public const string SuppErreurTBanque = "DELETE FROM T_INFOBANQUE WHERE NumSalarie is NULL";
        /// <summary>
        /// Adds bank slot 1 for each employee that has none yet, one row per joined
        /// T_HST_ETABLISSEMENT row, so an employee with no establishment history gets no row.
        /// Because the filter uses NOT IN, a NULL NumSalarie among the slot-1 rows would exclude
        /// every employee; SuppErreurTBanque deletes such rows.
        /// </summary>
        public const string InsertBanque1 = "INSERT INTO T_INFOBANQUE(NumSalarie, CodePays, CodeEtab, Numero) " +
                                            "SELECT SA_CompteurNumero, 'FRA', CodeEtab, '1' FROM T_SAL join T_HST_ETABLISSEMENT ON(NumSalarie = SA_CompteurNumero) " +
                                            "where SA_CompteurNumero not in (select NumSalarie FROM T_INFOBANQUE where numero = 1)";
        /// <summary>
        /// Same statement for bank slot 2.
        /// </summary>
        public const string InsertBanque2 = "INSERT INTO T_INFOBANQUE(NumSalarie, CodePays, CodeEtab, Numero) " +
                                            "SELECT SA_CompteurNumero, 'FRA', CodeEtab, '2' FROM T_SAL join T_HST_ETABLISSEMENT ON(NumSalarie = SA_CompteurNumero) " +
                                            "where SA_CompteurNumero not in (select NumSalarie FROM T_INFOBANQUE where numero = 2)";
        /// <summary>
        /// Adds one empty row per employee that has none, so running it again adds nothing.
        /// </summary>
        public const string InsertZoneLibre = "INSERT INTO T_ZONESLIBRES(NumSalarie) SELECT SA_CompteurNumero FROM T_SAL WHERE SA_CompteurNumero NOT IN(SELECT NumSalarie FROM T_ZONESLIBRES)";
        /// <summary>
        /// Same pattern for T_FLAGINTERNE.
        /// </summary>
        public const string InsertFlagInterne = "INSERT INTO T_FLAGINTERNE(NumSalarie) SELECT SA_CompteurNumero FROM T_SAL WHERE SA_CompteurNumero NOT IN(SELECT NumSalarie FROM T_FLAGINTERNE)";
        /// <summary>
        /// The same Indice is bound twice: once as the inserted value and once to limit the
        /// existence check to that index, so each index is filled separately.
        /// </summary>
        public const string InsertZoneIRCANTEC = "INSERT INTO T_ZONESIRCANTEC(NumSalarie, Indice) SELECT SA_CompteurNumero, ? FROM T_SAL WHERE SA_CompteurNumero NOT IN(SELECT NumSalarie FROM T_ZONESIRCANTEC WHERE Indice = ?)";
        /// <summary>
        /// Works on IdHstArret values from T_HST_ARRET rather than on employees, with the same
        /// Indice bound twice.
        /// </summary>
        public const string InsertArret = "INSERT INTO T_Arret(IdHstArret, Indice) SELECT IdHstArret, ? FROM T_HST_ARRET WHERE IdHstArret NOT IN(SELECT IdHstArret FROM T_Arret WHERE Indice = ?)";
        /// <summary>
        /// Only the validity date is a parameter; BaremePAS 13 and PasDeTaux 1 are fixed, and
        /// employees with any existing T_SALARIE_TAUX_PAS row are skipped.
        /// </summary>
        public const string InsertSal_Taux_Pas = "INSERT INTO T_SALARIE_TAUX_PAS(NumSalarie, BaremePAS,PasDeTaux, DateValidite) SELECT SA_CompteurNumero, 13, 1, ? FROM T_SAL WHERE SA_CompteurNumero NOT IN(SELECT NumSalarie FROM T_SALARIE_TAUX_PAS)";

    }
}
