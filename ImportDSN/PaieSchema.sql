-- The part of the payroll database that the DSN import reads and writes, in PostgreSQL (the
-- stand-in for the payroll program's SQL Server; see stubs/paie-db.sh).

-- Company, payroll period and code masks (one row each)
CREATE TABLE T_PSC (NoSiret varchar, CodeNAF2008 varchar, Rue1 varchar, CodePostal varchar, Commune varchar,
  Rue2 varchar, BureauDistributeur varchar, Effectif3112 int, CodePays varchar, Pays varchar, CodeEtab varchar);
INSERT INTO T_PSC (NoSiret) VALUES ('');
CREATE TABLE T_PAI (MoisEnCours int, AnneeEnCours int,
  PP_05FORME varchar, PP_05JUSTIFICATION int, PP_05LONGUEUR int, PP_10FORME varchar, PP_10JUSTIFICATION int, PP_10LONGUEUR int);
INSERT INTO T_PAI VALUES (1, 2026, 'EEEEEEEEEE', 0, 5, 'EEEEEEEEEE', 1, 10);
CREATE VIEW V_STRUCTUREMASQUE_PAI AS
  SELECT PP_05FORME, PP_05JUSTIFICATION, PP_05LONGUEUR, PP_10FORME, PP_10JUSTIFICATION, PP_10LONGUEUR FROM T_PAI;
CREATE TABLE T_PAYS (Code varchar, CodeISO2 varchar, Intitule varchar);
INSERT INTO T_PAYS VALUES ('FRA', 'FR', 'France');
CREATE TABLE T_GeneratorID (Classe varchar, Valeur int);

-- Collective agreements, establishments, AT rates
CREATE TABLE T_COL (CodeConvention varchar, Intitule varchar, CodeDADSU varchar);
CREATE TABLE T_ETA (CodeEtab varchar, Intitule varchar, SIREN varchar, NIC varchar, CodeNAF2008 varchar, Rue1 varchar,
  CodePostal varchar, Commune varchar, Rue2 varchar, BureauDistributeur varchar, CodePays varchar,
  CodeDistribuALEtranger varchar, Visible smallint, TaxeSurSalaire smallint, ContribSupplemDApprent smallint,
  AssujTaxeProf smallint, AssujFormationProf smallint);
CREATE TABLE T_TARIFICATIONAT (CodeEtab varchar, Indice smallint, CodeRisque varchar, TauxRisque real);
CREATE TABLE t_ClassificationQualif (Code varchar, Convention smallint, INTITULE varchar);

-- Social contracts (prévoyance) and their populations
CREATE TABLE T_PREVOYANCE (CodePrevoyance varchar, Intitule varchar, ReferenceDSN varchar, DeclarerDSN smallint);
CREATE TABLE T_PREVOYANCE_ETAB (CodePrevoyance varchar, ReferenceDSN varchar, DeclarerDSN smallint, CodeEtab varchar);
CREATE TABLE t_PopulationCode (CodePrevoyance varchar, intitule varchar, Code varchar);
CREATE TABLE t_EtaPopulationCode (CodePrevoyance varchar, intitule varchar, Code varchar, CodeEtablissement varchar);
CREATE TABLE T_PREVOYANCESALARIE (NumSalarie int, CodePrevoyance varchar, DebutContrat timestamp, FinContrat timestamp,
  CodeOptionDSN varchar, CodePopulationDSN varchar, ReferenceDSN varchar, NbAdultesAyantsDroit varchar,
  NbAyantsDroitDSN varchar, NbAutresAyantsDroit varchar, NbEnfantCouvert varchar);

-- Employees and their history
CREATE TABLE T_SAL (SA_CompteurNumero serial PRIMARY KEY, MatriculeSalarie varchar, Civilite varchar, Nom varchar,
  NomJeuneFille varchar, Prenom varchar, Confidentialite smallint, Rue1 varchar, CommuneNaissance varchar,
  CodePostal varchar, Commune varchar, CodePays varchar, EMail varchar, Rue2 varchar, BureauDistributeur varchar,
  CodeDistribuALEtranger varchar, CodeFonctionEntreprise varchar, EtatPaie smallint, MoisAnciennetePoste int,
  MoisAncienneteSociete int, MoisAncienBrancheOuSecteur int, MoisAncienneteEtablissement int,
  MoisAncienneteGroupe int, BanqueActive smallint, MoisDeClotureDesConges int, DebutDePriseDesConges int,
  DureeDePriseDesConges int);
CREATE TABLE T_HST_SECU (NumSalarie int, NoSecu varchar, NoTechnique varchar, AlsaceMoselle smallint, cle varchar, InfoEnCours smallint);
CREATE TABLE T_HST_FAMILLE (NumSalarie int, DateNaissance timestamp, DeptNaissance varchar, CodePaysNaissance varchar, InfoEnCours smallint);
CREATE TABLE T_HST_ETABLISSEMENT (NumSalarie int, CodeEtab varchar, DateEntree timestamp, DateSortie timestamp,
  LieuDeTravailDifferent smallint, InfoEnCours smallint, CodeTypeEntree varchar);
CREATE TABLE T_HST_DADSU (NumSalarie int, NbEnfant varchar, StatutALetrangerFiscal smallint, CodeInsee varchar,
  CategorielConvention smallint, ComplementsPCS varchar, StatutCategoriel smallint, CodeRisqueMaladie varchar,
  SiretLieuDeTravail varchar, CodeRisqueVPat varchar, TauxDeduction float, CodeStatutDemploi smallint,
  CodeAffectation varchar, NumeroEmployeurPublic varchar, CodeAssujetEmployeurPublic smallint, DateAdhesion timestamp,
  DateDenonciation timestamp, DateEffetDeConventionDeGestion timestamp, NumeroDeConventionDeGestion varchar,
  CodeDelegMutuelle varchar, CodeEmploisMultiples smallint, MultiEmployeursNonConnu smallint, CodeMetier varchar,
  CodeRisqueAT varchar, AuPourboire smallint, CodeClassification varchar, Convention smallint,
  DateEntreeProfession timestamp, AncienneteProfession int, InfoEnCours smallint, CodeExtension smallint);
CREATE TABLE T_HST_Contrat (NumSalarie int, IDHstContrat int, DateDebutContrat timestamp, RefContratOuNoContratMi varchar,
  DateFinContrat timestamp, InfoEnCours smallint);
CREATE TABLE T_HST_Affectation (NumSalarie int, EmploiOccupe varchar, DateEntreePoste timestamp, DateSortiePoste timestamp, InfoEnCours smallint);
CREATE TABLE T_HST_Salaire (NumSalarie int, ModaliteDeRemuneration smallint, ModaliteDExerciceDuTravail smallint,
  MotifDExclusionDSN varchar, QuotiteDeTravailMensuelle bytea, InfoEnCours smallint, PeriodiciteDePaiement smallint,
  ModaliteDeLActivite smallint);
CREATE TABLE T_HST_InfosSociete (NumSalarie int, DateEmbauche timestamp, DateDepart timestamp, Convention varchar,
  DateAnciennete timestamp, InfoEnCours smallint);
CREATE TABLE T_HST_MEDECINE (NumSalarie int, Aptitude smallint, InfoEnCours smallint);
CREATE TABLE T_HST_ACCIDENTTRAVAIL (NumSalarie int, InfoEnCours smallint);
CREATE TABLE T_HST_NATIONALITE (NumSalarie int, InfoEnCours smallint);
CREATE TABLE T_HST_POSTE (NumSalarie int, InfoEnCours smallint);
CREATE TABLE T_HST_BTP (NumSalarie int, InfoEnCours smallint);
CREATE TABLE T_HST_ARRET (IdHstArret serial PRIMARY KEY, NumSalarie int, InfoEnCours smallint);
CREATE TABLE T_Declaratif (NumSalarie int, TravailALetranger smallint, CodeCaisseDeCongesPayes varchar, TauxAT int, DUCSCategorieEffectifs int);

-- Cumulative values and per-employee defaults
CREATE TABLE t_cst (CodeOperande1 int, constante1 bytea, TypeConstante int);
CREATE TABLE T_CUMSAL (NumSalarie int, OpCstCumul int, ElementCumul bytea);
CREATE TABLE T_INFOBANQUE (NumSalarie int, CodePays varchar, CodeEtab varchar, Numero int);
CREATE TABLE T_ZONESLIBRES (NumSalarie int);
CREATE TABLE T_FLAGINTERNE (NumSalarie int);
CREATE TABLE T_ZONESIRCANTEC (NumSalarie int, Indice int);
CREATE TABLE T_Arret (IdHstArret int, Indice int);
CREATE TABLE T_SALARIE_TAUX_PAS (NumSalarie int, BaremePAS int, PasDeTaux int, DateValidite timestamp);
