/*
 * Tests ConnectImport's Import, ImportTreeView and PreferencesManager against folders built fresh
 * in the temp directory. MakeFolder lays out two company subfolders holding text files, and
 * Describe flattens a tree into one comparable string. The tests check the tree an Import builds
 * from a folder and its round trip through ToString. They check the text Run returns and the
 * progress calls it makes, first with a stored scenario and then with options plus a token. The
 * scenario tests add, update, read and delete preferences through PreferencesManager, so each
 * deletes the scenario it added.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ConnectImport.Core;
using ConnectImport.Model;
using Xunit;

namespace Tests
{
    /// <summary>
    /// ConnectImport's Core and Model against the engine's stand-in (libConnectImport.so).
    /// </summary>
    public class ConnectImportTests
    {
        private static string MakeFolder()
        {
            string MyFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            // The expected listings put conges.txt before salaries.txt, the reverse of the order
            // the files are written here.
            foreach (string MyFile in new[] { "Alpha & Co/salaries.txt", "Alpha & Co/conges.txt", "Beta/salaries.txt" })
            {
                // CreateDirectory also creates the temp root on the first pass, and does nothing
                // for a folder that already exists, as Alpha & Co does on its second file.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(MyFolder, MyFile)));
                File.WriteAllText(Path.Combine(MyFolder, MyFile), "data");
            }
            return MyFolder;
        }

        private static string Describe(ImportTreeView aTree)
        {
            // A tree becomes "Company: file, file | Company: file", for example "Alpha & Co:
            // conges.txt, salaries.txt | Beta: salaries.txt".
            return string.Join(" | ", aTree.Children.Select(c => c.Name + ": " + string.Join(", ", c.Files)));
        }

        [Fact]
        public void FolderOfTwoCompaniesGivesATreeThatReadsBackTheSame()
        {
            Import MyImport = new Import { Directory = MakeFolder() };
            Assert.Equal("Alpha & Co: conges.txt, salaries.txt | Beta: salaries.txt", Describe(MyImport.ImportTreeView));
            // A tree rebuilt from its ToString text must describe the same way, so the string form
            // has to carry a company name holding '&' and spaces.
            Assert.Equal(Describe(MyImport.ImportTreeView), Describe(new ImportTreeView(MyImport.ImportTreeView.ToString())));
        }

        [Fact]
        public void RunWithAScenarioNamesBothCompaniesAndReportsEachCompanyAndFile()
        {
            // AddPreference returns the new scenario's code. As the scenario test below shows, the
            // first flag sets UpdateAsBool and the second UpdateHistoryAsBool.
            string MyCode = PreferencesManager.AddPreference("Mensuel", true, false, true, false, false, false, false);
            List<string> MyProgress = new List<string>();
            Import MyImport = new Import { Directory = MakeFolder(), PreferenceCode = MyCode };
            // The expected calls show that a company start gives init 1 and file 0, and each file
            // then gives init 0 with its number. Companies and files are counted from 1: "1:1:0",
            // "0:1:1", "0:1:2" for Alpha & Co, then "1:2:0", "0:2:1" for Beta.
            MyImport.ShowProgress = (init, company, file) => MyProgress.Add(init + ":" + company + ":" + file);
            MyImport.UserCredential = new Credential { Login = "paie" };
            // With a scenario code, the first report line names the credential's login and the
            // code.
            Assert.Equal("Import by paie with scenario " + MyCode + "\nCompany Alpha & Co: conges.txt, salaries.txt\nCompany Beta: salaries.txt", MyImport.Run());
            Assert.Equal(new[] { "1:1:0", "0:1:1", "0:1:2", "1:2:0", "0:2:1" }, MyProgress);
            PreferencesManager.DeletePreference(MyCode);
        }

        [Fact]
        public void RunWithOptionsAndATokenSendsTheMaskAsTheTokenUser()
        {
            Import MyImport = new Import { Directory = MakeFolder(), Token = "jeton" };
            // These three flags give the options value 69. The empty Preference in the next test
            // gives 0.
            MyImport.ImportPreference = new Preference { UpdateAsBool = true, FourDigitYearAsBool = true, DeleteAfterImportAsBool = true };
            // With a Token, the report names _TOK instead of a login and gives the options value
            // instead of a scenario code.
            Assert.Equal("Import by _TOK with options 69\nCompany Alpha & Co: conges.txt, salaries.txt\nCompany Beta: salaries.txt", MyImport.Run());
        }

        [Fact]
        public void RunOnAFolderImportsTheFilesTheFolderHoldsWhenItRuns()
        {
            string MyFolder = MakeFolder();
            Import MyImport = new Import { Directory = MyFolder, Token = "jeton", ImportPreference = new Preference() };
            // The file is added after the Import is set up, yet the report lists it, so Run reads
            // the folder's contents at the time it runs.
            File.WriteAllText(Path.Combine(MyFolder, "Beta", "absences.txt"), "data");
            Assert.Equal("Import by _TOK with options 0\nCompany Alpha & Co: conges.txt, salaries.txt\nCompany Beta: absences.txt, salaries.txt", MyImport.Run());
        }

        [Fact]
        public void ScenariosAreAddedUpdatedReadByCodeAndDeleted()
        {
            string MyCode = PreferencesManager.AddPreference("Annuel", false, true, false, false, false, false, false);
            Preference MyPreference = PreferencesManager.GetByCode(MyCode);
            Assert.Equal("Annuel", MyPreference.Nom);
            Assert.True(MyPreference.UpdateHistoryAsBool);
            Assert.False(MyPreference.UpdateAsBool);

            // The update replaces every flag, so UpdateHistoryAsBool, which was set at creation,
            // is false afterwards.
            PreferencesManager.UpdatePreference(MyCode, "Annuel 4 chiffres", true, false, true, false, false, true, false);
            MyPreference = PreferencesManager.GetByCode(MyCode);
            Assert.Equal("Annuel 4 chiffres", MyPreference.Nom);
            Assert.True(MyPreference.UpdateAsBool && MyPreference.FourDigitYearAsBool && MyPreference.CancelAndReplaceAnalyticalBreakdownAsBool);
            Assert.False(MyPreference.UpdateHistoryAsBool);
            // Even with the added scenario present, the last entry of GetAllPreferences is the one
            // named Personnalisé.
            Assert.Equal("Personnalisé", PreferencesManager.GetAllPreferences().Last().Nom);

            PreferencesManager.DeletePreference(MyCode);
            // GetByCode gives null both for a deleted code and for a code that was never added.
            Assert.Null(PreferencesManager.GetByCode(MyCode));
            Assert.Null(PreferencesManager.GetByCode("INCONNU"));
        }
    }
}
