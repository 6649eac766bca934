/*
 * Reads a DSN text file into a flat, ordered list of code/value elements, then fills company,
 * establishment, employee, contract and social-contract objects from that list. LoadFile must run
 * first, then DecompositionFichier, which fills the list that every lookup and Extract method
 * reads. ExtractSociete starts the extraction: it calls the company social-contract reader and
 * ExtractEtablissement, which calls ExtractListFichePersonnel, which calls ExtractListContrats and
 * ExtractConstratsSociauxSalarie for each employee. These walk the list by index, pass a shared
 * cursor by ref so each one picks up where the last stopped, and recognise blocks by the code
 * prefix that each element's code contains.
 */
using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Collections.Generic;
namespace ImportDSN
{
    public class LectureFichierDSN
    {
       /// <summary>
       /// The open reader set by LoadFile; it stays null until then, and DecompositionFichier
       /// rejects that case.
       /// </summary>
       private StreamReader FLoadFile;
       /// <summary>
       /// Every parsed line in file order; the Extract methods use positions in this list as their
       /// cursor and rely on the order of blocks in the file.
       /// </summary>
       private List<ElementDSN> FListElementFichier = new List<ElementDSN>();

       /// <summary>
       /// True when any S21.G00.06.001 element has exactly this value, compared ordinally and with
       /// case; an empty list or no such element gives false.
       /// </summary>
       public bool GoodSiren(string aSiren)
       {
           foreach (String Siren in FListElementFichier.Where(MyElementDsn => MyElementDsn.CodeDsn == "S21.G00.06.001") .Select(MyElementDsn => MyElementDsn.ValueDsn))
           {
               if(Siren==aSiren)
               {
                   return true;
               }
           }
           return false;
       }
       /// <summary>
       /// Appends one element per line from the open reader, so it must follow LoadFile; it returns
       /// true or throws, never false, and any parse error becomes the generic read error.
       /// </summary>
       public bool DecompositionFichier()
        {
            if (FLoadFile==null)
            {
                throw new SystemException("Fichier non ouvert");
            }
            try
            {
                string Line;
                while ((Line=FLoadFile.ReadLine()) != null)
	            {
                    string[] SplitLine;
                    String Value;
                    // A line looks like CODE,'value'. The value can itself hold commas, so every
                    // piece after the first is joined back together with its comma: CODE,'a,b'
                    // gives 'a,b' and becomes a,b.
                    SplitLine =Line.Split(',');
                    Value = "";
                    for (int Cpt = 1; Cpt < SplitLine.Count();Cpt++)
                    {
                        Value = Value + (Cpt > 1 ? "," : "") + SplitLine[Cpt];
                    }
                    // Drops the first and last characters, the quotes: 'a,b' gives a,b. A line
                    // with no comma leaves Value empty, and a one-character value is too short, so
                    // Substring throws and the catch reports the read error.
                    Value = Value.Substring(1, Value.Length - 2);
                    // The code is the text before the first comma, kept as is.
                    FListElementFichier.Add(new ElementDSN(SplitLine[0], Value));
                }
                return true;
            }
            catch
            {
                throw new SystemException("Erreur de lecture du contenu du fichier");
            }
        }
       /// <summary>
       /// Opens the file with the platform's default encoding and keeps the reader in FLoadFile; a
       /// missing file throws, so the method only ever returns true.
       /// </summary>
       public bool LoadFile(String aFileName)
       {
            if (File.Exists(aFileName))
            {
                FLoadFile = new StreamReader(aFileName,Encoding.Default);
                return true;
            }
            throw new SystemException("Le fichier est inexistant");
        }
        public  void CloseFile()
        {
            // Does nothing when no reader was opened, so the caller's finally can call it
            // whichever step failed.
            FLoadFile?.Close();
        }
        /// <summary>
        /// Returns the value of the first element whose code matches exactly, or an empty string
        /// when none does; later duplicates of the code are never seen.
        /// </summary>
        public string TrouveStringInList(string aCodeDSN)
        {
           ElementDSN MyVar = FListElementFichier.Find(x => x.CodeDsn == aCodeDSN);
           if (MyVar != null)
           {
                return MyVar.ValueDsn;
           }
           return "";
        }
        public int TrouveIntegerInList(string aCodeDSN)
        {
            ElementDSN MyVar = FListElementFichier.Find(x => x.CodeDsn == aCodeDSN);
            if (MyVar != null)
            {
                // Parsed as a 16-bit integer, so a value outside -32768 to 32767 throws
                // OverflowException and non-digit text throws FormatException; a missing code
                // gives 0 instead.
                return Convert.ToInt16(MyVar.ValueDsn);
            }
            return 0;
        }

