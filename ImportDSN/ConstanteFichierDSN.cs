/*
 * Names the dotted codes of the fields of the declaration file, each a block code such as
 * S21.G00.30 followed by a three-digit field number. The constants are grouped by block: company
 * (06), establishment (11), company social contracts (15), employee record (30), employment
 * contract (40) and employee social contracts (70). Four entries, one each for blocks 15, 30, 40
 * and 70, hold only the block code, with no field number. All values are compile-time constants,
 * so code that compares them with file lines sees a changed value only after recompiling.
 */
namespace ImportDSN
{
    /// <summary>
    /// The class has no access modifier, so it is internal and only this assembly can reach its
    /// constants. Being static, it cannot be instantiated.
    /// </summary>
    static class ConstanteFichierDSN
    {
        /// <summary>
        /// Block 06 fields run from 001 to 010 without gaps, and the company SIREN and main NIC
        /// come first.
        /// </summary>
        public const string CodeSiren = "S21.G00.06.001";
        public const string CodeNICPrincipal = "S21.G00.06.002";
        public const string CodeNAF2008 = "S21.G00.06.003";
        public const string Adresse = "S21.G00.06.004";
        public const string CodePostal = "S21.G00.06.005";
        public const string Commune = "S21.G00.06.006";
        public const string ComplementAdresse = "S21.G00.06.007";
        public const string BureauDistributeur = "S21.G00.06.008";
        public const string EffectifAu3112 = "S21.G00.06.009";
        public const string CodePays = "S21.G00.06.010";
        /// <summary>
        /// Block 11 fields 001 to 007 are contiguous, but the country code and the foreign
        /// distribution office jump to 015 and 016. A field number therefore cannot be worked out
        /// from where its constant sits in the list.
        /// </summary>
        public const string EtabCodeNIC = "S21.G00.11.001";
        public const string EtabCodeNAF2008 = "S21.G00.11.002";
        public const string EtabAdresse = "S21.G00.11.003";
        public const string EtabCodePostal = "S21.G00.11.004";
        public const string EtabCommune = "S21.G00.11.005";
        public const string EtabComplementAdresse = "S21.G00.11.006";
        public const string EtabBureauDistributeur = "S21.G00.11.007";
        public const string EtabCodePays = "S21.G00.11.015";
        public const string EtabBureauDistributeurEtranger = "S21.G00.11.016";

        // Contrat Sociaux
        public const string ContratSociauxSociete = "S21.G00.15";
        /// <summary>
        /// Each of these four field codes starts with the bare block code declared just above. A
        /// prefix test on that block code also matches them: for example, S21.G00.15.005 begins
        /// with S21.G00.15.
        /// </summary>
        public const string ContratSocialSocieteReference = "S21.G00.15.001";
        public const string ContratSocialSocieteCodeOrganisme = "S21.G00.15.002";
        public const string ContratSocialSocieteCodeDelegataire = "S21.G00.15.003";
        public const string ContratSocialSocieteIdTechnique = "S21.G00.15.005";

        // Fiche personnel
        public const string FichePersonnel = "S21.G00.30";
        /// <summary>
        /// Block 30 fields run from the social security number at 001 to the fiscal foreign-status
        /// field at 022. FPMatricule (019) and FPNumeroSecu (001) are distinct fields of the same
        /// block.
        /// </summary>
        public const string FPNumeroSecu = "S21.G00.30.001";
        public const string FPNomUsage = "S21.G00.30.002";
        public const string FPNomDeFamille = "S21.G00.30.003";
        public const string FPPrenom = "S21.G00.30.004";
        public const string FPSexe = "S21.G00.30.005";
        public const string FPDateNaissance = "S21.G00.30.006";
        public const string FPLieuDeNaissance = "S21.G00.30.007";
        public const string FPAdresse = "S21.G00.30.008";
        public const string FPCodePostal = "S21.G00.30.009";
        public const string FPCommune = "S21.G00.30.010";
        public const string FPCodePays = "S21.G00.30.011";
        public const string FPCodeDistributionEtranger = "S21.G00.30.012";
        public const string FPCodeDepartementNaissance = "S21.G00.30.014";
        public const string FPCodePaysDeNaissance = "S21.G00.30.015";
        public const string FPComplement = "S21.G00.30.016";
        public const string FPServiceDeDistribution = "S21.G00.30.017";
        public const string FPAdresseMail = "S21.G00.30.018";
        public const string FPMatricule = "S21.G00.30.019";
        public const string FPNTT = "S21.G00.30.020";
        public const string FPNombreEnfantACharge = "S21.G00.30.021";
        public const string FPStatutAEtrangerAuSensFiscal = "S21.G00.30.022";

