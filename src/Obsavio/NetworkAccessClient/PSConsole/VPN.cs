using System.Management.Automation;
using Obsavio.NetworkAccessClient.Common.Helpers;
using Obsavio.NetworkAccessClient.Common.Config;
using Obsavio.NetworkAccessClient.Common.IPC;
using System.Security;

namespace Obsavio.NetworkAccessClient.PSConsole
{
    [Cmdlet(VerbsCommon.Get, "VPNConnectionStatus", SupportsShouldProcess = false)]
    [CmdletPermission(requiresAdmin: CmdletRequiresAdmin.No, requiresMasterPassword: CmdletRequiresMasterPassword.No)]
    public class Get_VPNConnectionStatus : BaseCmdlet
    {
        protected override void ExecuteCmdlet()
        {
            // get current status.  this implies IsRunning
            var status = NacClient.VpnGetStatus();
            var info = NacClient.VpnGetBytesAndSpeed();

            WriteVerbose((NacConfiguration.VPNProfileContext + "/" + status));
            WriteVerbose(("Download=" + info.Download.ToDecimalFormat() + " Bytes, Upload=" + info.Upload.ToDecimalFormat() + " Bytes, Speed=" + info.Speed.ToSpeedFormat()));
            WriteOutput(new { connection = status, download_bytes = info.Download.ToDecimalFormat(), upload_bytes = info.Upload.ToDecimalFormat(), speed = info.Speed.ToSpeedFormat() });
        }
    }

    [Cmdlet(VerbsCommunications.Connect, "VPN", SupportsShouldProcess = false)]
    [CmdletPermission(requiresAdmin: CmdletRequiresAdmin.No, requiresMasterPassword: CmdletRequiresMasterPassword.No)]
    public class Connect_VPN : BaseCmdlet
    {
        static VPNProfiles vp = new VPNProfiles();

        // use Profile
        [Parameter(ParameterSetName = "Profile", Mandatory = true, Position = 0)]
        public int ProfileID { get; set; }

        [Parameter(ParameterSetName = "Profile", Mandatory = true, Position = 1)]
        public VPNProfileContext ProfileContext { get; set; }

        [Parameter(ParameterSetName = "Profile", Mandatory = false, Position = 2)]
        [Parameter(ParameterSetName = "Manual", Mandatory = false, Position = 7)]
        public string UserName { get; set; }

        [Parameter(ParameterSetName = "Profile", Mandatory = false, Position = 3)]
        [Parameter(ParameterSetName = "Manual", Mandatory = false, Position = 8)]
        public SecureString UserPassword { get; set; }

        [Parameter(ParameterSetName = "Profile", Mandatory = false, Position = 4)]
        [Parameter(ParameterSetName = "Manual", Mandatory = false, Position = 9)]
        public SecureString OneTimePassword { get; set; }

        [Parameter(ParameterSetName = "Profile", Mandatory = false, Position = 5)]
        [Parameter(ParameterSetName = "Manual", Mandatory = false, Position = 10)]
        public SecureString SAMLCookie { get; set; }

        [Parameter(ParameterSetName = "Profile", Mandatory = false, Position = 6)]
        public string ProxyUserName { get; set; }

        [Parameter(ParameterSetName = "Profile", Mandatory = false, Position = 7)]
        public SecureString ProxyUserPassword { get; set; }

        [Parameter(ParameterSetName = "Profile", Mandatory = false, Position = 8)]
        public SecureString CertificateOrLicensePassword { get; set; }

        // use Manual
        [Parameter(ParameterSetName = "Manual", Mandatory = true, Position = 0)]
        public string ServerAddress { get; set; }

        [Parameter(ParameterSetName = "Manual", Mandatory = true, Position = 1)]
        public string Description { get; set; }

        [Parameter(ParameterSetName = "Manual", Mandatory = false, Position = 2)]
        public VPNAuthType AuthenticationMethod { get; set; }

        [Parameter(ParameterSetName = "Manual", Mandatory = true, Position = 3)]
        public VPNTunnelMode TunnelMode { get; set; }

        [Parameter(ParameterSetName = "Manual", Mandatory = false, Position = 4)]
        public VPNKeyAgreementProtocol KeyAgreementProtocol { get; set; }

        [Parameter(ParameterSetName = "Manual", Mandatory = true, Position = 5)]
        public VPNEncryptionAlgorithm EncryptionAlgorithm { get; set; }

        [Parameter(ParameterSetName = "Manual", Mandatory = true, Position = 6)]
        public VPNAuthenticationAlgorithm AuthenticationAlgorithm { get; set; }

        [Parameter(ParameterSetName = "Manual", Mandatory = true, Position = 11)]
        public string SignatureHash { get; set; }

