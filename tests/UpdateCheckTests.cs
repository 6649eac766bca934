/*
 * Checks the update lookup of ClassAutoUpdateWrapper against a feed written to a temporary file,
 * whose path serves as the client's UpdateServiceUri. The installed product, version and locale,
 * together with a reference date, decide which feed line, if any, is offered.
 */
using System;
using System.IO;
using AutoUpdateWrapper;
using Sage.Ssdp.Security.Client;
using Xunit;

namespace Tests
{
    public class UpdateCheckTests
    {
        private static ICheckForUpdateResponse Check(string aFeed, string aVersion, DateTime aDate)
        {
            // Each feed line reads product;version;locale;publication date;download link. The file
            // is deleted once the answer is in.
            string MyFeed = Path.GetTempFileName();
            File.WriteAllText(MyFeed, aFeed);
            TAutoUpdateClient MyClient = new TAutoUpdateClient { UpdateServiceUri = MyFeed };
            TAppInstall MyInstall = new TAppInstall { ProductId = "PAIE", VersionId = aVersion, Locale = "fr-FR" };
            ClassAutoUpdateWrapper.CheckForUpdatesExWithFeeds(MyClient, MyInstall, aDate, out ICheckForUpdateResponse MyResponse);
            File.Delete(MyFeed);
            return MyResponse;
        }

        private const string Feed = "PAIE;5.1.0;fr-FR;2026-01-10;http://127.0.0.1/paie-5.1.0.exe\n"
                                  + "PAIE;5.2.0;fr-FR;2026-03-01;http://127.0.0.1/paie-5.2.0.exe\n"
                                  + "PAIE;6.0.0;en-GB;2026-02-01;http://127.0.0.1/paie-6.0.0.exe\n"
                                  + "COMPTA;9.0.0;fr-FR;2026-02-01;http://127.0.0.1/compta-9.0.0.exe\n";

        [Fact]
        public void NewestPublishedVersionOfProductAndLocaleIsAnswered()
        {
            // Only PAIE fr-FR lines count. With the reference date after both, 5.2.0 wins over
            // 5.1.0, while the en-GB 6.0.0 and the other product are ignored.
            ICheckForUpdateResponse MyResponse = Check(Feed, "5.0.3", new DateTime(2026, 6, 1));
            Assert.True(MyResponse.UpdateAvailable);
            Assert.Equal("5.2.0", MyResponse.VersionId);
            Assert.Equal("http://127.0.0.1/paie-5.2.0.exe", MyResponse.DownloadUri);
        }

        [Fact]
        public void VersionPublishedAfterTheDateOrNotNewerGivesNone()
        {
            // The reference date falls between the two fr-FR releases, so 5.2.0 is not yet
            // published: 5.0.3 is offered 5.1.0, and 5.1.0 is offered nothing.
            Assert.Equal("5.1.0", Check(Feed, "5.0.3", new DateTime(2026, 2, 15)).VersionId);
            Assert.False(Check(Feed, "5.1.0", new DateTime(2026, 2, 15)).UpdateAvailable);
            // Nothing newer than the installed 5.2.0 exists, even at the later date.
            Assert.False(Check(Feed, "5.2.0", new DateTime(2026, 6, 1)).UpdateAvailable);
        }
    }
}
