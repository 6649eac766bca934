/*
 * Writes one contract to T_PREVOYANCE at company level and to T_PREVOYANCE_ETAB for each
 * establishment, matching rows on the Reference field, which is stored as ReferenceDSN. At company
 * level a contract is either read back by its reference, which copies the stored CodePrevoyance
 * into IdContratSocial, or inserted under the first free generated code. The establishment insert
 * then reuses that IdContratSocial with the same reference. The database methods take an open
 * DbConnection and build their commands through ConnexionSql, so values are bound in the order of
 * the question marks. Errors come back as a SystemException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;


namespace ImportDSN
{
    public class ContratSocial
    {
        /// <summary>
        /// Holds the CodePrevoyance key of the company-level row. It stays null until
        /// LoadContratSocialSociete finds a row or InsertInDBSociete allocates a code.
        /// </summary>
        public string IdContratSocial;
        public string IntituleContratSocial;
        public TypeContratSocial Type;
        public string CodeOrganismeContratSocial;
        public string CodeDelegataire;
        public string IdTechnique;
        /// <summary>
        /// Match key stored as ReferenceDSN. ExistInDbSocieteReferenceDSN, LoadContratSocialSociete
        /// and ExistInDbEtablissement all look rows up by this value.
        /// </summary>
        public string Reference;
        public bool Nouveau;
        /// <summary>
        /// Starts as an empty list, so callers can add codes without a null check.
        /// </summary>
        public List<CodePopulation> FListCodePopulation = new List<CodePopulation>() ;

        public ContratSocial(TypeContratSocial aTypeContratSocial, bool aNouveau = false)
        {
            Type = aTypeContratSocial;
            Nouveau = aNouveau;
        }

        /// <summary>
        /// With this constructor, Type keeps its default enum value.
        /// </summary>
        public ContratSocial(bool aNouveau = false)
        {
            Nouveau = aNouveau;
        }

        /// <summary>
        /// Finds the first free code by trying 1, 2, 3 and so on, each padded to 10 characters by
        /// AjouteEspace with "G". The search makes one query per candidate.
        /// </summary>
        public string GetCodePrevoyance(DbConnection aConnexionDB)
        {
            int i = 1;
            // If rows exist for the padded forms of 1 and 2 but not of 3, ExistInDbSociete is
            // called three times and the padded form of 3 is returned. The padding call is
            // repeated for the return, so the result is the value last tested.
            while (ExistInDbSociete(aConnexionDB, FonctionGenerale.AjouteEspace(i.ToString(), "G", 10)) == true)
            {
                i++;
            }
            return FonctionGenerale.AjouteEspace(i.ToString(), "G", 10);
        }

        /// <summary>
        /// Tests a candidate code given as an argument, not this contract's own fields, so
        /// GetCodePrevoyance can probe codes before IdContratSocial is set.
        /// </summary>
        public bool ExistInDbSociete(DbConnection aConnexionDB, string aCodePrevoyance)
        {
            try
            {
                using (var cmd =
                    ConnexionSql.CreateDbCommand(
                        "SELECT CASE WHEN EXISTS(SELECT * FROM T_PREVOYANCE where CodePrevoyance = ?) THEN 1 ELSE 0 END"
                        , aConnexionDB)
                    )
                {
                    ConnexionSql.NewParameter(cmd, "@CodePrevoyance", aCodePrevoyance);
                    return (int)cmd.ExecuteScalar() == 1;
                }
            }
            catch
            {
                throw new SystemException("Probleme de controle de l'existance pour le contrat social Societe");
            }
        }

        public bool ExistInDbSocieteReferenceDSN(DbConnection aConnexionDB)
        {
            try
            {
                using (var cmd =
                    ConnexionSql.CreateDbCommand(
                        "SELECT CASE WHEN EXISTS(SELECT * FROM T_PREVOYANCE where ReferenceDSN = ?) THEN 1 ELSE 0 END"
                        , aConnexionDB)
                    )
                {
                    // A null Reference is bound as DBNull, and under standard SQL null comparison
                    // ReferenceDSN = NULL is never true, so the result is then false.
                    ConnexionSql.NewParameter(cmd, "@ReferenceDSN", Reference);
                    return (int)cmd.ExecuteScalar() == 1;
                }
            }
            catch
            {
                throw new SystemException("Probleme de controle de l'existance pour le contrat social Societe");
            }
        }

        /// <summary>
        /// IdContratSocial is left unchanged when no row matches the reference. When several rows
        /// match, only the first is read.
        /// </summary>
        public void LoadContratSocialSociete(DbConnection aConnexionDB)
        {
            try
            {
                using (var cmd =
                    ConnexionSql.CreateDbCommand(
                        @"SELECT CodePrevoyance FROM T_PREVOYANCE where ReferenceDSN = ?"
                        , aConnexionDB)
                    )
                {
                    ConnexionSql.NewParameter(cmd, "@Reference", Reference);
                    using (var reader = cmd.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            reader.Read();
                           // GetString throws if CodePrevoyance is NULL, and the error surfaces as
                           // the SystemException below.
                           IdContratSocial = reader.GetString(reader.GetOrdinal("CodePrevoyance"));
                        }
                    }
                }
            }
            catch
            {
                throw new SystemException("Probleme de lecture des contrats social société");
            }
        }

        public void InsertInDBSociete(DbConnection aConnexionDB)
        {
            try
            {
                // The code is allocated before the insert, so two concurrent imports could pick
                // the same free code.
                IdContratSocial = GetCodePrevoyance(aConnexionDB);
                // For example, an allocated code C gives the label "Contrat Social C".
                IntituleContratSocial = "Contrat Social " + IdContratSocial;
                // The label is written to the console as a progress trace.
                Console.WriteLine(IntituleContratSocial);
                using (var cmd =
                    ConnexionSql.CreateDbCommand(
                        @"INSERT T_PREVOYANCE(CodePrevoyance, Intitule, ReferenceDSN, DeclarerDSN) VALUES(?,?,?,1)"
                        , aConnexionDB)
                    )
                {
                    // The three parameters fill the three question marks. DeclarerDSN is the
                    // literal 1 and takes no parameter.
                    ConnexionSql.NewParameter(cmd, "@CodePrevoyance", IdContratSocial);
                    ConnexionSql.NewParameter(cmd, "@Intitule", IntituleContratSocial);
                    ConnexionSql.NewParameter(cmd, "@ReferenceDSN", Reference);
                    cmd.ExecuteNonQuery();
                }
            }
            catch
            {
                throw new SystemException("Probleme d'ajout du contrat social Societe");
            }
        }

        public bool ExistInDbEtablissement(DbConnection aConnexionDB, string aCodeEtab)
        {
            try
            {
                using (var cmd =
                    ConnexionSql.CreateDbCommand(
                        
                            "SELECT CASE WHEN EXISTS(SELECT * FROM T_PREVOYANCE_ETAB where ReferenceDSN = ? and CodeEtab = ?) THEN 1 ELSE 0 END"
                        , aConnexionDB)
                    )
                {
                    // Bound in placeholder order, reference first and then establishment. The
                    // match is on this pair, not on CodePrevoyance.
                    ConnexionSql.NewParameter(cmd, "@Reference", Reference);
                    ConnexionSql.NewParameter(cmd, "@CodeEtab", aCodeEtab);
                    return (int)cmd.ExecuteScalar() == 1;
                }
            }
            catch
            {
                throw new SystemException("Probleme de controle de l'existance pour le contrat social Etablissement");
            }
        }
        /// <summary>
        /// IdContratSocial must already be set, by LoadContratSocialSociete or InsertInDBSociete,
        /// or a null is inserted as the code.
        /// </summary>
        public void InsertInDBEtablissement(DbConnection aConnexionDB, string aCodeEtab)
        {
            try
            {
                // The insert does no existence check of its own. ExistInDbEtablissement tests the
                // same Reference and CodeEtab pair.
                using (var cmd =
                    ConnexionSql.CreateDbCommand(
                        @"INSERT T_PREVOYANCE_ETAB(CodePrevoyance, ReferenceDSN, DeclarerDSN, CodeEtab) VALUES (?,?,?,?)"
                        , aConnexionDB)
                    )
                {
                    ConnexionSql.NewParameter(cmd, "@CodePrevoyance", IdContratSocial);
                    ConnexionSql.NewParameter(cmd, "@ReferenceDSN", Reference);
                    // The flag is sent as a bound true value, while the company insert writes a
                    // literal 1.
                    ConnexionSql.NewParameter(cmd, "@AdeclarerDSN", true);
                    ConnexionSql.NewParameter(cmd, "@CodeEtab", aCodeEtab);
                    cmd.ExecuteNonQuery();
                }
            }
            catch
            {
                throw new SystemException("Probleme d'ajout du contrat social Etablissement");
            }
        }

    }
}
