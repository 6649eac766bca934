// Example caller: plays the payroll program's part, which calls these components and is not here.
using System;
using System.Globalization;
using AutoUpdateWrapper;
using Sage.Ssdp.Security.Client;

namespace Example
{
    static class Program
    {
        /// <summary>
        /// Main returns 0 after a command runs, 1 when the DSN import answers false, and 2 after
        /// printing the usage text; any exception thrown by a call is not caught here and ends the
        /// program.
        /// </summary>
        static int Main(string[] args)
        {
            // A missing first argument becomes the empty string, which matches no case and so
            // reaches the usage text.
            switch (args.Length > 0 ? args[0] : "")
            {
                case "update-check":
                    // Each case checks its own argument count (the command itself included) and
                    // breaks out of the switch when there are too few, which leads to the usage
                    // text.
                    if (args.Length < 5) break;
                    // Arguments 1 to 4 are the feed address, product, version and locale, in the
                    // order the usage line gives; downloads go to the user's temp folder.
                    TAutoUpdateClient MyClient = new TAutoUpdateClient { UpdateServiceUri = args[1], DownloadDir = System.IO.Path.GetTempPath() };
                    TAppInstall MyInstall = new TAppInstall { ProductId = args[2], VersionId = args[3], Locale = args[4] };
                    // The optional sixth argument must match yyyy-MM-dd exactly, or ParseExact
                    // throws; without it, today's date is used.
                    DateTime MyDate = args.Length > 5 ? DateTime.ParseExact(args[5], "yyyy-MM-dd", CultureInfo.InvariantCulture) : DateTime.Today;
                    ClassAutoUpdateWrapper.CheckForUpdatesExWithFeeds(MyClient, MyInstall, MyDate, out ICheckForUpdateResponse MyResponse);
                    Console.WriteLine(MyResponse.UpdateAvailable
                        ? "Update available: " + MyResponse.VersionId + " published " + MyResponse.PublicationDate.ToString("yyyy-MM-dd") + " at " + MyResponse.DownloadUri
                        : "No update available");
                    return 0;
                case "import-dsn":
                    if (args.Length < 5) break;
                    bool MyImported = ImportDSN.SageImportDSN.ImporteFichierDsnDansLaPaie(args[1], args[2], args[3], args[4]);
                    Console.WriteLine("ImporteFichierDsnDansLaPaie: " + MyImported);
                    return MyImported ? 0 : 1;
                case "see-token":
                    if (args.Length < 4) break;
                    SeeConnector.SeeConnectorCall.GetTokenSession(args[1], args[2], args[3], false, out string MyToken);
                    Console.WriteLine(MyToken);
                    return 0;
                case "see":
                    // Every SeeConnectorCall method but the token and the download: (session token, input XML, out result).
                    if (args.Length < 4) break;
                    // The third slot starts as null and stands for the method's out parameter:
                    // Invoke writes the out value back into this array, so MyArguments[2] holds
                    // the result after the call.
                    object[] MyArguments = { args[2], System.IO.File.ReadAllText(args[3]), null };
                    // GetMethod looks up a public static method by its exact name, so the target
                    // passed to Invoke is null; a name that matches nothing makes GetMethod return
                    // null, and this line then throws.
                    typeof(SeeConnector.SeeConnectorCall).GetMethod(args[1]).Invoke(null, MyArguments);
                    Console.WriteLine(MyArguments[2] ?? "(null)");
                    return 0;
                case "see-download":
                    if (args.Length < 3) break;
                    SeeConnector.SeeConnectorCall.DownloadFile(args[1], args[2], false);
                    // args[2] is read back as a local path, so its text is printed only when a
                    // file exists there after the download.
                    Console.WriteLine(System.IO.File.Exists(args[2]) ? System.IO.File.ReadAllText(args[2]) : "(no file)");
                    return 0;
            }
            Console.Error.WriteLine("usage: example update-check <feed> <product> <version> <locale> [yyyy-MM-dd]");
            Console.Error.WriteLine("       example import-dsn <connection string> <DSN file> <SIREN> <messages file>");
            Console.Error.WriteLine("       example see-token <company GUID> <account from CreationCompany> <unique code>");
            Console.Error.WriteLine("       example see <SeeConnectorCall method> <session token> <input XML file>");
            Console.Error.WriteLine("       example see-download <file address> <file name>");
            return 2;
        }
    }
}
