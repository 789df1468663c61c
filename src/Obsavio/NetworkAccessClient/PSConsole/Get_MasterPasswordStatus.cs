/*
 * Reports only whether a master password is stored, never the password itself. It writes true when
 * NAC.Config.MasterPassword is non-null and false when it is null, and it uses WriteOutput to send
 * the bare boolean.
 */
using Obsavio.NetworkAccessClient.Common;
using System.Management.Automation;
using System.Security;
using Obsavio.NetworkAccessClient.Common.Helpers;

namespace Obsavio.NetworkAccessClient.PSConsole
{
    /// <summary>
    /// Returns true for existing and false for not existing regardless of what the password is
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "MasterPasswordStatus", SupportsShouldProcess = false)]
    [CmdletPermission(CmdletRequiresAdmin.No, CmdletRequiresMasterPassword.No)]
    public class Get_MasterPasswordStatus : BaseCmdlet
    {
        protected override void ExecuteCmdlet() 
        {
            // Send the output of whether master password is set or not
            WriteOutput(NAC.Config.MasterPassword != null);
        }
    }
}
