/*
 * Imports DSN files through SageImportDSN.ImporteFichierDsnDansLaPaie into the ODBC database named
 * by PAIE_DB_CONNECTION, then checks the written rows with direct SQL. Import writes the DSN text
 * to a temporary file, passes it with a SIREN and the messages file, and deletes it afterwards.
 * Scalar opens a new connection for each statement. Counts packs the row counts of the written
 * tables and the company SIRET into one string, so a before state and an after state compare in a
 * single assert. All tests share one database and several import the same file first, so they rely
 * on a re-import updating rows in place. Tests that add rows undo them in finally blocks. The last
 * tests call the file reader and the FonctionGenerale helpers directly.
 */
using System;
using System.Data.Odbc;
using System.Globalization;
using System.IO;
using System.Threading;
using ImportDSN;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Imports through the entry point the payroll program calls, into the stand-in database that
    /// test.sh starts (PAIE_DB_CONNECTION), under the payroll program's French culture.
    /// </summary>
    public class ImportDsnTests
    {
        /// <summary>
        /// The constructor fails every test with a message when this is missing or empty.
        /// </summary>
        private static readonly string Connection = Environment.GetEnvironmentVariable("PAIE_DB_CONNECTION");
        private static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
        /// <summary>
        /// Tests build variants of this text with Replace and Insert, so they depend on exact
        /// substrings in it, such as "'2900275123456'" and "S21.G00.15.002,'P0942'\n".
        /// </summary>
        private static readonly string Dsn = File.ReadAllText(Path.Combine(Data, "dsn_812345676.txt"));

        public ImportDsnTests()
        {
            // CurrentCulture is per thread, and xUnit builds a new instance for each test, so each
            // test starts under fr-FR.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("fr-FR");
            Assert.False(string.IsNullOrEmpty(Connection), "PAIE_DB_CONNECTION is not set: run the tests through test.sh");
        }

        private static bool Import(string aDsn, string aSiren = "812345676")
        {
            // GetTempFileName creates an empty file. The finally block deletes it even when the
            // import throws.
            string MyFile = Path.GetTempFileName();
            File.WriteAllText(MyFile, aDsn);
            try
            {
                return SageImportDSN.ImporteFichierDsnDansLaPaie(Connection, MyFile, aSiren, Path.Combine(Data, "messages.xml"));
            }
            finally
            {
                File.Delete(MyFile);
            }
        }

        private static object Scalar(string aSql)
        {
            using (OdbcConnection MyConnection = new OdbcConnection(Connection))
            {
                MyConnection.Open();
                // ExecuteScalar returns the first column of the first row. DELETE and INSERT
                // statements also go through here, and their result is ignored.
                return new OdbcCommand(aSql, MyConnection).ExecuteScalar();
            }
        }

        private static string Counts()
        {
            // The result has the shape "n/n/n/n/n/n/n/siret". Two equal strings mean that no table
            // gained or lost rows and the SIRET kept its value.
            return Scalar("SELECT (SELECT count(*) FROM T_SAL) || '/' || (SELECT count(*) FROM T_HST_SECU) || '/' || (SELECT count(*) FROM T_HST_Contrat) || '/' || "
                + "(SELECT count(*) FROM T_HST_DADSU) || '/' || (SELECT count(*) FROM T_ETA) || '/' || (SELECT count(*) FROM T_PREVOYANCESALARIE) || '/' || "
                + "(SELECT count(*) FROM T_TARIFICATIONAT) || '/' || (SELECT max(NoSiret) FROM T_PSC)").ToString();
        }

        [Fact]
        public void ImportWritesCompanyEstablishmentAndBothEmployees()
        {
            Assert.True(Import(Dsn));
            // The SIRET is the SIREN 812345676 followed by the NIC 00018.
            Assert.Equal("81234567600018", Scalar("SELECT NoSiret FROM T_PSC"));
            Assert.Equal("Etablissement 1", Scalar("SELECT Intitule FROM T_ETA WHERE SIREN = '812345676' AND NIC = '00018'"));
            // Matricules are stored right-aligned to 10 characters, so "101" becomes seven spaces
            // plus "101", as the VerifieFormat test below also shows.
            Assert.Equal("Paul MARTIN paul.martin@example.org", Scalar("SELECT Prenom || ' ' || Nom || ' ' || EMail FROM T_SAL WHERE MatriculeSalarie = '       101'"));
            Assert.Equal("Claire LEROY DURAND", Scalar("SELECT Prenom || ' ' || Nom || ' ' || NomJeuneFille FROM T_SAL WHERE MatriculeSalarie = '       102'"));
            // The NIR and its key are stored in separate columns.
            Assert.Equal("2900275123456 21", Scalar("SELECT NoSecu || ' ' || cle FROM T_HST_SECU JOIN T_SAL ON NumSalarie = SA_CompteurNumero WHERE MatriculeSalarie = '       102'"));
            Assert.Equal("C102 2021-03-15 2026-12-31", Scalar("SELECT RefContratOuNoContratMi || ' ' || to_char(DateDebutContrat, 'YYYY-MM-DD') || ' ' || to_char(DateFinContrat, 'YYYY-MM-DD') "
                + "FROM T_HST_Contrat JOIN T_SAL ON NumSalarie = SA_CompteurNumero WHERE MatriculeSalarie = '       102'"));
            Assert.Equal("1985-05-12", Scalar("SELECT to_char(DateNaissance, 'YYYY-MM-DD') FROM T_HST_FAMILLE JOIN T_SAL ON NumSalarie = SA_CompteurNumero WHERE MatriculeSalarie = '       101'"));
            Assert.Equal("C1", Scalar("SELECT Convention FROM T_HST_InfosSociete JOIN T_SAL ON NumSalarie = SA_CompteurNumero WHERE MatriculeSalarie = '       101'"));
            Assert.Equal("PREV2026A", Scalar("SELECT ReferenceDSN FROM T_PREVOYANCESALARIE JOIN T_SAL ON NumSalarie = SA_CompteurNumero WHERE MatriculeSalarie = '       101'"));
        }

        [Fact]
        public void ImportingAgainUpdatesRowsInsteadOfAddingThem()
        {
            Assert.True(Import(Dsn));
            string MyCounts = Counts();
            // This changes the email and the contract reference C101. Equal counts afterwards show
            // that the second import updated the existing rows rather than adding new ones.
            Assert.True(Import(Dsn.Replace("paul.martin@example.org", "p.martin@example.org").Replace("'C101'", "'C101B'")));
            Assert.Equal(MyCounts, Counts());
            Assert.Equal("p.martin@example.org", Scalar("SELECT EMail FROM T_SAL WHERE MatriculeSalarie = '       101'"));
            Assert.Equal("C101B", Scalar("SELECT RefContratOuNoContratMi FROM T_HST_Contrat JOIN T_SAL ON NumSalarie = SA_CompteurNumero WHERE MatriculeSalarie = '       101'"));
        }

        [Fact]
        public void WrongSirenReturnsFalseAndWritesNothing()
        {
            Assert.True(Import(Dsn));
            string MyCounts = Counts();
            // The changed email must not land: a SIREN other than the file's makes the import
            // return false before anything is written.
            Assert.False(Import(Dsn.Replace("paul.martin@example.org", "other@example.org"), "999999999"));
            Assert.Equal(MyCounts, Counts());
            Assert.Equal("paul.martin@example.org", Scalar("SELECT EMail FROM T_SAL WHERE MatriculeSalarie = '       101'"));
        }

        [Fact]
        public void EachNewAtRiskTakesTheNextFreeSlotAndTheEmployeeGetsItsIndex()
        {
            Assert.True(Import(Dsn));
            // The count is still 15 after a second risk is added below, so a new risk fills an
            // existing slot (Indice 1, then 2) rather than adding a row.
            Assert.Equal(15L, Convert.ToInt64(Scalar("SELECT count(*) FROM T_TARIFICATIONAT WHERE CodeEtab = '1    '")));
            Assert.Equal("722AC 1.1", Scalar("SELECT CodeRisque || ' ' || TauxRisque FROM T_TARIFICATIONAT WHERE Indice = 1"));
            // Only the text from employee 102's NIR onward is changed, so employee 101 keeps 722AC
            // at 1.10 and employee 102 gets 751AA at 2.50.
            string MyOtherRisk = Dsn.Substring(0, Dsn.IndexOf("'2900275123456'")) + Dsn.Substring(Dsn.IndexOf("'2900275123456'")).Replace("'722AC'", "'751AA'").Replace("'1.10'", "'2.50'");
            Assert.True(Import(MyOtherRisk));
            Assert.Equal("751AA 2.5", Scalar("SELECT CodeRisque || ' ' || TauxRisque FROM T_TARIFICATIONAT WHERE Indice = 2"));
            // Each employee's TauxAT is the Indice of their risk's slot, in matricule order: 101
            // has slot 1 and 102 has slot 2.
            Assert.Equal("1 2", Scalar("SELECT string_agg(CAST(TauxAT AS varchar), ' ' ORDER BY MatriculeSalarie) FROM T_Declaratif JOIN T_SAL ON NumSalarie = SA_CompteurNumero"));
            Assert.Equal(15L, Convert.ToInt64(Scalar("SELECT count(*) FROM T_TARIFICATIONAT WHERE CodeEtab = '1    '")));
        }

        [Fact]
        public void EmployeeWithAnEarlierEstablishmentGetsOneBankRowOfEachNumber()
        {
            Assert.True(Import(Dsn));
            // Clearing the bank rows and adding an earlier establishment '2    ' (InfoEnCours 0)
            // for employee 101 makes the next import see two establishments for that employee.
            Scalar("DELETE FROM T_INFOBANQUE");
            Scalar("INSERT INTO T_HST_ETABLISSEMENT (NumSalarie, CodeEtab, InfoEnCours) SELECT SA_CompteurNumero, '2    ', 0 FROM T_SAL WHERE MatriculeSalarie = '       101'");
            try
            {
                Assert.True(Import(Dsn));
                // Two establishments must give one bank row numbered 1 and one numbered 2, with no
                // number repeated.
                Assert.Equal("1 2", Scalar("SELECT string_agg(CAST(Numero AS varchar), ' ' ORDER BY Numero) FROM T_INFOBANQUE JOIN T_SAL ON NumSalarie = SA_CompteurNumero WHERE MatriculeSalarie = '       101'"));
            }
            finally
            {
                // This removes every row with InfoEnCours 0, including the one inserted above, so
                // other tests do not find it.
                Scalar("DELETE FROM T_HST_ETABLISSEMENT WHERE InfoEnCours = 0");
            }
        }

        [Fact]
        public void ANewRiskWhenNoSlotIsFreeStillImports()
        {
            Assert.True(Import(Dsn));
            // Only slot 1 is left, and it already holds 722AC, so 751AA finds no free slot.
            Scalar("DELETE FROM T_TARIFICATIONAT WHERE Indice > 1");
            string MyOtherRisk = Dsn.Substring(0, Dsn.IndexOf("'2900275123456'")) + Dsn.Substring(Dsn.IndexOf("'2900275123456'")).Replace("'722AC'", "'751AA'");
            try
            {
                Assert.True(Import(MyOtherRisk));
            }
            finally
            {
                // This empties the table whether or not the import succeeded.
                Scalar("DELETE FROM T_TARIFICATIONAT");
            }
        }

        [Fact]
        public void ReaderKeepsBothContractCodesAndFindsContractsPastOtherBlocks()
        {
            // Adds a delegate code D77 right after the organism code P0942 in block 15.
            string MyDsn = Dsn.Replace("S21.G00.15.002,'P0942'\n", "S21.G00.15.002,'P0942'\nS21.G00.15.003,'D77'\n");
            // Puts block 51 lines before the first 70.004 line, and a block 31 line before the
            // last 40.001 line. The reader must then skip these blocks to reach the contract data.
            MyDsn = MyDsn.Insert(MyDsn.IndexOf("S21.G00.70.004"), "S21.G00.51.011,'002'\nS21.G00.51.013,'2500.00'\n");
            MyDsn = MyDsn.Insert(MyDsn.LastIndexOf("S21.G00.40.001"), "S21.G00.31.001,'01012021'\n");
            string MyFile = Path.GetTempFileName();
            File.WriteAllText(MyFile, MyDsn);
            LectureFichierDSN MyReader = new LectureFichierDSN();
            MyReader.LoadFile(MyFile);
            // DecompositionFichier runs between LoadFile and CloseFile. The temporary file is
            // deleted only once it is closed, and the extraction that follows works without it.
            MyReader.DecompositionFichier();
            MyReader.CloseFile();
            File.Delete(MyFile);
            Societe MySociete = new Societe();
            MyReader.ExtractSociete(MySociete);
            ContratSocial MyCompanyContract = MySociete.FListContratSociaux.GetContratSocial(0);
            Assert.Equal("P0942 D77", MyCompanyContract.CodeOrganismeContratSocial + " " + MyCompanyContract.CodeDelegataire);
            ListContratSocial MyContracts = MySociete.FEtablissement.FListFichePersonnel.GetFichePersonnel(0).FListContratSociaux;
            // Employee 0 keeps exactly one social contract, with its option, population and
            // technical id, despite the inserted block 51 lines.
            Assert.Equal("1 OPT1 POP1 CS1", MyContracts.Count() + " " + MyContracts.GetContratSocial(0).CodeOption + " " + MyContracts.GetContratSocial(0).CodePopulation + " " + MyContracts.GetContratSocial(0).IdTechnique);
            // Employee 1's contract number is still read with the block 31 line placed just before
            // its contract block.
            Assert.Equal("C102", MySociete.FEtablissement.FListFichePersonnel.GetFichePersonnel(1).FHstContrat.NumeroContrat);
        }

        [Fact]
        public void RightAlignedCodesAndDecimalsOfAnyCultureKeepTheirValue()
        {
            // "D" pads on the left to 10 characters: "12" becomes eight spaces plus "12".
            Assert.Equal("        12", FonctionGenerale.AjouteEspace("12", "D", 10));
            // Under en-US, '.' is the decimal separator, yet "2,50" still reads as 2.5, so both
            // separators are accepted.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            Assert.Equal(1.1, FonctionGenerale.StrToDoubleMultiLanguage("1.10"));
            Assert.Equal(2.5, FonctionGenerale.StrToDoubleMultiLanguage("2,50"));
        }

        [Fact]
        public void CodeMasksCheckEachPositionAndPadToTheLength()
        {
            // A last argument of 1 right-aligns ("101" becomes seven spaces plus "101") and 0 pads
            // on the right ("1" becomes "1    "). An E position rejects the letter in "10A", and
            // "123456" is longer than 5, so both give an empty string.
            Assert.Equal("       101", FonctionGenerale.VerifieFormat("101", "EEEEEEEEEE", 10, 1));
            Assert.Equal("1    ", FonctionGenerale.VerifieFormat("1", "EEEEE", 5, 0));
            Assert.Equal("", FonctionGenerale.VerifieFormat("10A", "EEEEE", 5, 0));
            Assert.Equal("ab1", FonctionGenerale.VerifieFormat("ab1", "LLA", 3, 0));
            Assert.Equal("", FonctionGenerale.VerifieFormat("123456", "EEEEEEEEEE", 5, 1));
        }

        [Fact]
        public void NirKeyIsNinetySevenMinusTheNumberModuloNinetySeven()
        {
            // Worked example: 1850567482123 mod 97 is 60, and 97 − 60 gives 37. A NIR holding a
            // letter still yields a key, and null yields "00".
            Assert.Equal("37", FonctionGenerale.CleSecuriteSociale("1850567482123"));
            Assert.Equal("33", FonctionGenerale.CleSecuriteSociale("185052A123456"));
            Assert.Equal("00", FonctionGenerale.CleSecuriteSociale(null));
        }
    }
}