        /// <summary>
        /// Builds company-level social contracts from the first contiguous run of S21.G00.15
        /// elements; later runs are not read. The list must be non-empty, because the suffix read
        /// before the try indexes element zero, and an empty list throws outside the wrapped error.
        /// </summary>
        public void ExtractConstratsSociauxSociete(ListContratSocial aListContratSocial)
        {
            int Cpt = 0;
            int CptPre = 0;
            // Reads the suffix of the first element in the list. This is only a starting value,
            // and it is overwritten at the start of each block.
            int ValueCpt = LastValueCodeDSN(FListElementFichier[Cpt].CodeDsn);
            try
            {
                Console.WriteLine("Debut Chargement Contrat Sociaux Société");
                // Skips everything before the block; if there is no S21.G00.15 element, the cursor
                // reaches the end and no contract is added.
                while (Cpt < FListElementFichier.Count() && !(FListElementFichier[Cpt].CodeDsn.Contains("S21.G00.15")))
                {
                    Cpt = Cpt + 1;
                }
                // Each pass creates one contract from elements whose suffixes keep rising, which
                // is how consecutive contracts in the same run are told apart.
                while (Cpt < FListElementFichier.Count() && FListElementFichier[Cpt].CodeDsn.Contains("S21.G00.15"))
                {
                    // TypeContratSocial.CSSociete marks these as company contracts, as opposed to
                    // the cSSalarie ones built for each employee.
                    ContratSocialSalarie MyContratSocial = new ContratSocialSalarie(TypeContratSocial.CSSociete);
                    // The block starts at the suffix of its own first element.
                    ValueCpt = LastValueCodeDSN(FListElementFichier[Cpt].CodeDsn);
                    // Worked example: suffixes 001, 002, 005, 001, 003 followed by a non-15 code
                    // give two contracts, the first from 001 to 005 and the second from the next
                    // 001 and 003, because 1 is not greater than the previous 5.
                    while (Cpt < FListElementFichier.Count() && FListElementFichier[Cpt].CodeDsn.Contains("S21.G00.15") && (CptPre < ValueCpt))
                    {
                        switch (FListElementFichier[Cpt].CodeDsn)
                        {
                            case "S21.G00.15.002":
                                MyContratSocial.CodeOrganismeContratSocial = FListElementFichier[Cpt].ValueDsn;
                                break;
                            case "S21.G00.15.003":
                                MyContratSocial.CodeDelegataire = FListElementFichier[Cpt].ValueDsn;
                                break;
                            case "S21.G00.15.001":
                                MyContratSocial.Reference = FListElementFichier[Cpt].ValueDsn;
                                break;
                            case "S21.G00.15.005":
                                MyContratSocial.IdTechnique = FListElementFichier[Cpt].ValueDsn;
                                break;
                            default:
                                break;
                        }
                        // Remembers this element's suffix, so the next one must be strictly
                        // greater to stay in the same contract; an equal suffix also starts a new
                        // one.
                        CptPre = ValueCpt;
                        Cpt = Cpt + 1;
                        // Reads the element after the one just consumed, so the run must be
                        // followed by at least one more element; at the end of the list the index
                        // is out of range and the catch reports the read error.
                        ValueCpt = LastValueCodeDSN(FListElementFichier[Cpt].CodeDsn);
                    }
                    aListContratSocial.Add(MyContratSocial);
                    // Reset to 0 so the first element of the next contract passes the
                    // rising-suffix test.
                    CptPre = 0;
                }
                Console.WriteLine("Fin Chargement Contrat Sociaux Société");
            }
            catch
            {
                // Any failure in the scan, including an out-of-range read past the run, reaches
                // the caller only as this message.
                throw new SystemException("Erreur de lecture Contrat social société");
            }
        }
        /// <summary>
        /// Fills the company from the first occurrence of each S21.G00.06 code, then reads its
        /// social contracts and its establishment, passing on the SIREN just read. Every failure,
        /// including one from the nested readers, is replaced by this method's own message.
        /// </summary>
        public void ExtractSociete(Societe aSociete)
        {
            try
            {
                Console.WriteLine("Debut Chargement Info Société");
                aSociete.FSiren = TrouveStringInList("S21.G00.06.001");
                aSociete.FNIC = TrouveStringInList("S21.G00.06.002");
                aSociete.FCodeNaf2008 = TrouveStringInList("S21.G00.06.003");
                aSociete.FAdresse = TrouveStringInList("S21.G00.06.004");
                aSociete.FCodePostal = TrouveStringInList("S21.G00.06.005");
                aSociete.FCommune = TrouveStringInList("S21.G00.06.006");
                aSociete.FComplementAdresse = TrouveStringInList("S21.G00.06.007");
                aSociete.FBureanDistributeur = TrouveStringInList("S21.G00.06.008");
                // Uses the 16-bit integer lookup, so a missing headcount becomes 0.
                aSociete.Feffectif3112 = TrouveIntegerInList("S21.G00.06.009");
                aSociete.FCodePays = TrouveStringInList("S21.G00.06.010");
                // The lookup returns an empty string for a missing code, so a file without a
                // country code gets FR.
                if (Object.Equals(null, aSociete.FCodePays) || (aSociete.FCodePays == "")) { aSociete.FCodePays = "FR"; }
                Console.WriteLine("Fin Chargement Info Société");
                // Both the company contracts and the employee scan start from the beginning of the
                // list with their own cursors, so neither depends on where the other stopped.
                ExtractConstratsSociauxSociete(aSociete.FListContratSociaux);
                ExtractEtablissement(aSociete.FEtablissement, aSociete.FSiren);
            }
            catch
            {
                throw new SystemException("Erreur de lecture de la société");
            }
        }
        /// <summary>
        /// Fills the establishment from the first occurrence of each S21.G00.11 code, so only one
        /// establishment is read even if the file holds more; the SIREN comes from the caller
        /// rather than from the file.
        /// </summary>
        public void ExtractEtablissement(Etablissement aEtablissement, string aSiren)
        {
            try
            {
                Console.WriteLine("Debut Chargement Info Etablissement");
                aEtablissement.FSiren = aSiren;
                aEtablissement.FNIC = TrouveStringInList("S21.G00.11.001");
                aEtablissement.FCodeNaf2008 = TrouveStringInList("S21.G00.11.002");
                aEtablissement.FAdresse = TrouveStringInList("S21.G00.11.003");
                aEtablissement.FCodePostal = TrouveStringInList("S21.G00.11.004");
                aEtablissement.FCommune = TrouveStringInList("S21.G00.11.005");
                aEtablissement.FComplementAdresse = TrouveStringInList("S21.G00.11.006");
                aEtablissement.FBureanDistributeur = TrouveStringInList("S21.G00.11.007");
                aEtablissement.FCodePays = TrouveStringInList("S21.G00.11.015");
                aEtablissement.FBureanDistributeurEtranger = TrouveStringInList("S21.G00.11.016");
                // Same FR default as for the company when the country code is absent.
                if (Object.Equals(null, aEtablissement.FCodePays) || (aEtablissement.FCodePays == "")) { aEtablissement.FCodePays = "FR"; }
                Console.WriteLine("Fin Chargement Info Etablissement");
                // Employees are gathered from the whole list, starting again at its first element,
                // not only from elements after this establishment.
                ExtractListFichePersonnel(aEtablissement.FListFichePersonnel);
            }
            catch
            {
                throw new SystemException("Erreur de lecture de la Etablissment");
            }
        }

