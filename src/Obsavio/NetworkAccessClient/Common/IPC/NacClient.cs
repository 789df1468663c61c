using System;
using System.Linq;
using System.Security;
using System.Text.Json;
using Obsavio.NetworkAccessClient.Common.Config;
using Obsavio.NetworkAccessClient.Common.Helpers;
using Prov = Obsavio.NetworkAccessClient.Common.Providers.PolicyServer.Prov;

namespace Obsavio.NetworkAccessClient.Common.IPC
{
    public static class NetearlyIPC
    {
        public class AsyncResult
        {
            /// <summary>0 on success, else the service's negative result code.</summary>
            public int code { get; set; }
        }
    }

    public class VpnTraffic
    {
        public long Download { get; set; }
        public long Upload { get; set; }
        /// <summary>Bytes a second, both ways, since the connection started.</summary>
        public double Speed { get; set; }
    }

    /// <summary>The VPN requests of the client service.</summary>
    public static class NacClient
    {
        public static EVPNConnectState VpnGetStatus() =>
            Enum.Parse<EVPNConnectState>(ServiceConnection.Call("vpn_status").GetProperty("state").GetString());

        public static VpnTraffic VpnGetBytesAndSpeed()
        {
            JsonElement answer = ServiceConnection.Call("vpn_traffic");
            return new VpnTraffic
            {
                Download = answer.GetProperty("download").GetInt64(),
                Upload = answer.GetProperty("upload").GetInt64(),
                Speed = answer.GetProperty("speed").GetDouble()
            };
        }

        /// <summary>
        /// Asks the service to connect to the server of the context's profile. On success the user
        /// name and password are cached for that server, encrypted for the current user.
        /// </summary>
        public static NetearlyIPC.AsyncResult VpnConnect(VPNProfileContext context, string username, SecureString userPassword,
            SecureString oneTimePassword, SecureString samlCookie, string proxyUsername, SecureString proxyPassword, SecureString pfxPassword)
        {
            VPNProfile profile = context.Profiles.First();
            JsonElement answer = ServiceConnection.Call("vpn_connect", new { server = profile.ServerAddress, description = profile.Description, username });
            NetearlyIPC.AsyncResult result = new NetearlyIPC.AsyncResult { code = answer.GetProperty("code").GetInt32() };
            if (result.code == 0 && username != null)
            {
                NacConfiguration.CurrentSettings.VPNCredentials[profile.ServerAddress] = new VPNCredential
                {
                    UserName = username,
                    UserPassword = userPassword == null ? null : gCore.Encryption.EncryptStringToSecureString(userPassword.ToPlainText(), TypeOfEncyption.CurrentUser).ToPlainText()
                };
                NacConfiguration.SaveOrThrow();
            }
            return result;
        }

        public static void VpnDisconnect() => ServiceConnection.Call("vpn_disconnect");

        public static void SetPersonalFirewall(bool enabled) => ServiceConnection.Call("firewall", new { enabled });
    }

    /// <summary>The policy-server requests of the client service.</summary>
    public static class NacIPC
    {
        /// <summary>The policy servers the service knows; null when it cannot be asked.</summary>
        public static Prov PS_Get()
        {
            try
            {
                return ServiceConnection.Call("ps_get").GetProperty("ps").Deserialize<Prov>();
            }
            catch (Exception e) when (e is InvalidOperationException || e is System.IO.IOException)
            {
                return null;
            }
        }

        /// <summary>Clears the policy servers learned through DHCP; returns how many went.</summary>
        public static int PS_ClearDhcp() => ServiceConnection.Call("ps_clear_dhcp").GetProperty("cleared").GetInt32();
    }

    public class NACMessage
    {
        public NACMessage(string text)
        {
            Text = text;
        }

        public string Text { get; }
    }

    public class NACIpcClientV2
    {
        public void SendCommand(NACMessage message) => ServiceConnection.Call("message", new { text = message.Text });
    }
}
