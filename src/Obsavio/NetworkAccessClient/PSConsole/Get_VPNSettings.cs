/*
 * Reads the current VPN settings object from NAC.Config and writes it out through WriteOutput; it takes
 * no parameters and needs neither admin rights nor the master password.
 */
using Obsavio.NetworkAccessClient.Common.Config;
using System.Management.Automation;
using System.Security;

namespace Obsavio.NetworkAccessClient.PSConsole
{
    /// <summary>
    /// Gets the raw VPN settings
    /// </summary>
    [Cmdlet(VerbsCommon.Get,"VPNSettings", SupportsShouldProcess = false)]
    [CmdletPermission(CmdletRequiresAdmin.No, CmdletRequiresMasterPassword.No)]
    public class Get_VPNSettings : BaseCmdlet
    {
        protected override void ExecuteCmdlet() 
        {
            // Get settings and send output
            WriteOutput(NAC.Config.VPNSettings);
        }
    }
}
