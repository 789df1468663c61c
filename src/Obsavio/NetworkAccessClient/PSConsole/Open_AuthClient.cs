/*
 * Launches whatever CalvaToPaths.ObsavioClientLocation points to and returns at once, without
 * waiting for the process or writing any output.
 */
using System.Management.Automation;
using System.Diagnostics;
using Obsavio.NetworkAccessClient.Common.Helpers;
using Obsavio.NetworkAccessClient.Common.Styling.PowerShell;

namespace Obsavio.NetworkAccessClient.PSConsole
{
    [Cmdlet(VerbsCommon.Open, "AuthClient", SupportsShouldProcess = false)]
    [CmdletPermission(CmdletRequiresAdmin.No, CmdletRequiresMasterPassword.No)]

    public class Open_AuthClient : BaseCmdlet
    {
        protected override void ExecuteCmdlet()
        {
            // Process.Start throws if the path cannot be started, and that exception is not
            // handled here.
            Process.Start(CalvaToPaths.ObsavioClientLocation);

        }
    }
}
