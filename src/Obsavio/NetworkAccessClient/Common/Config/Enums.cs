using System;

namespace Obsavio.NetworkAccessClient.Common.Config
{
    public enum VPNIdentities
    {
        RemoteVPNWithDefaultServiceFromWorkDir = 0,
        LocalVPNWithCustomServiceFromSystemDir = 1,
        RemoteVPNWithDefaultServiceFromCustomDir = 2,
        PowershellConsole = 3
    }

    public enum VPNAuthType { UserPassword, Cert, License, SAML }
    public enum VPNType { Basic }
    public enum VPNTunnelMode { Full, Split }
    public enum VPNKeyAgreementProtocol { DiffieHellman, ECDH }
    public enum VPNEncryptionAlgorithm { AES128, AES256 }
    public enum VPNAuthenticationAlgorithm { SHA1, SHA256, SHA512 }
    public enum EVPNConnectState { Disconnected, Connecting, Connected }

    /// <summary>Never used by the console beyond VPNConnectionStatus's property type.</summary>
    public class VPNConnectionStatusMessage { }

    [Flags]
    public enum eConnectionStatus { None = 0, VPN = 1, Connecting = 2 }

    public enum NacHttpTestType { AdminLogin }

    /// <summary>Decides whether a VPN connection may start, and why not.</summary>
    public static class eAppConnectionStatus
    {
        private static int _refusal;

        /// <summary>False while another connection is being set up.</summary>
        public static bool CanConnectVPN(eConnectionStatus status)
        {
            _refusal = status.HasFlag(eConnectionStatus.Connecting) ? 10711 : 0;
            return _refusal == 0;
        }

        /// <summary>The error code for the last refusal of CanConnectVPN.</summary>
        public static int GetPSConsoleErrorCode() => _refusal;
    }
}
