// STAND-IN: replaces the maker's update-client library (not to be had here) with the members that
// AutoUpdateWrapper uses. The feed it reads is this stand-in's own plain format: one release a
// line, "product;version;locale;yyyy-MM-dd;download address", blank lines and "#" lines skipped.
using System;
using System.Globalization;
using System.IO;
using System.Net;

namespace Sage.Ssdp.Security.Client
{
    /// <summary>
    /// The installed product whose updates are looked for.
    /// </summary>
    public class AppInstall
    {
        public string ProductId { get; set; }
        public string VersionId { get; set; }
        public string Locale { get; set; }
    }

    /// <summary>
    /// The answer of one update check: whether a newer release exists, and which.
    /// </summary>
    public interface ICheckForUpdateResponse
    {
        bool UpdateAvailable { get; }
        string VersionId { get; }
        DateTime PublicationDate { get; }
        string DownloadUri { get; }
    }

    class CheckForUpdateResponse : ICheckForUpdateResponse
    {
        public bool UpdateAvailable { get; set; }
        public string VersionId { get; set; }
        public DateTime PublicationDate { get; set; }
        public string DownloadUri { get; set; }
    }

    /// <summary>
    /// Reads the update feed at UpdateServiceUri, a file path or an http address.
    /// </summary>
    public class AutoUpdateClient : IDisposable
    {
        public string DownloadDir { get; set; }
        public string UpdateServiceUri { get; set; }
        public bool UseProxy { get; set; }
        public bool UseDefaultProxy { get; set; }
        public bool UseDefaultProxyCredentials { get; set; }
        public string ProxyAddress { get; set; }
        public string ProxyCredentialUsername { get; set; }
        public string ProxyCredentialPassword { get; set; }
        public string ProxyCredentialDomain { get; set; }
        public int ConnectTimeout { get; set; }
        public int CheckTimeout { get; set; }
        public int DownloadActivityTimeout { get; set; }

        /// <summary>
        /// Answers the newest release of the install's product and locale that is newer than its
        /// version and published on or before aDate; UpdateAvailable is false when there is none.
        /// </summary>
        public ICheckForUpdateResponse CheckForUpdatesExWithFeeds(AppInstall aInstall, DateTime aDate)
        {
            CheckForUpdateResponse MyBest = new CheckForUpdateResponse();
            Version MyNewest = Version.Parse(aInstall.VersionId);
            foreach (string MyLine in ReadFeed().Split('\n'))
            {
                string[] MyFields = MyLine.Trim().Split(';');
                if (MyFields.Length < 5 || MyFields[0].StartsWith("#"))
                {
                    continue;
                }
                Version MyVersion = Version.Parse(MyFields[1].Trim());
                DateTime MyDate = DateTime.ParseExact(MyFields[3].Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture);
                if (MyFields[0].Trim() == aInstall.ProductId && string.Equals(MyFields[2].Trim(), aInstall.Locale, StringComparison.OrdinalIgnoreCase)
                    && MyVersion > MyNewest && MyDate <= aDate.Date)
                {
                    MyNewest = MyVersion;
                    MyBest = new CheckForUpdateResponse { UpdateAvailable = true, VersionId = MyFields[1].Trim(), PublicationDate = MyDate, DownloadUri = MyFields[4].Trim() };
                }
            }
            return MyBest;
        }

        private string ReadFeed()
        {
            Uri MyUri = new Uri(UpdateServiceUri, UriKind.RelativeOrAbsolute);
            if (!MyUri.IsAbsoluteUri || MyUri.IsFile)
            {
                return File.ReadAllText(MyUri.IsAbsoluteUri ? MyUri.LocalPath : UpdateServiceUri);
            }
            HttpWebRequest MyRequest = (HttpWebRequest)WebRequest.Create(MyUri);
            if (CheckTimeout > 0)
            {
                MyRequest.Timeout = CheckTimeout;
            }
            if (UseProxy && !UseDefaultProxy)
            {
                MyRequest.Proxy = new WebProxy(ProxyAddress);
            }
            if (UseProxy && !UseDefaultProxyCredentials && MyRequest.Proxy != null)
            {
                MyRequest.Proxy.Credentials = new NetworkCredential(ProxyCredentialUsername, ProxyCredentialPassword, ProxyCredentialDomain);
            }
            using (WebResponse MyResponse = MyRequest.GetResponse())
            using (StreamReader MyReader = new StreamReader(MyResponse.GetResponseStream()))
            {
                return MyReader.ReadToEnd();
            }
        }

        public void Dispose()
        {
        }
    }
}
