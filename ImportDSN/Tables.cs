/*
 * Copies employee data taken from a DSN import into the payroll database's per-employee tables,
 * and keeps the list of collective agreements that import refers to. Each Table class holds the
 * values read for one target table and writes them for a given employee number with either
 * InsertInDB or UpdateInDB, turning raw DSN codes into stored values through code-list lookups and
 * a few hard-coded defaults. Inserted history rows carry InfoEnCours = 1, and the updates rewrite
 * only the row with that flag. ListConventionCollective loads existing agreements first, so that
 * later Add calls can reject codes already stored, then gives ids to entries lacking one and
 * inserts the entries flagged as new.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;

namespace ImportDSN
{
    /// <summary>
    /// Holds the social security values for one employee; they go to T_HST_SECU together with a
    /// check key computed from the number itself.
    /// </summary>
    public class TableSecu
    {
        public String FNumeroSecu;
        public String FNTT;
        public String RegimeComplémentaire;

        /// <summary>
        /// The SQL uses unnamed ? markers, so values bind in the order they are added, which must
        /// follow the column list: employee, number, technical number, the S0598 lookup of
        /// RegimeComplémentaire, then the key.
        /// </summary>
        public void InsertInDB(DbConnection aConnexionDB, int aNumSalarie)
        {
            using (DbCommand MyRequeteInsert = ConnexionSql.CreateDbCommand("INSERT INTO T_HST_SECU(NumSalarie, NoSecu, NoTechnique, AlsaceMoselle, cle, InfoEnCours) VALUES(?,?,?,?,?,1)", aConnexionDB))
            {
                ConnexionSql.NewParameter(MyRequeteInsert, "@FPNumSalarie", aNumSalarie);
                ConnexionSql.NewParameter(MyRequeteInsert, "@FPNumeroSecu", FNumeroSecu);
                ConnexionSql.NewParameter(MyRequeteInsert, "@FPNTT", FNTT);
                ConnexionSql.NewParameter(MyRequeteInsert, "@FAlsaceMosel", FonctionGenerale.GetValueComboMessXml("S0598", RegimeComplémentaire));
                // The key is always derived from FNumeroSecu rather than read from the import, so
                // the number and its key are written together.
                ConnexionSql.NewParameter(MyRequeteInsert, "@Cle", FonctionGenerale.CleSecuriteSociale(FNumeroSecu));
                MyRequeteInsert.ExecuteNonQuery();
            }

        }

        /// <summary>
        /// Same values as the insert, but the employee number is added last because its marker sits
        /// in the WHERE clause after the four SET markers.
        /// </summary>
        public void UpdateInDB(DbConnection aConnexionDB, int aNumSalarie)
        {
            using (DbCommand MyRequeteUpdate = ConnexionSql.CreateDbCommand("UPDATE T_HST_SECU SET NoSecu= ?, NoTechnique=?, AlsaceMoselle=?, cle=? WHERE NumSalarie = ? AND InfoEnCours = 1", aConnexionDB))
            {
                ConnexionSql.NewParameter(MyRequeteUpdate, "@FPNumeroSecu", FNumeroSecu);
                ConnexionSql.NewParameter(MyRequeteUpdate, "@FPNTT", FNTT);
                ConnexionSql.NewParameter(MyRequeteUpdate, "@FAlsaceMosel", FonctionGenerale.GetValueComboMessXml("S0598", RegimeComplémentaire));
                ConnexionSql.NewParameter(MyRequeteUpdate, "@Cle", FonctionGenerale.CleSecuriteSociale(FNumeroSecu));
                ConnexionSql.NewParameter(MyRequeteUpdate, "@FPNumSalarie", aNumSalarie);
                MyRequeteUpdate.ExecuteNonQuery();
            }

        }

    }
    /// <summary>
    /// Working-time values for one employee, written to T_HST_Salaire.
    /// </summary>
    public class TableSalaire
    {
        public String UniteTempsDeTravail;
        public String TempsDeTravailMensuel;
        public String ModaliteExerciceTravail;
        public String MotifExclusionDSN;

        public void InsertInDB(DbConnection aConnexionDB, int aNumSalarie)
        {
            using (DbCommand MyRequeteInsert = ConnexionSql.CreateDbCommand("INSERT INTO T_HST_Salaire(NumSalarie, ModaliteDeRemuneration, ModaliteDExerciceDuTravail, MotifDExclusionDSN, QuotiteDeTravailMensuelle, InfoEnCours, PeriodiciteDePaiement, ModaliteDeLActivite) VALUES(?, ?,?, ?, ? ,1, ?, ?)", aConnexionDB))
            {
                ConnexionSql.NewParameter(MyRequeteInsert, "@FPNumSalarie", aNumSalarie);
                ConnexionSql.NewParameter(MyRequeteInsert, "@ModaliteDeRemuneration", FonctionGenerale.GetValueComboMessXml("S0542", UniteTempsDeTravail));
                // A missing exercise mode or the code "99" is replaced by "90" before the S0540
                // lookup; any other code is looked up as it stands.
                ConnexionSql.NewParameter(MyRequeteInsert, "@FPModaliteExerciceTravail", FonctionGenerale.GetValueComboMessXml("S0540", ModaliteExerciceTravail == null || ModaliteExerciceTravail == "99" ? "90" : ModaliteExerciceTravail));
                ConnexionSql.NewParameter(MyRequeteInsert, "@FPMotifExclusionDSN", MotifExclusionDSN);
                // The monthly working time is parsed from text into a double, and
                // Constante.ConvertToByteArray turns it into bytes before it is stored.
                ConnexionSql.NewParameter(MyRequeteInsert, "@FPTempsDeTravailMensuel", Constante.ConvertToByteArray(FonctionGenerale.StrToDoubleMultiLanguage(TempsDeTravailMensuel)));
                // Payment frequency and activity mode are not taken from the import: the insert
                // always looks up the fixed codes "16" in S0541 and "90" in S0543.
                ConnexionSql.NewParameter(MyRequeteInsert, "@FPPeriodicite", FonctionGenerale.GetValueComboMessXml("S0541",  "16"));
                ConnexionSql.NewParameter(MyRequeteInsert, "@FPModalite", FonctionGenerale.GetValueComboMessXml("S0543", "90"));

                MyRequeteInsert.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Rewrites only the four imported columns of the current row; the frequency and activity
        /// mode written by the insert are left as they are.
        /// </summary>
        public void UpdateInDB(DbConnection aConnexionDB, int aNumSalarie)
        {
            using (DbCommand MyRequeteUpdate = ConnexionSql.CreateDbCommand("UPDATE T_HST_Salaire SET ModaliteDeRemuneration = ?, ModaliteDExerciceDuTravail = ?, MotifDExclusionDSN = ?, QuotiteDeTravailMensuelle = ? WHERE NumSalarie = ? AND InfoEnCours = 1", aConnexionDB))
            {

                ConnexionSql.NewParameter(MyRequeteUpdate, "@ModaliteDeRemuneration", FonctionGenerale.GetValueComboMessXml("S0542", UniteTempsDeTravail));
                // Same substitution as the insert: null or "99" becomes "90" before the lookup.
                ConnexionSql.NewParameter(MyRequeteUpdate, "@FPModaliteExerciceTravail", FonctionGenerale.GetValueComboMessXml("S0540", ModaliteExerciceTravail == null || ModaliteExerciceTravail == "99" ? "90" : ModaliteExerciceTravail));
                ConnexionSql.NewParameter(MyRequeteUpdate, "@FPMotifExclusionDSN", MotifExclusionDSN);
                ConnexionSql.NewParameter(MyRequeteUpdate, "@FPTempsDeTravailMensuel", Constante.ConvertToByteArray(FonctionGenerale.StrToDoubleMultiLanguage(TempsDeTravailMensuel)));
                ConnexionSql.NewParameter(MyRequeteUpdate, "@FPNumSalarie", aNumSalarie);
                MyRequeteUpdate.ExecuteNonQuery();
            }

        }



    }
    /// <summary>
    /// Birth data for one employee, written to T_HST_FAMILLE.
    /// </summary>
    public class TableFamille
    {
        public DateTime FDateNaissance;
        public String FDepartementNaissance;
        public String FCodePaysDeNaissance;
        public void InsertInDB(DbConnection aConnexionDB, int aNumSalarie)
        {
            using (DbCommand MyRequeteInsert = ConnexionSql.CreateDbCommand("INSERT INTO T_HST_FAMILLE(NumSalarie, DateNaissance, DeptNaissance, CodePaysNaissance, InfoEnCours)VALUES(?,?,?,?,1)", aConnexionDB))
            {
                ConnexionSql.NewParameter(MyRequeteInsert, "@FPNumSalarie", aNumSalarie);
                ConnexionSql.NewParameter(MyRequeteInsert, "@FPDateNaissance", FDateNaissance);
                ConnexionSql.NewParameter(MyRequeteInsert, "@FPDepartementNaissance", FDepartementNaissance);
                ConnexionSql.NewParameter(MyRequeteInsert, "@FPCodePaysDeNaissance", FCodePaysDeNaissance);
                MyRequeteInsert.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The employee number is bound last to match the WHERE marker that follows the three SET
        /// markers.
        /// </summary>
        public void UpdateInDB(DbConnection aConnexionDB, int aNumSalarie)
        {
            using (DbCommand MyRequeteUpdate = ConnexionSql.CreateDbCommand("UPDATE T_HST_FAMILLE SET DateNaissance=?, DeptNaissance=?, CodePaysNaissance=? WHERE NumSalarie = ? AND InfoEnCours = 1", aConnexionDB))
            {
                ConnexionSql.NewParameter(MyRequeteUpdate, "@FPDateNaissance", FDateNaissance);
                ConnexionSql.NewParameter(MyRequeteUpdate, "@FPCodeDepartementNaissance", FDepartementNaissance);
                ConnexionSql.NewParameter(MyRequeteUpdate, "@FPCodePaysDeNaissance", FCodePaysDeNaissance);
                ConnexionSql.NewParameter(MyRequeteUpdate, "@FPNumSalarie", aNumSalarie);
                MyRequeteUpdate.ExecuteNonQuery();
            }

        }
    }

    /// <summary>
    /// Establishment assignment for one employee; the dates are kept as the imported strings and
    /// converted when the parameters are added.
    /// </summary>
    public class TableEtablissement
    {
        public String FCodeEtab;
        public String DateEntree;
        public String DateFin;
        public Boolean LieuDeTravailDifferent;

        public void InsertInDB(DbConnection aConnexionDB, int aNumSalarie)
        {
            // Besides the imported values, every inserted row gets the fixed entry type 'EM' and
            // the current-row flag.
            using (DbCommand MyRequeteInsert = ConnexionSql.CreateDbCommand("INSERT INTO T_HST_ETABLISSEMENT(NumSalarie, CodeEtab, DateEntree, DateSortie,LieuDeTravailDifferent, InfoEnCours, CodeTypeEntree) VALUES(?,?,?,?,?,1, 'EM')", aConnexionDB))
            {
                ConnexionSql.NewParameter(MyRequeteInsert, "@FPNumSalarie", aNumSalarie);
                ConnexionSql.NewParameter(MyRequeteInsert, "@FPCodeEtab", FCodeEtab);
                FonctionGenerale.AddParamDate(MyRequeteInsert, "DateEntree", DateEntree);
                FonctionGenerale.AddParamDate(MyRequeteInsert, "DateFin", DateFin);
                // The boolean is stored as a byte, false as 0 and true as 1.
                ConnexionSql.NewParameter(MyRequeteInsert, "@FPLieuDeTravailDifferent", Convert.ToByte(LieuDeTravailDifferent));
                MyRequeteInsert.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// CodeTypeEntree is not rewritten, so the 'EM' set by the insert stays on the row.
        /// </summary>
        public void UpdateInDB(DbConnection aConnexionDB, int aNumSalarie)
        {
            using (DbCommand MyRequeteUpdate = ConnexionSql.CreateDbCommand("UPDATE T_HST_ETABLISSEMENT SET CodeEtab = ?, DateEntree = ?, DateSortie = ?, LieuDeTravailDifferent = ?  WHERE NumSalarie = ? AND InfoEnCours = 1", aConnexionDB))
            {

                ConnexionSql.NewParameter(MyRequeteUpdate, "@FPCodeEtab", FCodeEtab);
                FonctionGenerale.AddParamDate(MyRequeteUpdate, "DateEntree", DateEntree);
                FonctionGenerale.AddParamDate(MyRequeteUpdate, "DateFin", DateFin);
                ConnexionSql.NewParameter(MyRequeteUpdate, "@FPLieuDeTravailDifferent", Convert.ToByte(LieuDeTravailDifferent));
                ConnexionSql.NewParameter(MyRequeteUpdate, "@FPNumSalarie", aNumSalarie);
                MyRequeteUpdate.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// Hiring, leaving and seniority dates for one employee, plus the DADSU code of the collective
    /// agreement.
    /// </summary>
    public class TableInfoSociete
    {
        public String DateEmbauche;
        public String DateFin;
        public String CodeDADSUConventionCollective;
        public String DateAnciennete;

        public void InsertInDB(DbConnection aConnexionDB, int aNumSalarie)
        {
            // The agreement column is not filled from the DADSU code directly: a subquery on T_COL
            // turns that code into its CodeConvention, and if no T_COL row matches, the scalar
            // subquery gives NULL.
            using (DbCommand MyRequeteInsert = ConnexionSql.CreateDbCommand("INSERT INTO T_HST_InfosSociete(NumSalarie, DateEmbauche, DateDepart, Convention, DateAnciennete, InfoEnCours) VALUES(?,?, ?, (select CodeConvention FROM T_COL WHERE CodeDADSU=?), ? ,1)", aConnexionDB))
            {
                ConnexionSql.NewParameter(MyRequeteInsert, "@FPNumSalarie", aNumSalarie);
                FonctionGenerale.AddParamDate(MyRequeteInsert, "DateEmbauche", DateEmbauche);
                FonctionGenerale.AddParamDate(MyRequeteInsert, "DateFin", DateFin);
                ConnexionSql.NewParameter(MyRequeteInsert, "@FPCodeDADSUConventionCollective", CodeDADSUConventionCollective);
                FonctionGenerale.AddParamDate(MyRequeteInsert, "DateAnciennete", DateAnciennete);
                MyRequeteInsert.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Same conversion through T_COL as the insert; the employee number comes after the four
        /// SET values.
        /// </summary>
        public void UpdateInDB(DbConnection aConnexionDB, int aNumSalarie)
        {
            using (DbCommand MyRequeteUpdate = ConnexionSql.CreateDbCommand("UPDATE T_HST_InfosSociete SET DateEmbauche = ?, DateDepart = ?, Convention = (select CodeConvention FROM T_COL WHERE CodeDADSU=?), DateAnciennete = ? WHERE NumSalarie = ? AND InfoEnCours = 1", aConnexionDB))
            {
                FonctionGenerale.AddParamDate(MyRequeteUpdate, "DateEmbauche", DateEmbauche);
                FonctionGenerale.AddParamDate(MyRequeteUpdate, "DateFin", DateFin);
                ConnexionSql.NewParameter(MyRequeteUpdate, "@FPCodeDADSUConventionCollective", CodeDADSUConventionCollective);
                FonctionGenerale.AddParamDate(MyRequeteUpdate, "DateAnciennete", DateAnciennete);
                ConnexionSql.NewParameter(MyRequeteUpdate, "@FPNumSalarie", aNumSalarie);
                MyRequeteUpdate.ExecuteNonQuery();
            }

        }

    }

    /// <summary>
    /// Declarative values for one employee, written to T_Declaratif.
    /// </summary>
    public class TableDeclaratif
    {
        public String StatutALEtranger;
        public String CaisseCongePaye;
        public String TravailALetranger;
        public String IndiceTauxAt;

        public void InsertInDB(DbConnection aConnexionDB, int aNumSalarie)
        {
            // DUCSCategorieEffectifs is always inserted as 2, and this table has no InfoEnCours
            // column in the statement.
            using (DbCommand MyRequeteInsert = ConnexionSql.CreateDbCommand("INSERT INTO T_Declaratif(NumSalarie, TravailALetranger, CodeCaisseDeCongesPayes, TauxAT, DUCSCategorieEffectifs) VALUES(?,?, ?, ?, 2 )", aConnexionDB))
            {
                ConnexionSql.NewParameter(MyRequeteInsert, "@FPNumSalarie", aNumSalarie);
                ConnexionSql.NewParameter(MyRequeteInsert, "@TravailALetranger", FonctionGenerale.GetValueComboMessXml("S0597", TravailALetranger));
                // The paid-leave fund goes through FonctionGenerale.CaisseCongePaye with list
                // S0478, not through the generic combo lookup.
                ConnexionSql.NewParameter(MyRequeteInsert, "@FPCaisseCongePaye", FonctionGenerale.CaisseCongePaye("S0478" ,CaisseCongePaye));
                ConnexionSql.NewParameter(MyRequeteInsert, "@TauxAT", IndiceTauxAt);
                MyRequeteInsert.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The WHERE clause filters only on the employee number, so every T_Declaratif row of that
        /// employee is updated.
        /// </summary>
        public void UpdateInDB(DbConnection aConnexionDB, int aNumSalarie)
        {
            using (DbCommand MyRequeteUpdate = ConnexionSql.CreateDbCommand("UPDATE T_Declaratif SET TravailALetranger = ?, CodeCaisseDeCongesPayes = ?, TauxAT=? WHERE NumSalarie = ?", aConnexionDB))
            {
                ConnexionSql.NewParameter(MyRequeteUpdate, "@TravailALetranger", FonctionGenerale.GetValueComboMessXml("S0597", TravailALetranger));
                ConnexionSql.NewParameter(MyRequeteUpdate, "@FPCaisseCongePaye", FonctionGenerale.CaisseCongePaye("S0478", CaisseCongePaye));
                ConnexionSql.NewParameter(MyRequeteUpdate, "@TauxAT", IndiceTauxAt);
                ConnexionSql.NewParameter(MyRequeteUpdate, "@FPNumSalarie", aNumSalarie);
                MyRequeteUpdate.ExecuteNonQuery();
            }

        }

    }

    /// <summary>
    /// Holds the DADS-U block of one employee, the widest of these tables; several fields are
    /// stored raw, others go through code-list lookups or null defaults, and the qualification text
    /// is resolved to a classification code and agreement number.
    /// </summary>
    public class TableDadSu
    {
        public int FNombreEnfantACharge;
        public String FStatutAEtrangerAuSensFiscal;
        public String CategorieSociopro;
        public String CategorielConvention;
        public String ComplementPCS;
        public String CatégorielsAGIRCARRCO;
        public String RisqueMaladie;
        public String SiretDuLieuGeographique;
        public String RisqueVeillesse;
        public String DeductionForfaitaire;
        public String CodeStatutEmploi;
        public String CodeAffectation;
        public String NumeroEmployeur;
        public String EmployeurPublic;
        public String DateAdhesion;
        public String DateDenonciation;
        public String DateConventionGestion;
        public String NumeroConvension;
        public String MutuelCodeDelegataire;
        public String EmploiMultiple;
        public String MultiEmployeurs;
        public String Metier;
        public String RisqueAccidentTravail;
        public String RemunerationPourboire;
        public String QualificationClassification;
        public String DateEntreeProfession;

        /// <summary>
        /// Looks up a qualification label in t_ClassificationQualif and returns its Code and
        /// Convention. Outputs start as "" and 0, and they stay that way when the label is null (no
        /// query is run) or when no row matches. When several rows match, only the first one read
        /// is used.
        /// </summary>
        public void CodeConventionQualifiation(DbConnection aConnexionDB, String aQualificaion, out String aCode, out Int16 aConvention)
        {
            aCode = "";
            aConvention = 0;
            if (aQualificaion != null)
                using (DbCommand MyCommand = ConnexionSql.CreateDbCommand("SELECT Code, Convention FROM t_ClassificationQualif WHERE INTITULE = ? ", aConnexionDB))
                {
                    ConnexionSql.NewParameter(MyCommand, "@Qualification", aQualificaion);
                    using (DbDataReader MyDataReader = MyCommand.ExecuteReader())
                    {
                        if (MyDataReader.HasRows)
                        {
                            MyDataReader.Read();
                            aCode = MyDataReader.GetString(MyDataReader.GetOrdinal("Code"));
                            aConvention = MyDataReader.GetInt16(MyDataReader.GetOrdinal("Convention"));
                        }
                    }
                }
        }

        /// <summary>
        /// The VALUES list has 31 entries: 29 markers for imported or computed values, then the
        /// fixed InfoEnCours 1 and CodeExtension 4. The calls below must add exactly one parameter
        /// per marker, in column order.
        /// </summary>
        public void InsertInDB(DbConnection aConnexionDB, int aNumSalarie)
        {
            using (DbCommand MyRequeteInsert = ConnexionSql.CreateDbCommand("INSERT INTO T_HST_DADSU(NumSalarie, NbEnfant, StatutALetrangerFiscal, CodeInsee,CategorielConvention,ComplementsPCS,StatutCategoriel,CodeRisqueMaladie,SiretLieuDeTravail,CodeRisqueVPat,TauxDeduction,CodeStatutDemploi,CodeAffectation,NumeroEmployeurPublic,CodeAssujetEmployeurPublic,DateAdhesion,DateDenonciation,DateEffetDeConventionDeGestion,NumeroDeConventionDeGestion,CodeDelegMutuelle,CodeEmploisMultiples,MultiEmployeursNonConnu,CodeMetier,CodeRisqueAT,AuPourboire,CodeClassification,Convention,DateEntreeProfession,AncienneteProfession,InfoEnCours,CodeExtension) VALUES(?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,(select case when ? = 0 then null else ? end),?,?,1,4)", aConnexionDB))
            {
  
                ConnexionSql.NewParameter(MyRequeteInsert, "@FPNumSalarie", aNumSalarie);
                ConnexionSql.NewParameter(MyRequeteInsert, "@FPNombreEnfantACharge", FNombreEnfantACharge);
                // A missing fiscal foreign status is sent to the S0615 lookup as "99".
                ConnexionSql.NewParameter(MyRequeteInsert, "@FStatutAEtrangerAuSensFiscal", FonctionGenerale.GetValueComboMessXml("S0615", FStatutAEtrangerAuSensFiscal == null ? "99" : FStatutAEtrangerAuSensFiscal));
                ConnexionSql.NewParameter(MyRequeteInsert, "@CategorieSociopro", CategorieSociopro);
                ConnexionSql.NewParameter(MyRequeteInsert, "@CategorielConvention", FonctionGenerale.GetValueComboMessXml("S0539", CategorielConvention));
                ConnexionSql.NewParameter(MyRequeteInsert, "@ComplementPCS", ComplementPCS);
                ConnexionSql.NewParameter(MyRequeteInsert, "@CatégorielsAGIRCARRCO", FonctionGenerale.GetValueComboMessXml("S0353", CatégorielsAGIRCARRCO));
                ConnexionSql.NewParameter(MyRequeteInsert, "@RisqueMaladie", RisqueMaladie);
                ConnexionSql.NewParameter(MyRequeteInsert, "@SiretDuLieuGeographique", SiretDuLieuGeographique);
                ConnexionSql.NewParameter(MyRequeteInsert, "@RisqueVeillesse", RisqueVeillesse);
                // DeductionForfaitaire is passed as text to AddParamDouble, which builds the
                // numeric parameter for TauxDeduction.
                FonctionGenerale.AddParamDouble(MyRequeteInsert, "DeductionForfaitaire", DeductionForfaitaire);
                ConnexionSql.NewParameter(MyRequeteInsert, "@CodeStatutEmploi", FonctionGenerale.GetValueComboMessXml("S0599", CodeStatutEmploi));
                ConnexionSql.NewParameter(MyRequeteInsert, "@CodeAffectation", CodeAffectation);
                ConnexionSql.NewParameter(MyRequeteInsert, "@NumeroEmployeur", NumeroEmployeur);
                ConnexionSql.NewParameter(MyRequeteInsert, "@EmployeurPublic", FonctionGenerale.GetValueComboMessXml("S0565", EmployeurPublic));
                FonctionGenerale.AddParamDate(MyRequeteInsert, "DateAdhesion", DateAdhesion);
                FonctionGenerale.AddParamDate(MyRequeteInsert, "DateDenonciation", DateDenonciation);
                FonctionGenerale.AddParamDate(MyRequeteInsert, "DateConventionGestion", DateConventionGestion);
                ConnexionSql.NewParameter(MyRequeteInsert, "@NumeroConvension", NumeroConvension);
                ConnexionSql.NewParameter(MyRequeteInsert, "@MutuelCodeDelegataire", MutuelCodeDelegataire);
                // A missing multiple-employment code is looked up as "03".
                ConnexionSql.NewParameter(MyRequeteInsert, "@EmploiMultiple", FonctionGenerale.GetValueComboMessXml("S0426", EmploiMultiple == null ? "03" : EmploiMultiple));
                // This flag is "1" only when MultiEmployeurs equals "03"; any other value, null
                // included, gives "0".
                FonctionGenerale.AddParamByte(MyRequeteInsert, "MultiEmployeursNonConnu", MultiEmployeurs == "03" ? "1" : "0");
                ConnexionSql.NewParameter(MyRequeteInsert, "@Metier", Metier);
                ConnexionSql.NewParameter(MyRequeteInsert, "@RisqueAccidentTravail", RisqueAccidentTravail);
                FonctionGenerale.AddParamByte(MyRequeteInsert, "RemunerationPourboire", RemunerationPourboire);
                Int16 ConventionCollective;
                String CodeClassification;
                // The classification code and agreement number come from the qualification label,
                // not from separate imported fields; an unknown or null label yields "" and 0.
                CodeConventionQualifiation(aConnexionDB, QualificationClassification, out CodeClassification, out ConventionCollective);
                ConnexionSql.NewParameter(MyRequeteInsert, "@FPCodeClassification", CodeClassification);
                // The agreement is bound twice because the SQL has two markers in "case when ? = 0
                // then null else ? end". The first is tested against 0, the second is the stored
                // value, so the 0 given when no qualification matched is written as NULL. Example:
                // Convention 12 stores 12, while an unmatched label stores NULL.
                ConnexionSql.NewParameter(MyRequeteInsert, "@FPConvention", ConventionCollective);
                ConnexionSql.NewParameter(MyRequeteInsert, "@FPConvention", ConventionCollective);
                FonctionGenerale.AddParamDate(MyRequeteInsert, "DateEntreeProfession", DateEntreeProfession);
                // Professional seniority is not imported: it is computed from DateEntreeProfession
                // through CalculMoisAnciennete, which also receives the connection.
                ConnexionSql.NewParameter(MyRequeteInsert, "@AncienneteProfession", FonctionGenerale.CalculMoisAnciennete(aConnexionDB, DateEntreeProfession));
                MyRequeteInsert.ExecuteNonQuery();
            }
        }
        
        /// <summary>
        /// Same bindings as the insert, minus the leading employee number, which moves to the end
        /// for the WHERE marker; the update has no counterpart for the fixed CodeExtension value.
        /// </summary>
        public void UpdateInDB(DbConnection aConnexionDB, int aNumSalarie)
        {
            using (DbCommand MyRequeteUpdate = ConnexionSql.CreateDbCommand("UPDATE T_HST_DADSU SET NbEnfant = ?, StatutALetrangerFiscal = ?, CodeInsee = ?,CategorielConvention = ?,ComplementsPCS = ?,StatutCategoriel = ?,CodeRisqueMaladie = ?,SiretLieuDeTravail = ?,CodeRisqueVPat = ?,TauxDeduction = ?,CodeStatutDemploi = ?,CodeAffectation = ?,NumeroEmployeurPublic = ?,CodeAssujetEmployeurPublic = ?,DateAdhesion = ?,DateDenonciation = ?,DateEffetDeConventionDeGestion = ?,NumeroDeConventionDeGestion = ?,CodeDelegMutuelle = ?,CodeEmploisMultiples = ?,MultiEmployeursNonConnu= ?,CodeMetier = ?,CodeRisqueAT = ?,AuPourboire = ?,CodeClassification =? ,Convention =(select case when ? = 0 then null else ? end), DateEntreeProfession = ?, AncienneteProfession = ? WHERE NumSalarie = ? AND InfoEnCours = 1", aConnexionDB))
            {
                
                ConnexionSql.NewParameter(MyRequeteUpdate, "@FPNombreEnfantACharge", FNombreEnfantACharge);
                // Writes a code-list lookup result to the console; it adds no parameter, so it
                // does not shift the positional bindings.
                Console.WriteLine(FonctionGenerale.GetValueComboMessXml("S0597", FStatutAEtrangerAuSensFiscal));
                ConnexionSql.NewParameter(MyRequeteUpdate, "@FStatutAEtrangerAuSensFiscal", FonctionGenerale.GetValueComboMessXml("S0615", FStatutAEtrangerAuSensFiscal == null ? "99" : FStatutAEtrangerAuSensFiscal));
                ConnexionSql.NewParameter(MyRequeteUpdate, "@CategorieSociopro", CategorieSociopro);
                ConnexionSql.NewParameter(MyRequeteUpdate, "@CategorielConvention", FonctionGenerale.GetValueComboMessXml("S0539", CategorielConvention));
                ConnexionSql.NewParameter(MyRequeteUpdate, "@ComplementPCS", ComplementPCS);
                ConnexionSql.NewParameter(MyRequeteUpdate, "@CatégorielsAGIRCARRCO", FonctionGenerale.GetValueComboMessXml("S0353", CatégorielsAGIRCARRCO));
                ConnexionSql.NewParameter(MyRequeteUpdate, "@RisqueMaladie", RisqueMaladie);
                ConnexionSql.NewParameter(MyRequeteUpdate, "@SiretDuLieuGeographique", SiretDuLieuGeographique);
                ConnexionSql.NewParameter(MyRequeteUpdate, "@RisqueVeillesse", RisqueVeillesse);
                FonctionGenerale.AddParamDouble(MyRequeteUpdate, "DeductionForfaitaire", DeductionForfaitaire);
                ConnexionSql.NewParameter(MyRequeteUpdate, "@CodeStatutEmploi", FonctionGenerale.GetValueComboMessXml("S0599", CodeStatutEmploi));
                ConnexionSql.NewParameter(MyRequeteUpdate, "@CodeAffectation", CodeAffectation);
                ConnexionSql.NewParameter(MyRequeteUpdate, "@NumeroEmployeur", NumeroEmployeur);
                ConnexionSql.NewParameter(MyRequeteUpdate, "@EmployeurPublic", FonctionGenerale.GetValueComboMessXml("S0565", EmployeurPublic));
                FonctionGenerale.AddParamDate(MyRequeteUpdate, "DateAdhesion", DateAdhesion);
                FonctionGenerale.AddParamDate(MyRequeteUpdate, "DateDenonciation", DateDenonciation);
                FonctionGenerale.AddParamDate(MyRequeteUpdate, "DateConventionGestion", DateConventionGestion);
                ConnexionSql.NewParameter(MyRequeteUpdate, "@NumeroConvension", NumeroConvension);
                ConnexionSql.NewParameter(MyRequeteUpdate, "@MutuelCodeDelegataire", MutuelCodeDelegataire);
                ConnexionSql.NewParameter(MyRequeteUpdate, "@EmploiMultiple", FonctionGenerale.GetValueComboMessXml("S0426", EmploiMultiple == null ? "03" : EmploiMultiple));
                FonctionGenerale.AddParamByte(MyRequeteUpdate, "MultiEmployeursNonConnu", MultiEmployeurs == "03" ? "1" : "0");
                ConnexionSql.NewParameter(MyRequeteUpdate, "@Metier", Metier);
                ConnexionSql.NewParameter(MyRequeteUpdate, "@RisqueAccidentTravail", RisqueAccidentTravail);
                FonctionGenerale.AddParamByte(MyRequeteUpdate, "RemunerationPourboire", RemunerationPourboire);
                Int16 ConventionCollective;
                String CodeClassification;
                CodeConventionQualifiation(aConnexionDB, QualificationClassification, out CodeClassification, out ConventionCollective);
                ConnexionSql.NewParameter(MyRequeteUpdate, "@FPCodeClassification", CodeClassification);
                // The doubled binding serves the same case expression as in the insert: 0 becomes
                // NULL.
                ConnexionSql.NewParameter(MyRequeteUpdate, "@FPConvention", ConventionCollective);
                ConnexionSql.NewParameter(MyRequeteUpdate, "@FPConvention", ConventionCollective);
                FonctionGenerale.AddParamDate(MyRequeteUpdate, "DateEntreeProfession", DateEntreeProfession);
                ConnexionSql.NewParameter(MyRequeteUpdate, "@AncienneteProfession", FonctionGenerale.CalculMoisAnciennete(aConnexionDB, DateEntreeProfession));
                ConnexionSql.NewParameter(MyRequeteUpdate, "@FPNumSalarie", aNumSalarie);
                MyRequeteUpdate.ExecuteNonQuery();
            }
            
        }
    }

    /// <summary>
    /// Creates the medical record of an employee with Aptitude fixed at 1 and no imported data;
    /// this class has no update method.
    /// </summary>
    public class TableMedecine
    {
        public void InsertInDB(DbConnection aConnexionDB, int aNumSalarie)
        {
            using (DbCommand MyRequeteInsert = ConnexionSql.CreateDbCommand("INSERT INTO T_HST_MEDECINE(NumSalarie, Aptitude, InfoEnCours ) VALUES (?, 1, 1)", aConnexionDB))
            {
                ConnexionSql.NewParameter(MyRequeteInsert, "@FPNumSalarie", aNumSalarie);
                MyRequeteInsert.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// In-memory list of collective agreements, unique by the code passed as aCodeConvention;
    /// entries flagged Nouveau are the ones SaveListInDBPaie writes.
    /// </summary>
    public class ListConventionCollective
    {
        private List<ConventionCollective> FListConventionCollective = new List<ConventionCollective>();

        /// <summary>
        /// Linear scan with exact, case-sensitive string comparison; a null code matches only
        /// entries whose code is null.
        /// </summary>
        public bool ExistConvention(String aCodeConvention)
        {
            if (FListConventionCollective.Where(MyElementConventionCollective => MyElementConventionCollective.CodeConvention == aCodeConvention).Count() == 0)
                return false;
            return true;
        }
        /// <summary>
        /// Adds an agreement known only by its code, unless the code is already listed. The
        /// constructor gets true as its last argument, whereas rows loaded from the database get
        /// false. Returns whether the entry was added.
        /// </summary>
        public bool Add(String aCodeConvention)
        {
            if (!ExistConvention(aCodeConvention))
            {
                FListConventionCollective.Add(new ConventionCollective(aCodeConvention, true));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adds a fully described agreement under the same uniqueness rule; a duplicate code is
        /// ignored and false is returned.
        /// </summary>
        public bool Add(String aIdConvention, String aLibelleConvention, String aCodeConvention)
        {
            if (!ExistConvention(aCodeConvention))
            {
                FListConventionCollective.Add(new ConventionCollective(aIdConvention, aLibelleConvention, aCodeConvention, false));
                return true;
            }
            return false;
        }
        
        public void Clear()
        {
            FListConventionCollective.Clear();
        }
        /// <summary>
        /// Plain index access; an index outside 0..Count()-1 makes List throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public ConventionCollective Get(int aIndex)
        {
            return FListConventionCollective[aIndex];
        }
        public int Count()
        {
            return FListConventionCollective.Count;
        }

        /// <summary>
        /// Gives each entry whose IdConvention is null an id "C" plus the smallest number not yet
        /// in use, starting from 1. The counter is never reset, so ids only grow during a pass.
        /// Example: with C1 and C3 taken and two entries lacking ids, the first gets C2; for the
        /// second the counter moves from 2 past C2 and C3 and gives C4.
        /// </summary>
        public void IndexationListConventionCollective()
        {
            int cpt = 1;
            for (Int32 i = 0; i < FListConventionCollective.Count(); i++)
            {
                if (FListConventionCollective[i].IdConvention == null)
                {
                    while (FListConventionCollective.Exists(x => x.IdConvention == ("C" + cpt.ToString())))
                        cpt++;
                    FListConventionCollective[i].IdConvention = ("C" + cpt.ToString());
                }
            }
        }

        /// <summary>
        /// Reads the rows of the given command into the list. The CodeConvention column becomes the
        /// id, Intitule the label, and CodeDADSU the code used for uniqueness, so two rows with the
        /// same CodeDADSU keep only the first. Any failure while executing or reading surfaces as a
        /// SystemException with the message below, and the original exception is dropped.
        /// </summary>
        public void LoadDbData(DbCommand aCommandRequete)
        {
            try
            {
                using(DbDataReader MyDataReader = aCommandRequete.ExecuteReader())
                {
                    if (MyDataReader.HasRows)
                    {
                        while(MyDataReader.Read())
                        {
                            this.Add(MyDataReader.GetString(MyDataReader.GetOrdinal("CodeConvention")),
                                     MyDataReader.GetString(MyDataReader.GetOrdinal("Intitule")),
                                     MyDataReader.GetString(MyDataReader.GetOrdinal("CodeDADSU")));
                        }
                    }
                }
            }
            catch
            {
                throw new System.SystemException("Probleme de lecture des conventions collectives");
            }
        }

        /// <summary>
        /// Inserts each entry still flagged Nouveau, then clears the flag so a second call does not
        /// insert it again. The flag is cleared only after InsertInDb returns, so an entry whose
        /// insert throws keeps its flag and is tried again on the next call.
        /// </summary>
        public void SaveListInDBPaie(DbConnection aConnexionDB)
        {
            for (int cpt = 0; cpt < this.Count(); cpt++)
            {
                if (FListConventionCollective[cpt].Nouveau)
                {
                    FListConventionCollective[cpt].InsertInDb(aConnexionDB);
                    FListConventionCollective[cpt].Nouveau = false;
                }

            }
        }
    }

    /// <summary>
    /// Simple code and label pair, with no behaviour of its own.
    /// </summary>
    public class ElementMess
    {
        public String Code;
        public String Libelle;
    }
}