        /// <summary>
        /// Scans the whole list and turns each contiguous run of S21.G00.30 elements into one
        /// employee record. The contract readers then consume the elements that follow through the
        /// shared cursor before the scan resumes. Elements outside these runs are stepped over one
        /// at a time.
        /// </summary>
        public void ExtractListFichePersonnel(ListFichePersonnel aListFichePersonnel)
        {
            try
            {
                int Cpt = 0;
                Console.WriteLine("Debut Chargement Info Salarie");
                // Cpt moves forward in the else branch, in the inner run and in the two contract
                // readers, so each pass advances and the scan ends at the end of the list.
                while (Cpt < FListElementFichier.Count())
                {
                    if (FListElementFichier[Cpt].CodeDsn.Contains("S21.G00.30"))
                    {
                        // One new record per run; fields with no matching code keep whatever the
                        // FichePersonnel constructor gives them.
                        FichePersonnel MyFichePerso = new FichePersonnel();
                        MyFichePerso.FEtablissement.FCodeEtab = "";
                        while (Cpt < FListElementFichier.Count() && FListElementFichier[Cpt].CodeDsn.Contains("S21.G00.30"))
                        {
                            switch (FListElementFichier[Cpt].CodeDsn)
                            {
                                case  "S21.G00.30.001":
                                     MyFichePerso.FSecu.FNumeroSecu = FListElementFichier[Cpt].ValueDsn;
                                    break;
                                case  "S21.G00.30.003":
                                     MyFichePerso.FSal.FNomDeFamille = FListElementFichier[Cpt].ValueDsn;
                                    break;
                                case  "S21.G00.30.002":
                                     MyFichePerso.FSal.FNomUsage = FListElementFichier[Cpt].ValueDsn;
                                    break;
                                case  "S21.G00.30.004":
                                     MyFichePerso.FSal.FPrenom = FListElementFichier[Cpt].ValueDsn;
                                    break;
                                case "S21.G00.30.005":
                                    // Sex code "02" gives 1 and any other code gives 0; a social
                                    // security number starting with 2 later forces 1 whatever this
                                    // code says.
                                    if (FListElementFichier[Cpt].ValueDsn == "02")
                                    {
                                        MyFichePerso.FSal.FSexe = 1;
                                    }
                                    else
                                    {
                                        MyFichePerso.FSal.FSexe = 0;
                                    }

                                    break;
                                case  "S21.G00.30.006":
                                     // Parsed as day, month and four-digit year with the current
                                     // culture: "15031980" gives 15 March 1980. Any other shape
                                     // throws FormatException, which ends in the wrapped error.
                                     MyFichePerso.FFamille.FDateNaissance = DateTime.ParseExact(FListElementFichier[Cpt].ValueDsn, "ddMMyyyy", null);
                                    break;
                                case  "S21.G00.30.007":
                                     MyFichePerso.FSal.FLieuDeNaissance = FListElementFichier[Cpt].ValueDsn;
                                    break;
                                case  "S21.G00.30.008":
                                     MyFichePerso.FSal.FAdresse = FListElementFichier[Cpt].ValueDsn;
                                    break;
                                case  "S21.G00.30.009":
                                     MyFichePerso.FSal.FCodePostal = FListElementFichier[Cpt].ValueDsn;
                                    break;
                                case  "S21.G00.30.010":
                                     MyFichePerso.FSal.FCommune = FListElementFichier[Cpt].ValueDsn;
                                    break;
                                case  "S21.G00.30.011":
                                     MyFichePerso.FSal.FCodePays = FListElementFichier[Cpt].ValueDsn;
                                    break;
                                case  "S21.G00.30.012":
                                     MyFichePerso.FSal.FCodeDistributionEtranger = FListElementFichier[Cpt].ValueDsn;
                                    break;
                               
                                case  "S21.G00.30.014":
                                     MyFichePerso.FFamille.FDepartementNaissance = FListElementFichier[Cpt].ValueDsn;
                                    break;
                                case  "S21.G00.30.015":
                                     MyFichePerso.FFamille.FCodePaysDeNaissance = FListElementFichier[Cpt].ValueDsn;
                                    break;
                                case  "S21.G00.30.016":
                                    // Cut to 32 characters, and the shortened text is also written
                                    // back into the list element, so later reads of this element
                                    // see the short value.
                                    if (FListElementFichier[Cpt].ValueDsn.Length > 32)
                                    {
                                        FListElementFichier[Cpt].ValueDsn = FListElementFichier[Cpt].ValueDsn.Substring(0, 32);
                                    }
                                    MyFichePerso.FSal.FComplement = FListElementFichier[Cpt].ValueDsn;
                                    break;
                                case  "S21.G00.30.017":
                                     MyFichePerso.FSal.FBureauDeDistribution = FListElementFichier[Cpt].ValueDsn;
                                    break;
                                case  "S21.G00.30.018":
                                     MyFichePerso.FSal.FAdresseMail = FListElementFichier[Cpt].ValueDsn;
                                    break;
                                case  "S21.G00.30.019":
                                     MyFichePerso.FSal.FMatricule = FListElementFichier[Cpt].ValueDsn;
                                    break;
                                case  "S21.G00.30.020":
                                     MyFichePerso.FSecu.FNTT = FListElementFichier[Cpt].ValueDsn;
                                    break;
                                case  "S21.G00.30.021":
                                     // A non-numeric count throws here, and the whole employee
                                     // list read fails.
                                     MyFichePerso.FDadSu.FNombreEnfantACharge = Convert.ToInt32(FListElementFichier[Cpt].ValueDsn);
                                    break;
                                case  "S21.G00.30.022":
                                     MyFichePerso.FDadSu.FStatutAEtrangerAuSensFiscal = FListElementFichier[Cpt].ValueDsn;
                                    break;
                                default:
                                    break;
                            }
                            Cpt =Cpt+1;
                        }
                        // A usage name identical to the family name is cleared, so only a
                        // different usage name is kept.
                        if (MyFichePerso.FSal.FNomDeFamille == MyFichePerso.FSal.FNomUsage) { MyFichePerso.FSal.FNomUsage = ""; }
                        if (Object.Equals(null, MyFichePerso.FSal.FCodePays) || (MyFichePerso.FSal.FCodePays == "")) { MyFichePerso.FSal.FCodePays = "FR"; }
                        // Only the first character is checked; an empty number would make
                        // Substring throw, ending in the wrapped error.
                        if ((MyFichePerso.FSecu.FNumeroSecu != null) && MyFichePerso.FSecu.FNumeroSecu.Substring(0, 1).Equals("2")) { MyFichePerso.FSal.FSexe = 1; }
                        Console.WriteLine("Debut Chargement Info Salarie : " + MyFichePerso.FSal.FMatricule);
                        // Both readers advance Cpt by ref and never step past the next S21.G00.30
                        // element, so the outer loop resumes at the next employee without skipping
                        // it.
                        ExtractListContrats(MyFichePerso, ref Cpt);
                        ExtractConstratsSociauxSalarie(MyFichePerso.FListContratSociaux, ref Cpt);
                        aListFichePersonnel.Add(MyFichePerso);
                    }
                    else
                    {
                        Cpt = Cpt + 1;
                    }
                }
                Console.WriteLine("Fin Chargement Info Salarie");
            }
            catch
            {
                // Replaces any failure from the employee, contract or social-contract readers, so
                // callers see only this message.
                throw new SystemException("Erreur de lecture de la Fiche du personnel");
            }
        }
        /// <summary>
        /// Consumes one contiguous run of contract codes. Blocks between the employee and the
        /// contract (such as S21.G00.31) are passed over, but never the next employee's block.
        /// </summary>
        public void ExtractListContrats(FichePersonnel aFichePersonnel, ref int cpt)
        {
            try
            {                
                // Stops at the first contract element or at the next employee's first element; in
                // the second case no contract field is set and cpt stays on that employee code.
                while ((cpt < FListElementFichier.Count()) && !FListElementFichier[cpt].CodeDsn.Contains("S21.G00.40") && !FListElementFichier[cpt].CodeDsn.Contains("S21.G00.30"))
                {
                    cpt = cpt + 1;
                }
                // Every S21.G00.40 element in the run writes into the same record, so if a run
                // holds several contracts, later values overwrite earlier ones.
                while ((cpt < FListElementFichier.Count()) && FListElementFichier[cpt].CodeDsn.Contains("S21.G00.40"))
                {
                    switch (FListElementFichier[cpt].CodeDsn)
                    {
                        case "S21.G00.40.001":
                            // The contract start date is copied unchanged, as text, into six other
                            // dates of the record.
                            aFichePersonnel.FHstContrat.CTDateDebutContrat = FListElementFichier[cpt].ValueDsn;
                            aFichePersonnel.FInfoSociete.DateEmbauche = aFichePersonnel.FHstContrat.CTDateDebutContrat;
                            aFichePersonnel.FInfoSociete.DateAnciennete = aFichePersonnel.FHstContrat.CTDateDebutContrat;
                            aFichePersonnel.FDadSu.DateEntreeProfession = aFichePersonnel.FHstContrat.CTDateDebutContrat;
                            aFichePersonnel.FEtablissement.DateEntree = aFichePersonnel.FHstContrat.CTDateDebutContrat;
                            aFichePersonnel.FAffectation.DateEntreePoste = aFichePersonnel.FHstContrat.CTDateDebutContrat;
                            aFichePersonnel.FSal.DateDebut = aFichePersonnel.FHstContrat.CTDateDebutContrat;
                            break;
                        case "S21.G00.40.002":
                            aFichePersonnel.FDadSu.CategorielConvention = FListElementFichier[cpt].ValueDsn;
                            break;
                        case "S21.G00.40.003":
                            aFichePersonnel.FDadSu.CatégorielsAGIRCARRCO = FListElementFichier[cpt].ValueDsn;
                            break;
                        case "S21.G00.40.004":
                            aFichePersonnel.FDadSu.CategorieSociopro = FListElementFichier[cpt].ValueDsn;
                            break;
                        case "S21.G00.40.005":
                            aFichePersonnel.FDadSu.ComplementPCS = FListElementFichier[cpt].ValueDsn;
                            break;
                        case "S21.G00.40.006":
                            // Cut to 30 characters and written back into the list element before
                            // use.
                            if (FListElementFichier[cpt].ValueDsn.Length > 30)
                            {
                                FListElementFichier[cpt].ValueDsn = FListElementFichier[cpt].ValueDsn.Substring(0, 30);
                            }
                            aFichePersonnel.FAffectation.EmploiOccupe = FListElementFichier[cpt].ValueDsn;
                            break;
                        case "S21.G00.40.009":
                            aFichePersonnel.FHstContrat.NumeroContrat = FListElementFichier[cpt].ValueDsn;
                            break;
                        case "S21.G00.40.010":
                            // The end date is copied as text into the establishment, company and
                            // assignment end dates.
                            aFichePersonnel.FHstContrat.DateFin = FListElementFichier[cpt].ValueDsn;
                            aFichePersonnel.FEtablissement.DateFin = aFichePersonnel.FHstContrat.DateFin;
                            aFichePersonnel.FInfoSociete.DateFin = aFichePersonnel.FHstContrat.DateFin;
                            aFichePersonnel.FAffectation.DateFin = aFichePersonnel.FHstContrat.DateFin;
                            break;
                        case "S21.G00.40.011":
                            aFichePersonnel.FSalaire.UniteTempsDeTravail = FListElementFichier[cpt].ValueDsn;
                            break;
                        case "S21.G00.40.013":
                            aFichePersonnel.FSalaire.TempsDeTravailMensuel = FListElementFichier[cpt].ValueDsn;
                            break;
                        case "S21.G00.40.014":
                            aFichePersonnel.FSalaire.ModaliteExerciceTravail = FListElementFichier[cpt].ValueDsn;
                            break;
                        case "S21.G00.40.016":
                            aFichePersonnel.FSecu.RegimeComplémentaire = FListElementFichier[cpt].ValueDsn;
                            break;
                        case "S21.G00.40.017":
                            // The agreement code is stored as text on the record's company info,
                            // like the other contract values.
                            aFichePersonnel.FInfoSociete.CodeDADSUConventionCollective = FListElementFichier[cpt].ValueDsn;
                            break;
                        case "S21.G00.40.018":
                            aFichePersonnel.FDadSu.RisqueMaladie = FListElementFichier[cpt].ValueDsn;
                            break;
                        case "S21.G00.40.019":
                            aFichePersonnel.FDadSu.SiretDuLieuGeographique = FListElementFichier[cpt].ValueDsn;
                            break;
                        case "S21.G00.40.020":
                            aFichePersonnel.FDadSu.RisqueVeillesse = FListElementFichier[cpt].ValueDsn;
                            break;
                        case "S21.G00.40.022":
                            aFichePersonnel.FDeclaratif.CaisseCongePaye = FListElementFichier[cpt].ValueDsn;
                            break;
                        case "S21.G00.40.023":
                            aFichePersonnel.FDadSu.DeductionForfaitaire = FListElementFichier[cpt].ValueDsn;
                            break;
                        case "S21.G00.40.024":
                            aFichePersonnel.FDeclaratif.TravailALetranger = FListElementFichier[cpt].ValueDsn;
                            break;
                        case "S21.G00.40.025":
                            aFichePersonnel.FSalaire.MotifExclusionDSN = FListElementFichier[cpt].ValueDsn;
                            break;
                        case "S21.G00.40.026":
                            aFichePersonnel.FDadSu.CodeStatutEmploi = FListElementFichier[cpt].ValueDsn;
                            break;
                        case "S21.G00.40.027":
                            aFichePersonnel.FDadSu.CodeAffectation = FListElementFichier[cpt].ValueDsn;
                            break;
                        case "S21.G00.40.028":
                            aFichePersonnel.FDadSu.NumeroEmployeur = FListElementFichier[cpt].ValueDsn;
                            break;
                        case "S21.G00.40.029":
                            aFichePersonnel.FDadSu.EmployeurPublic = FListElementFichier[cpt].ValueDsn;
                            break;
                        case "S21.G00.40.030":
                            aFichePersonnel.FDadSu.DateAdhesion = FListElementFichier[cpt].ValueDsn;
                            break;
                        case "S21.G00.40.031":
                            aFichePersonnel.FDadSu.DateDenonciation = FListElementFichier[cpt].ValueDsn;
                            break;
                        case "S21.G00.40.032":
                            aFichePersonnel.FDadSu.DateConventionGestion = FListElementFichier[cpt].ValueDsn;
                            break;
                        case "S21.G00.40.033":
                            aFichePersonnel.FDadSu.NumeroConvension = FListElementFichier[cpt].ValueDsn;
                            break;
                        case "S21.G00.40.035":
                            aFichePersonnel.FDadSu.MutuelCodeDelegataire = FListElementFichier[cpt].ValueDsn;
                            break;
                        case "S21.G00.40.036":
                            aFichePersonnel.FDadSu.EmploiMultiple = FListElementFichier[cpt].ValueDsn;
                            break;
                        case "S21.G00.40.037":
                            aFichePersonnel.FDadSu.MultiEmployeurs = FListElementFichier[cpt].ValueDsn;
                            break;
                        case "S21.G00.40.038":
                            aFichePersonnel.FDadSu.Metier = FListElementFichier[cpt].ValueDsn;
                            break;
                        case "S21.G00.40.039":
                            aFichePersonnel.FDadSu.RisqueAccidentTravail = FListElementFichier[cpt].ValueDsn;
                            break;
                        case "S21.G00.40.040":
                            // Cut to 5 characters and written back into the list element before
                            // use.
                            if (FListElementFichier[cpt].ValueDsn.Length > 5)
                            {
                                FListElementFichier[cpt].ValueDsn = FListElementFichier[cpt].ValueDsn.Substring(0, 5);
                            }
                            aFichePersonnel.FContrat.CodeRisqueTarificationAT = FListElementFichier[cpt].ValueDsn;
                            break;
                        case "S21.G00.40.041":
                            aFichePersonnel.FDadSu.QualificationClassification = FListElementFichier[cpt].ValueDsn;
                            break;
                        case "S21.G00.40.043":
                            aFichePersonnel.FContrat.TauxRisqueTarificationAT = FListElementFichier[cpt].ValueDsn;
                            break;
                        case "S21.G00.40.045":
                            aFichePersonnel.FDadSu.RemunerationPourboire = FListElementFichier[cpt].ValueDsn;
                            break;
                        // Codes without a case here are consumed but ignored.
                        default:
                            break;
                    }
                    cpt = cpt + 1;
                }
            }
            catch
            {
                throw new SystemException("Erreur de lecture des Contrats");
            }
        }

