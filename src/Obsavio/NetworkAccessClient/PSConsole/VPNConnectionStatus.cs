/*
 * Pairs a VPN connection state with its latest status message as two settable properties that are
 * not kept in step with each other.
 */
using Obsavio.NetworkAccessClient.Common.Config;

namespace Obsavio.NetworkAccessClient.PSConsole
{
    public class VPNConnectionStatus
    {
        public EVPNConnectState ConnectionState { get; set; }
        public VPNConnectionStatusMessage StatusMessage { get; set; }
    }
}
