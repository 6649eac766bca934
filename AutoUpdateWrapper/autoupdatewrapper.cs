/*
 * Lets callers that pass plain marshalled structs run an AutoUpdateClient update check.
 * CheckForUpdatesExWithFeeds builds a new client from a TAutoUpdateClient and an AppInstall from a
 * TAppInstall. It then passes that install and the given DateTime to the client's own
 * CheckForUpdatesExWithFeeds. The result comes back through the out parameter, and the using block
 * disposes the client afterwards. The structs carry strings as BSTRs and flags as 4-byte Win32
 * BOOLs for interop.
 */
using System;
using System.Runtime.InteropServices;
using Sage.Ssdp.Security.Client;

namespace AutoUpdateWrapper
{
    public class ClassAutoUpdateWrapper
    {
        public static void CheckForUpdatesExWithFeeds(
            TAutoUpdateClient autoUpdateClient, TAppInstall appInstall,
            DateTime dateTime, out ICheckForUpdateResponse response)
        {
            using (AutoUpdateClient auClient = new AutoUpdateClient())
            {
                auClient.DownloadDir = autoUpdateClient.DownloadDir;
                auClient.UseProxy = autoUpdateClient.UseProxy;
                auClient.UseDefaultProxy = autoUpdateClient.UseDefaultProxy;
                // A default proxy is still a proxy, so UseProxy is forced on whenever
                // UseDefaultProxy is set, even if the caller passed UseProxy false.
                if (auClient.UseDefaultProxy)
                {
                    auClient.UseProxy = true;
                }
                auClient.UpdateServiceUri = autoUpdateClient.UpdateServiceUri;
                auClient.ProxyAddress = autoUpdateClient.ProxyAddress;
                auClient.ConnectTimeout = autoUpdateClient.ConnectTimeout;
                auClient.CheckTimeout = autoUpdateClient.CheckTimeout;
                auClient.DownloadActivityTimeout = autoUpdateClient.
                DownloadActivityTimeout;
                auClient.UseDefaultProxyCredentials = autoUpdateClient.
                UseDefaultProxyCredentials;
                // Explicit proxy credentials are copied only when default credentials are off;
                // otherwise the client's credential properties keep whatever values it was
                // constructed with.
                if(!auClient.UseDefaultProxyCredentials)
                {
                    auClient.ProxyCredentialUsername = autoUpdateClient.
                    ProxyCredentialUsername;
                    auClient.ProxyCredentialPassword = autoUpdateClient.
                    ProxyCredentialPassword;
                    auClient.ProxyCredentialDomain = autoUpdateClient.
                    ProxyCredentialDomain;
                }
                AppInstall appInst = new AppInstall();
                appInst.ProductId = appInstall.ProductId;
                appInst.VersionId = appInstall.VersionId;
                appInst.Locale = appInstall.Locale;
                // If the check throws, the caller gets no response and the using block still
                // disposes the client.
                response = auClient.
                CheckForUpdatesExWithFeeds(appInst, dateTime);
            }
        }
    }
    public struct TAutoUpdateClient
    {
        [MarshalAs(UnmanagedType.BStr)]
        public string DownloadDir;
        [MarshalAs(UnmanagedType.BStr)]
        public string UpdateServiceUri;
        /// <summary>
        /// UnmanagedType.Bool is the 4-byte Win32 BOOL, where any nonzero value reads as true.
        /// </summary>
        [MarshalAs(UnmanagedType.Bool)]
        public bool UseProxy;
        [MarshalAs(UnmanagedType.Bool)]
        public bool UseDefaultProxy;
        [MarshalAs(UnmanagedType.Bool)]
        public bool UseDefaultProxyCredentials;
        [MarshalAs(UnmanagedType.BStr)]
        public string ProxyAddress;
        [MarshalAs(UnmanagedType.BStr)]
        public string ProxyCredentialUsername;
        [MarshalAs(UnmanagedType.BStr)]
        public string ProxyCredentialPassword;
        [MarshalAs(UnmanagedType.BStr)]
        public string ProxyCredentialDomain;
        /// <summary>
        /// These timeouts have no MarshalAs attribute and marshal as plain 32-bit integers.
        /// </summary>
        public int ConnectTimeout;
        public int CheckTimeout;
        public int DownloadActivityTimeout;
    }
    public struct TAppInstall
    {
        [MarshalAs(UnmanagedType.BStr)]
        public string ProductId;
        [MarshalAs(UnmanagedType.BStr)]
        public string VersionId;
        [MarshalAs(UnmanagedType.BStr)]
        public string Locale;
    }
}
