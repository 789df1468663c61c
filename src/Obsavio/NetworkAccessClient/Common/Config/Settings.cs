/*
 * The settings file of the client: ConfigurationSettings is its root, kept as JSON in the
 * config dir. NAC.Config and NacConfiguration are two names over this one object.
 */
using System.Collections.Generic;
using System.Security;
using System.Text.Json.Serialization;

namespace Obsavio.NetworkAccessClient.Common.Config
{
    public class ConfigurationSettings
    {
        public HealthAgentSettings Agent { get; set; } = new HealthAgentSettings();
        public VPNSettings VPN { get; set; } = new VPNSettings();
        /// <summary>Cipher text from gCore.Encryption; null when no master password is set.</summary>
        public string MasterPassword { get; set; }
        /// <summary>Cipher text from gCore.Encryption.</summary>
        public string VPNServerPassword { get; set; }
        public string Username { get; set; }
        /// <summary>The Windows password as it was given.</summary>
        public string Password { get; set; }
        public List<VPNProfile> VPNProfiles { get; set; } = new List<VPNProfile>();
        /// <summary>User name and encrypted password last used for each VPN server address.</summary>
        public Dictionary<string, VPNCredential> VPNCredentials { get; set; } = new Dictionary<string, VPNCredential>();
        public Providers.PolicyServer.Prov ps { get; set; } = new Providers.PolicyServer.Prov();
        public List<AppApprovedCertificateAuthority> cas { get; set; } = new List<AppApprovedCertificateAuthority>();
        public string default_ca { get; set; }
    }

    public class HealthAgentSettings
    {
        public int health_agent_check_interval_sec { get; set; } = 300;
        public int online_session_bandwidth_report_interval_min { get; set; } = 15;
        public int offline_session_bandwidth_report_interval_min { get; set; } = 60;
    }

    /// <summary>
    /// The VPN settings; the secrets and the context are what Connect-VPN hands to the service,
    /// kept in memory only.
    /// </summary>
    public class VPNSettings
    {
        [JsonIgnore] public VPNProfileContext VPNProfileContext { get; set; }
        public string Username { get; set; }
        [JsonIgnore] public SecureString UserPassword { get; set; }
        [JsonIgnore] public SecureString OneTimePassword { get; set; }
        [JsonIgnore] public SecureString SAMLCookie { get; set; }
        public ProxySettings Proxy { get; set; } = new ProxySettings();
        [JsonIgnore] public SecureString WindowsPFXPassword { get; set; }
    }

    public class ProxySettings
    {
        public string ProxyUsername { get; set; }
        [JsonIgnore] public SecureString ProxyPassword { get; set; }
    }

    public class VPNCredential
    {
        public string UserName { get; set; }
        public string UserPassword { get; set; }
    }
}
