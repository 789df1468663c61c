/*
 * Changes to the policy-server list and to the list of approved certificate authorities. Both
 * lists live in the settings file; the callers save it with NacConfiguration.SaveSettings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Prov = Obsavio.NetworkAccessClient.Common.Providers.PolicyServer.Prov;
using Entry = Obsavio.NetworkAccessClient.Common.Providers.PolicyServer.Entry;

namespace Obsavio.NetworkAccessClient.Common.Config
{
    /// <summary>
    /// Each method changes only the Prov or list it is given, apart from ValidateID, which reads
    /// the stored settings; nothing here saves, so a change lasts only if the caller then saves the
    /// settings.
    /// </summary>
    public static class PolicyServer
    {
        public const int ID_NOT_SET = -1;
        /// <summary>
        /// RetCodeOK and RetCodeDOWNLOAD_OK are both 0, so a caller cannot tell them apart by
        /// number.
        /// </summary>
        public const int RetCodeOK = 0;
        public const int RetCodeDOWNLOAD_OK = 0;
        public const int RetCodeDISCOVERY_ALREADY_CA_WARNING = 1;
        public const int RetCodeDISCOVERY_FAILED = 2;
        public const int RetCodeDOWNLOAD_FAILED = 3;
        public const int RetCodeNOT_FOUND = 4;

        /// <summary>
        /// Add hands back the same Prov it was given, whether or not it changed; only status 0
        /// means an entry was added to it.
        /// </summary>
        public class AddResult
        {
            public int status { get; set; }
            public Prov ps { get; set; }
        }

        /// <summary>
        /// Discovers the policy server at the address and records it with the fingerprint of the
        /// certificate it serves. With warnIfApprovedCA, a server whose certificate is already an
        /// approved certificate authority stops with RetCodeDISCOVERY_ALREADY_CA_WARNING.
        /// </summary>
        public static AddResult Add(Prov ps, string address, bool downloadCertificate, bool warnIfApprovedCA)
        {
            // It stays null unless downloadCertificate is set, so without a download the
            // approved-CA check below is skipped and the entry gets a null fingerprint.
            X509Certificate2 cert = null;
            using (HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(5) })
            {
                // .Result wraps a timeout, a refused connection or a non-success status in an
                // AggregateException, which gives RetCodeDISCOVERY_FAILED; bytes that do not load
                // as a certificate give RetCodeDOWNLOAD_FAILED.
                try
                {
                    // The fetch runs even when no download is asked for, since answering it is
                    // what counts as discovery.
                    byte[] served = http.GetByteArrayAsync($"http://{address}/certificate").Result;
                    if (downloadCertificate)
                        cert = X509CertificateLoader.LoadCertificate(served);
                }
                catch (AggregateException) { return new AddResult { status = RetCodeDISCOVERY_FAILED, ps = ps }; }
                catch (CryptographicException) { return new AddResult { status = RetCodeDOWNLOAD_FAILED, ps = ps }; }
            }
            // The SHA-1 thumbprint is compared with the stored ids as an exact string here, so
            // letter case matters, unlike the case-insensitive lookups on approved CAs below.
            if (warnIfApprovedCA && cert != null && NacConfiguration.CurrentSettings.cas.Any(ca => ca.id == cert.Thumbprint))
                return new AddResult { status = RetCodeDISCOVERY_ALREADY_CA_WARNING, ps = ps };
            // The new ID is one above the highest present: IDs 2 and 7 give 8, an empty list gives
            // 1. The address is not checked against existing entries, so adding one twice gives
            // two entries.
            ps.storage.policyServers.Add(new Entry
            {
                id = ps.storage.policyServers.Select(e => e.id).DefaultIfEmpty(0).Max() + 1,
                description = $"Policy server {address}",
                address = address,
                public_key_fingerprint = cert?.GetCertHashString(HashAlgorithmName.SHA256)
            });
            return new AddResult { status = RetCodeDOWNLOAD_OK, ps = ps };
        }

        /// <summary>
        /// Looks in the stored settings, not in a Prov a caller may be editing.
        /// </summary>
        public static bool ValidateID(int id) => NacConfiguration.CurrentSettings.ps.storage.policyServers.Any(e => e.id == id);

        public static int DeleteAll(Prov ps)
        {
            ps.storage.policyServers.Clear();
            return RetCodeOK;
        }

        /// <summary>
        /// Every entry with the ID is removed; RetCodeNOT_FOUND only when none was.
        /// </summary>
        public static int Delete(Prov ps, int id) => ps.storage.policyServers.RemoveAll(e => e.id == id) > 0 ? RetCodeOK : RetCodeNOT_FOUND;
    }

    /// <summary>An approved certificate authority; its ID is the certificate's SHA-1 thumbprint.</summary>
    public class AppApprovedCertificateAuthority
    {
        /// <summary>
        /// The same certificate always gives the same id, so SecurityConfig.UpdateCACert can
        /// replace an entry rather than add a second.
        /// </summary>
        public string id { get; set; }
        public string subject { get; set; }
        public DateTime not_after { get; set; }
        public string certificate { get; set; }

        public static bool ValidateID(string id) => NacConfiguration.CurrentSettings.cas.Any(ca => string.Equals(ca.id, id, StringComparison.OrdinalIgnoreCase));
    }

    public static class AppCABase
    {
        public const int RetCodeOK = 0;
        public const int RetCodeNOT_FOUND = 1;

        public static int DeleteAll(List<AppApprovedCertificateAuthority> cas)
        {
            cas.Clear();
            return RetCodeOK;
        }

        /// <summary>
        /// Case-insensitive, so "ab12" removes an entry stored as "AB12"; every match is removed.
        /// </summary>
        public static int Delete(List<AppApprovedCertificateAuthority> cas, string id) =>
            cas.RemoveAll(ca => string.Equals(ca.id, id, StringComparison.OrdinalIgnoreCase)) > 0 ? RetCodeOK : RetCodeNOT_FOUND;
    }
}