        // Code des contrats
        public const string CodeDesContrats = "S21.G00.40";
        /// <summary>
        /// Block 40 fields range from 001 to 045 but do not follow every number: Emploi is 006
        /// while the next constant, NumeroContrat, is 009.
        /// </summary>
        public const string CTDateDebutContrat = "S21.G00.40.001";
        public const string CategorielConvention = "S21.G00.40.002";
        /// <summary>
        /// This identifier and RegimeComplémentaire further down contain accented letters, which C#
        /// accepts; callers must write them with the same accents.
        /// </summary>
        public const string CatégorielsAGIRCARRCO = "S21.G00.40.003";
        public const string CategorieSociopro = "S21.G00.40.004";
        public const string ComplementPCS = "S21.G00.40.005";
        public const string Emploi = "S21.G00.40.006";
        public const string NumeroContrat = "S21.G00.40.009";
        public const string DateFin = "S21.G00.40.010";
        public const string UniteTempsDeTravail = "S21.G00.40.011";
        public const string TempsDeTravailMensuel = "S21.G00.40.013";
        public const string ModaliteExerciceTravail = "S21.G00.40.014";
        public const string RegimeComplémentaire = "S21.G00.40.016";
        public const string CodeDADSUConventionCollective = "S21.G00.40.017";
        public const string RisqueMaladie = "S21.G00.40.018";
        public const string SiretDuLieuGeographique = "S21.G00.40.019";
        public const string RisqueVeillesse = "S21.G00.40.020";
        public const string CaisseCongePaye = "S21.G00.40.022";
        public const string DeductionForfaitaire = "S21.G00.40.023";
        public const string StatutALEtranger = "S21.G00.40.024";
        public const string MotifExclusionDSN = "S21.G00.40.025";
        public const string CodeStatutEmploi = "S21.G00.40.026";
        public const string CodeAffectation = "S21.G00.40.027";
        public const string NumeroEmployeur = "S21.G00.40.028";
        public const string EmployeurPublic = "S21.G00.40.029";
        public const string DateAdhesion = "S21.G00.40.030";
        public const string DateDenonciation = "S21.G00.40.031";
        public const string DateConventionGestion = "S21.G00.40.032";
        public const string NumeroConvension = "S21.G00.40.033";
        public const string MutuelCodeDelegataire = "S21.G00.40.035";
        public const string EmploiMultiple = "S21.G00.40.036";
        public const string MultiEmployeurs = "S21.G00.40.037";
        public const string Metier = "S21.G00.40.038";
        public const string RisqueAccidentTravail = "S21.G00.40.039";
        public const string CodeRisqueTarificationAT = "S21.G00.40.040";
        public const string QalificationClassification = "S21.G00.40.041";
        public const string TauxRisqueTarificationAT = "S21.G00.40.043";
        public const string RemunerationPourboire = "S21.G00.40.045";

        // Contrats sociaux
        public const string ContratSociauxSalaries = "S21.G00.70";
        /// <summary>
        /// Block 70 fields start at 004 and end at 015, with the contract start and end dates last.
        /// </summary>
        public const string ContratSocialSalarieCodeOption = "S21.G00.70.004";
        public const string ContratSocialSalarieCodePopulation = "S21.G00.70.005";
        public const string ContratSocialSalarieEnfantCharge = "S21.G00.70.007";
        public const string ContratSocialSalarieAdulteAyantDroit = "S21.G00.70.008";
        public const string ContratSocialSalarieAyantDroit = "S21.G00.70.009";
        public const string ContratSocialSalarieAyantDroitAutres = "S21.G00.70.010";
        public const string ContratSocialSalarieEnfantAyantDroit = "S21.G00.70.011";
        public const string ContratSocialSalarieIdTechAffiliation = "S21.G00.70.012";
        public const string ContratSocialSalarieIdTechAdhesion = "S21.G00.70.013";
        public const string ContratSocialSalarieDateDebut = "S21.G00.70.014";
        public const string ContratSocialSalarieDateFin = "S21.G00.70.015";
    }
}