        protected override void ExecuteCmdlet()
        {
            if (!CheckNacIsRunning())
            {
                StandardErrorHandler(10000); // NAC_NOT_RUNNING
                return;
            }

            // decide Profile or Manual
            if (ServerAddress != null && ServerAddress != "")
            {
                // Manual
                if (IsValidConnectVPNManual_ParameterSet(Description,
                    ServerAddress,
                    AuthenticationMethod,
                    TunnelMode,
                    KeyAgreementProtocol,
                    EncryptionAlgorithm,
                    AuthenticationAlgorithm,
                    SignatureHash,
                    UserName,
                    UserPassword,
                    OneTimePassword,
                    SAMLCookie) == false)
                {
                    StandardErrorHandler(0);
                    return;
                }
            }            
            else
            {
                // use Profile
                if (IsValidConnectVPNProfile_ParameterSet(ProfileID, ProfileContext) == false)
                {
                    StandardErrorHandler(0);
                    return;
                }

                setMissingParametersFromCachedProfile(
                    VPNType.Basic, 
                    ProfileID,
                    ProfileContext,
                    UserName,
                    UserPassword,
                    OneTimePassword,
                    SAMLCookie);
            }

            if (!VpnVerifyNoCertLicenseIssues()) { return; } // will SEH if needed

            if (!eAppConnectionStatus.CanConnectVPN(NacConfiguration.ConnectionStatus &~ eConnectionStatus.VPN))
            {
                StandardErrorHandler(eAppConnectionStatus.GetPSConsoleErrorCode());
                return;
            }

            // for VPN, always do regular Online check
            int online_result = NacConfiguration.OnlineTest(NacHttpTestType.AdminLogin);
            if (online_result != 0)
            {
                StandardErrorHandler(10008); // NAC_OFFLINE
                return;
            }

            // start main task
            NetearlyIPC.AsyncResult result = NacClient.VpnConnect(
                                            NacConfiguration.VPN.VPNProfileContext,
                                            NacConfiguration.VPN.Username,
                                            NacConfiguration.VPN.UserPassword,
                                            NacConfiguration.VPN.OneTimePassword,
                                            NacConfiguration.VPN.SAMLCookie,
                                            ProxyUserName ?? NacConfiguration.VPN.Proxy.ProxyUsername,
                                            ProxyUserPassword ?? NacConfiguration.VPN.Proxy.ProxyPassword,
                                            CertificateOrLicensePassword ?? NacConfiguration.VPN.WindowsPFXPassword
                                        );

            // when main task finishes, write message
            switch (result.code)
            {
                case (-207):
                    StandardErrorHandler(10200, "Incorrect Proxy Username/Password."); // VPN_Connect_Error_TUNCTL_FAILED
                    return;
                case (-701):
                    StandardErrorHandler(10201, "Auth + Proxy Username/Password Error. 'username/password' does not match credentials for the user on the proxy."); // VPN_Connect_Error_PROXY_USERNAME_AND_PASSWORD_INCORRECT
                    return;
                case (-703):
                    StandardErrorHandler(10202, "Authentication with the VPN failed. Auth Username/Password incorrect."); // VPN_Connect_Error_AUTH_WITH_SERVER_FAILED
                    return;
                case (-704):
                    StandardErrorHandler(10210, "Authentication with the VPN failed. OTP incorrect."); // VPN_Connect_Error_AUTH_WITH_SERVER_FAILED
                    return;
                case (-710):
                    StandardErrorHandler(10203, "Authentication with the VPN failed. User certificate or certificate password missing or incorrect."); // VPN_Connect_Error_MISSING_USERNAME_AND_PASSWORD_CERT_LICENSE
                    return;
                case (-711):
                    StandardErrorHandler(10204, "Authentication with the VPN failed. CA certificate missing."); // VPN_Connect_Error_CA_CERT_MISSING
                    return;
                case (-712):
                    StandardErrorHandler(10205, "Authentication with the VPN failed. CRL missing."); // VPN_Connect_Error_CRL_MISSING
                    return;
                case (-730):
                    StandardErrorHandler(10711, "Cannot start VPN."); // VPN_Connect_Error_CANNOT_START_VPN
                    return;
                case (-731):
                    StandardErrorHandler(10712, "Failed to connect to the VPN server."); // VPN_Connect_Error_FAILED_TO_CONNECT_TO_SERVER
                    return;
                case (-732):
                    StandardErrorHandler(10713, "Failed to connect to the VPN server. Server is not running."); // VPN_Connect_Error_SERVER_NOT_RUNNING
                    return;
                case (-733):
                    StandardErrorHandler(10714, "Failed to connect to the VPN server. Server returned error."); // VPN_Connect_Error_SERVER_GENERIC_ERROR
                    return;
                case (-740):
                    StandardErrorHandler(10716, "VPN Connection Failed (0x801901C4)."); // VPN_Connect_Error_NEGOTIATION_FAILED
                    return;
                case (-750):
                    StandardErrorHandler(10717); // VPN_Connect_SUCCESS_REQUIRES_FIREWALL_UPDATE
                    return;
                case (-751):
                    StandardErrorHandler(10720); // VPN_Connect_SUCCESS_REQUIRES_REBOOT_AFTER_FINISH
                    return;
                case (-752):
                    StandardErrorHandler(10721); // VPN_Connect_SUCCESS_REQUIRES_NAC_UPGRADE_VERSION
                    return;
                case (-753):
                    StandardErrorHandler(10722); // VPN_Connect_SUCCESS_REQUIRES_OS_UPGRADE_VERSION
                    return;
#if DEBUG
                case (-1):
                    WriteDebug("BROKER_ERROR.");
                    break;
#endif
            }
        }
    }

    [Cmdlet(VerbsCommunications.Disconnect, "VPN", SupportsShouldProcess = false)]
    [CmdletPermission(requiresAdmin: CmdletRequiresAdmin.No, requiresMasterPassword: CmdletRequiresMasterPassword.No)]
    public class Disconnect_VPN : BaseCmdlet
    {
        protected override void ExecuteCmdlet()
        {
            NacClient.VpnDisconnect();
        }
    }
}
