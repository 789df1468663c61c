/*
 * Declares the Get-PolicyServer PowerShell cmdlet, which takes no parameters; its attributes tag
 * it for Enterprise installations only and mark it as needing neither admin rights nor a master
 * password.
 */
using System.Management.Automation;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using CUDACommon;
using CUDACommon.Network.NDPP;

namespace PSNacConsole
{
    /// <summary>
    /// Cmdlet to Get Policy server information
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "PolicyServer", SupportsShouldProcess = false)]
    [CmdletInstallationSupport(NACInstallationType.Enterprise)]
    [CmdletPermission(CmdletRequiresAdmin.No, CmdletRequiresMasterPassword.No)]
    public class Get_PolicyServer : BaseCmdlet
    {
        protected override void ExecuteCmdlet()
        {
        }
    }
}