        /// <summary>
        /// Parses the last three characters of a code as a number: "S21.G00.70.014" gives 14. A
        /// code shorter than three characters or ending in non-digits throws.
        /// </summary>
        public int LastValueCodeDSN(string aValue)
        {
            return Convert.ToInt32(aValue.Substring(aValue.Length - 3,3));
        }

        /// <summary>
        /// Reads the employee's social contracts from the contiguous run of S21.G00.70 elements
        /// after the current position, splitting it into contracts by the same rising-suffix rule
        /// as the company contracts. cpt must still index an element on entry: the first suffix is
        /// read before the try, so an index at the end of the list escapes this method's message
        /// and is wrapped by the caller's catch.
        /// </summary>
        public void ExtractConstratsSociauxSalarie(ListContratSocial aListContratSocial, ref int cpt)
        {
            int CptPre = 0;
            int ValueCpt = LastValueCodeDSN(FListElementFichier[cpt].CodeDsn);
            try
            {
                Console.WriteLine("Debut Chargement Contrat Sociaux Salarie : ");
                // Also stops at the next employee's first element, so an employee without social
                // contracts gets none and cpt is left there.
                while (cpt < FListElementFichier.Count() && !(FListElementFichier[cpt].CodeDsn.Contains("S21.G00.70"))
                    && !(FListElementFichier[cpt].CodeDsn.Contains("S21.G00.30")))
                {
                    cpt = cpt + 1;
                }
                while (cpt < FListElementFichier.Count() && FListElementFichier[cpt].CodeDsn.Contains("S21.G00.70"))
                {
                    ContratSocialSalarie MyContratSocial = new ContratSocialSalarie(TypeContratSocial.cSSalarie);
                    // The block starts at the suffix of its own first element, not of the element
                    // the skip above started from.
                    ValueCpt = LastValueCodeDSN(FListElementFichier[cpt].CodeDsn);
                    // CptPre is the previous suffix; a smaller or equal suffix starts a new contract.
                    while (cpt < FListElementFichier.Count() && FListElementFichier[cpt].CodeDsn.Contains("S21.G00.70") && (CptPre < ValueCpt))
                    {
                        switch (FListElementFichier[cpt].CodeDsn)
                        {
                            // Worked example: suffixes 001, 004, 005, 013, 001, 004 give two
                            // contracts, since 001 is not greater than 013. The cases are not in
                            // suffix order, which does not matter because the switch matches exact
                            // codes.
                            case "S21.G00.70.008":
                                MyContratSocial.AdulteAyantDroit = FListElementFichier[cpt].ValueDsn;
                                break;
                            case "S21.G00.70.009":
                                MyContratSocial.AyantDroit = FListElementFichier[cpt].ValueDsn;
                                break;
                            case "S21.G00.70.010":
                                MyContratSocial.AyantDroitAutres = FListElementFichier[cpt].ValueDsn;
                                break;
                            case "S21.G00.70.004":
                                MyContratSocial.CodeOption = FListElementFichier[cpt].ValueDsn;
                                break;
                            case "S21.G00.70.005":
                                MyContratSocial.CodePopulation = FListElementFichier[cpt].ValueDsn;
                                break;
                            case "S21.G00.70.014":
                                MyContratSocial.DateDebut = FListElementFichier[cpt].ValueDsn;
                                break;
                            case "S21.G00.70.015":
                                MyContratSocial.DateFin = FListElementFichier[cpt].ValueDsn;
                                break;
                            case "S21.G00.70.011":
                                MyContratSocial.EnfantAyantDroit = FListElementFichier[cpt].ValueDsn;
                                break;
                            case "S21.G00.70.007":
                                MyContratSocial.EnfantCharge = FListElementFichier[cpt].ValueDsn;
                                break;
                            case "S21.G00.70.013":
                                MyContratSocial.IdTechnique = FListElementFichier[cpt].ValueDsn;
                                break;
                            case "S21.G00.70.012":
                                MyContratSocial.idTechniqueAffiliation = FListElementFichier[cpt].ValueDsn;
                                break;
                            default:
                                break;
                        }
                        // The suffix just consumed becomes the bound that the next element must
                        // exceed.
                        CptPre = ValueCpt;
                        cpt = cpt + 1;
                        // As in the company reader, this reads one element beyond the one
                        // consumed, so a run that ends the list takes the index out of range and
                        // the catch reports the error.
                        ValueCpt = LastValueCodeDSN(FListElementFichier[cpt].CodeDsn);
                    }
                    aListContratSocial.Add(MyContratSocial);
                    // Reset so the first element of the next contract is accepted.
                    CptPre = 0;
                }
                Console.WriteLine("Fin Chargement Contrat Sociaux Salarie");
            }
            catch
            {
                throw new SystemException("Erreur de lecture Contrat social Salarié");
            }
        }
    }
}
