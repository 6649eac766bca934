/*
 * Drives the connector end to end. A shared fixture creates one company through the creation
 * dialog, with a background task filling the dialog in like a user. It then logs on to get a
 * session token that every test reuses. Most tests pass XML to a SeeConnectorCall method through
 * the reflection helper Call, parse the XML answer, and check return codes, messages and platform
 * IDs per record. The company, its employees and its periods are shared, so tests that need
 * synchronised employees call SyncEmployees themselves rather than rely on test order.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;
using SeeConnector;
using SeeConnector.Company;
using SeeConnector.Cryptography;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Creates the company every test of the class logs on with, against the platform's stand-in
    /// that test.sh starts (SEECONNECTOR_URL_PREPROD), under Xvfb.
    /// </summary>
    public class SeeCompanyFixture
    {
        /// <summary>
        /// Braced to match the "{...}" form that the tests look up in CompanyManager. A new value
        /// per fixture keeps this run's company apart from any other stored company.
        /// </summary>
        public readonly string Guid = "{" + System.Guid.NewGuid() + "}";
        /// <summary>
        /// Holds the salted account taken from the creation answer, not the plain CompteSEE. The
        /// first test checks that it equals Salted(CompteSEE).
        /// </summary>
        public readonly string Account;
        public readonly string Token;

        public SeeCompanyFixture()
        {
            // Stops with a readable message before any creation is attempted without the platform
            // address.
            Assert.False(string.IsNullOrEmpty(Environment.GetEnvironmentVariable("SEECONNECTOR_URL_PREPROD")), "SEECONNECTOR_URL_PREPROD is not set: run the tests through test.sh");
            // Create returns only once the dialog is answered. Fill with a first name and no merge
            // makes a new company, whose answer carries CompteSEE.
            Account = XDocument.Parse(SeeConnectorTests.Create("Alpha SARL", Guid, f => SeeConnectorTests.Fill(f, "Sophie", false, null))).Root.Element("CompteSEE").Value;
            // The out argument is written straight into the readonly field, which C# allows only
            // inside the constructor. Every test logs on with this token.
            SeeConnectorCall.GetTokenSession(Guid, Account, "TEST", false, out Token);
        }
    }

    /// <summary>
    /// Sharing the xUnit collection named SeeConnector keeps these tests from running in parallel
    /// with other classes in that collection, since they all act on the same stored companies.
    /// </summary>
    [Collection("SeeConnector")]
    public class SeeConnectorTests : IClassFixture<SeeCompanyFixture>
    {
        private readonly SeeCompanyFixture Company;

        public SeeConnectorTests(SeeCompanyFixture aCompany)
        {
            Company = aCompany;
        }

        /// <summary>
        /// Fills the creation dialog as a person would and clicks Valider, or Annuler when aFirstName
        /// is null; aMergeInto chooses merging into that existing company.
        /// </summary>
        internal static void Fill(Form aDialog, string aFirstName, bool aMerge, string aMergeInto)
        {
            // Searches nested controls too. Single throws when a name is missing or duplicated, so
            // a renamed control fails the test instead of being skipped.
            Control Find(string aName) => aDialog.Controls.Find(aName, true).Single();
            // A null first name means cancel, and nothing else on the form is touched.
            if (aFirstName == null)
            {
                ((Button)Find("buttonAnnuler")).PerformClick();
                return;
            }
            ((ComboBox)Find("comboBoxCivilite")).SelectedIndex = 1;
            Find("textBoxPrenom").Text = aFirstName;
            Find("textBoxNom").Text = "Bernard";
            Find("textBoxTelephone").Text = "0388000000";
            ((RadioButton)Find(aMerge ? "radioButtonFusionner" : "radioButtonCreer")).Checked = true;
            ComboBox MyCompanies = (ComboBox)Find("comboBoxSociete");
            // IndexOf gives -1 for a name not in the list, so an unknown company, like a null one,
            // leaves nothing selected.
            MyCompanies.SelectedIndex = aMergeInto == null ? -1 : MyCompanies.Items.IndexOf(aMergeInto);
            ((Button)Find("buttonValider")).PerformClick();
        }

        /// <summary>
        /// CreationCompany as the payroll program calls it, the dialog answered by aFill.
        /// </summary>
        public static string Create(string aName, string aGuid, Action<Form> aFill)
        {
            // The token is asked with an empty GUID and account, as the company does not exist
            // yet.
            SeeConnectorCall.GetTokenSession("", "", "TEST", false, out string MyToken);
            // Plays the user: it polls every 100 ms for a visible creation dialog, opened while
            // CreationCompany below runs. It then runs aFill through Invoke on the dialog's own
            // thread, since WinForms controls must be used from the thread that created them.
            Task MyPerson = Task.Run(async () =>
            {
                Form MyDialog = null;
                while (MyDialog == null)
                {
                    await Task.Delay(100);
                    // OpenForms changes on the dialog's thread while this one reads it: read again.
                    try { MyDialog = Application.OpenForms.OfType<FormCompanyCreation>().FirstOrDefault(f => f.Visible); }
                    catch (InvalidOperationException) { }
                }
                MyDialog.Invoke(new Action(() => aFill(MyDialog)));
            });
            // Company description sent to CreationCompany. aGuid is the value that later
            // CompanyManager lookups match on.
            string MyInput = new XElement("Societe", new XElement("RaisonSociale", aName), new XElement("Email", "rh@example.org"),
                new XElement("NbEmploye", "12"), new XElement("Guid", aGuid)).ToString();
            SeeConnectorCall.CreationCompany(MyToken, MyInput, out string MyResult);
            // Waiting on the task makes an exception thrown in aFill surface here, wrapped in an
            // AggregateException, instead of being lost.
            MyPerson.Wait();
            return MyResult;
        }

        /// <summary>
        /// Calls, by name, a SeeConnectorCall method taking a token, an input and an out result.
        /// Invoke writes the out value back into slot 2 of the array, and that slot is returned.
        /// </summary>
        private static string Call(string aMethod, string aToken, string aInput)
        {
            object[] MyArguments = { aToken, aInput, null };
            typeof(SeeConnectorCall).GetMethod(aMethod).Invoke(null, MyArguments);
            return (string)MyArguments[2];
        }

        private static string Salted(string aAccount)
        {
            using (SHA256 MySha = SHA256.Create())
            {
                // SHA-256 over the UTF-8 bytes of the account followed by the salt, in Base64 (44
                // characters for the 32 bytes). Tests compare this with what creation and merging
                // answer.
                return Convert.ToBase64String(MySha.ComputeHash(Encoding.UTF8.GetBytes(aAccount + CompanyManager.GetSalt())));
            }
        }

        private static string Data(string aFile)
        {
            // Reads test inputs from the data folder beside the test assembly.
            return File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", aFile));
        }

        private string SyncEmployees()
        {
            // Sends the three employees of salaries.xml for the fixture company. A second call is
            // expected to give the same IdSEE back.
            return Call("SynchronisationListSalarie", Company.Token, Data("salaries.xml"));
        }

        [Fact]
        public void CreationStoresTheConfigurationAndAnswersTheSaltedAccount()
        {
            CompanyConfiguration MyConf = CompanyManager.GetAllCompanies().Single(c => c.GUID == Company.Guid);
            Assert.Equal("Alpha SARL", MyConf.RaisonSociale);
            Assert.Equal(Salted(MyConf.CompteSEE), Company.Account);
            Assert.False(string.IsNullOrEmpty(MyConf.PrivateKeySage) || string.IsNullOrEmpty(MyConf.PublicKeySage) || string.IsNullOrEmpty(MyConf.CleSEE));
            // The private key must not appear as plain text anywhere in the stored companies file.
            Assert.DoesNotContain(MyConf.PrivateKeySage, File.ReadAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SeeConnector", "Companies.xml")));
        }

        [Fact]
        public void CompanyMergedIntoAnotherReusesItsKeysAndLogsOn()
        {
            string MyGuid = "{" + Guid.NewGuid() + "}";
            // Merges into the fixture's company, chosen by its name as listed in comboBoxSociete.
            XElement MyResult = XDocument.Parse(Create("Beta SAS", MyGuid, f => Fill(f, "Luc", true, "Alpha SARL"))).Root;
            Assert.Equal("2000", MyResult.Element("CodeRetour").Value);
            CompanyConfiguration MyFirst = CompanyManager.GetAllCompanies().Single(c => c.GUID == Company.Guid);
            CompanyConfiguration MyMerged = CompanyManager.GetAllCompanies().Single(c => c.GUID == MyGuid);
            // Each company keeps its own ID but shares the account and all keys with the company
            // it merged into.
            Assert.NotEqual(MyFirst.IdSocieteSEE, MyMerged.IdSocieteSEE);
            Assert.Equal(new[] { MyFirst.CompteSEE, MyFirst.PublicKeySage, MyFirst.PrivateKeySage, MyFirst.CleSEE },
                new[] { MyMerged.CompteSEE, MyMerged.PublicKeySage, MyMerged.PrivateKeySage, MyMerged.CleSEE });
            Assert.Equal(Company.Account, MyResult.Element("CompteSEE").Value);
            SeeConnectorCall.GetTokenSession(MyGuid, Company.Account, "TEST", false, out string MyToken);
            // Logon works with the new GUID and the shared salted account. Connecteur false
            // differs from the fixture's true in OptionsAreTheCompanySubscriptions, so the answer
            // belongs to the merged company.
            Assert.Equal("false", XDocument.Parse(Call("OptionSee", MyToken, "<DroitSee/>")).Root.Element("Connecteur").Value);
        }

        [Fact]
        public void PublicKeyReadsBackAndAnAlteredStoredKeyIsRefused()
        {
            CompanyConfiguration MyConf = CompanyManager.GetAllCompanies().Single(c => c.GUID == Company.Guid);
            // The stored public key parses as a key without a private part.
            Assert.False(new GestionCryptage().DonneKeyEnPKCS8Public(MyConf.PublicKeySage).IsPrivate);
            AesGcmCryptageDecryptage MyCryptage = new AesGcmCryptageDecryptage(MyConf.GUID);
            byte[] MyStored = Convert.FromBase64String(MyCryptage.CrypteData(MyConf.PrivateKeySage));
            // Flips the lowest bit of the last byte; decryption must then throw DecryptExcpetion
            // rather than return altered text.
            MyStored[MyStored.Length - 1] ^= 1;
            Assert.Throws<DecryptExcpetion>(() => MyCryptage.DecrypteData(Convert.ToBase64String(MyStored)));
        }

        [Fact]
        public void CancelledDialogReturnsNothingAndStoresNothing()
        {
            // Counts before and after: a cancelled dialog answers an empty string and adds no
            // company.
            int MyCount = CompanyManager.GetAllCompanies().Count;
            Assert.Equal("", Create("Gamma SA", "{" + Guid.NewGuid() + "}", f => Fill(f, null, false, null)));
            Assert.Equal(MyCount, CompanyManager.GetAllCompanies().Count);
        }

        [Fact]
        public void RefusedLogonGivesTheTranslatedMessageAndBadTokenNothing()
        {
            CompanyConfiguration MyConf = CompanyManager.GetAllCompanies().Single(c => c.GUID == Company.Guid);
            // Registers the fixture's configuration again under a new GUID, with an account the
            // platform does not know.
            MyConf.GUID = "{" + Guid.NewGuid() + "}";
            MyConf.CompteSEE = "inconnu@platform.localhost";
            CompanyManager.AddCompanyConfiguration(MyConf);
            // A token still comes back; the refusal shows only in the calls made with it.
            SeeConnectorCall.GetTokenSession(MyConf.GUID, Salted(MyConf.CompteSEE), "TEST", false, out string MyToken);
            XElement MyResult = XDocument.Parse(Call("OptionSee", MyToken, "<DroitSee/>")).Root;
            // Code and status are joined so that one comparison checks both.
            Assert.Equal("4030 403", MyResult.Element("CodeRetour").Value + " " + MyResult.Element("Status").Value);
            Assert.Equal("Lecture des options refusée : identification impossible", MyResult.Element("Message").Value);
            XElement[] MyEmployees = XDocument.Parse(Call("SynchronisationListSalarie", MyToken, Data("salaries.xml"))).Root.Elements("Resultat").ToArray();
            // Each employee gets its own refusal record, keyed by IdSalariePaie, rather than one
            // error for the whole batch.
            Assert.Equal(new[] { "101 4030", "102 4030", "103 4030" }, MyEmployees.Select(r => r.Element("IdSalariePaie").Value + " " + r.Element("CodeRetour").Value));
            // A string that is not a token gives an empty answer, not an XML error.
            Assert.Equal("", Call("OptionSee", "pas un jeton", "<DroitSee/>"));
        }

        [Fact]
        public void EmployeesGetTheirPlatformIdAndOneWithoutEmailItsMessage()
        {
            XElement[] MyResults = XDocument.Parse(SyncEmployees()).Root.Elements("Resultat").ToArray();
            Assert.Equal(new[] { "101", "102", "103" }, MyResults.Select(r => r.Element("IdSalariePaie").Value));
            // The first two employees get platform IDs starting with U, and the IDs differ.
            Assert.All(MyResults.Take(2), r => Assert.StartsWith("U", r.Element("IdSEE").Value));
            Assert.NotEqual(MyResults[0].Element("IdSEE").Value, MyResults[1].Element("IdSEE").Value);
            Assert.Equal("4002", MyResults[2].Element("CodeRetour").Value);
            Assert.Equal("Salarié refusé : l'adresse e-mail est obligatoire", MyResults[2].Element("Message").Value);
            // Syncing again returns the same IdSEE for the first employee, so no new ID is handed
            // out.
            Assert.Equal(MyResults[0].Element("IdSEE").Value, XDocument.Parse(SyncEmployees()).Root.Element("Resultat").Element("IdSEE").Value);
        }

        [Fact]
        public void CountersOfKnownEmployeesAreStoredAndAnUnknownOneRefused()
        {
            // The ?. is needed because the refused third employee has no IdSEE element.
            string[] MyIds = XDocument.Parse(SyncEmployees()).Root.Elements("Resultat").Select(r => r.Element("IdSEE")?.Value).ToArray();
            // compteurs.xml names employees by the text U3 and U4. These become the first two real
            // IDs, while its third entry stays unknown to the platform.
            string MyInput = Data("compteurs.xml").Replace(">U3<", ">" + MyIds[0] + "<").Replace(">U4<", ">" + MyIds[1] + "<");
            XElement[] MyResults = XDocument.Parse(Call("SynchronisationCompteurSalarie", Company.Token, MyInput)).Root.Elements("Resultat").ToArray();
            Assert.Equal(new[] { "2000", "2000", "4003" }, MyResults.Select(r => r.Element("CodeRetour").Value));
            Assert.Equal("Compteur refusé : salarié inconnu de la plateforme", MyResults[2].Element("Message").Value);
        }

        private static string Period(string aRoot, string aFrom, string aTo, string aCompany = "Alpha SARL")
        {
            // Period query with start, end and company name; the name defaults to the fixture's.
            return new XElement(aRoot, new XElement("DateDebut", aFrom), new XElement("DateFin", aTo), new XElement("RaisonSociale", aCompany)).ToString();
        }

        [Fact]
        public void EventsPreviewListsThePeriodOfTheNamedCompanyOnly()
        {
            // Synchronises first so this test does not depend on another test having done it.
            SyncEmployees();
            XElement[] MyEvents = XDocument.Parse(Call("LectureDesEvenementsSee", Company.Token, Period("Evenement", "2026-02-01", "2026-02-28"))).Root.Elements("Resultat").ToArray();
            Assert.Equal("MARTIN Paul: Congés payés du 02/02/2026 au 06/02/2026", string.Join(" | ", MyEvents.Select(e => e.Element("Salarie").Value + ": " + e.Element("Description").Value)));
            Assert.StartsWith("U", MyEvents[0].Element("IdSEE").Value);
            // A company name the platform does not know gives an empty answer.
            Assert.Equal("", Call("LectureDesEvenementsSee", Company.Token, Period("Evenement", "2026-02-01", "2026-02-28", "Inconnue SA")));
        }

        [Fact]
        public void EventsExportClosesThePeriodAndItsFileDownloads()
        {
            // Marking the period returns the exported file's path, and a later read of that period
            // lists nothing, as it is closed.
            string MyPath = XDocument.Parse(Call("MarqueEtRecuperationFichier", Company.Token, Period("Evenement", "2026-01-01", "2026-01-31"))).Root.Element("CheminFichier").Value;
            Assert.Empty(XDocument.Parse(Call("LectureDesEvenementsSee", Company.Token, Period("Evenement", "2026-01-01", "2026-01-31"))).Root.Elements("Resultat"));
            string MyFile = Path.GetTempFileName();
            SeeConnectorCall.DownloadFile(MyPath, MyFile, false);
            string[] MyLines = File.ReadAllLines(MyFile);
            // The download has two lines, the second holding the RTT event of that month.
            Assert.Equal(2, MyLines.Length);
            Assert.Contains("RTT le 20/01/2026", MyLines[1]);
        }

        [Fact]
        public void EmployeeFileChangesListOnlyValidatedOnesAndExportToAFile()
        {
            // Exactly two changes in that month, each shown with its old and new value.
            XElement[] MyChanges = XDocument.Parse(Call("LectureDesDossiersSalariesSee", Company.Token, Period("DossierSalarie", "2026-01-01", "2026-01-31"))).Root.Elements("Resultat").ToArray();
            Assert.Equal("Adresse: 3 place Kleber -> 5 rue du Jeu des Enfants | Situation familiale: Célibataire -> Mariée",
                string.Join(" | ", MyChanges.Select(c => c.Element("Description").Value + ": " + c.Element("OldValue").Value + " -> " + c.Element("NewValue").Value)));
            string MyPath = XDocument.Parse(Call("RecuperationDesFichiersDossiersSalariesSee", Company.Token, Period("DossierSalarie", "2026-01-01", "2026-01-31"))).Root.Element("CheminFichier").Value;
            // The path is relative, of the kind DownloadFile takes in the export test.
            Assert.StartsWith("files/datauserchanges", MyPath);
        }

        [Fact]
        public void OptionsAreTheCompanySubscriptions()
        {
            XElement MyOptions = XDocument.Parse(Call("OptionSee", Company.Token, "<DroitSee/>")).Root;
            // The three flags are joined so that one comparison checks them all.
            Assert.Equal("true true false", MyOptions.Element("Connecteur").Value + " " + MyOptions.Element("AbsenceConge").Value + " " + MyOptions.Element("DossierSalarie").Value);
        }
    }
}
