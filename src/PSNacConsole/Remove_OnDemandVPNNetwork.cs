/*
 * Declares the Remove-OnDemandVPNNetwork PowerShell cmdlet for Server and Enterprise
 * installations, marked as not supported on Linux and as needing admin rights and a master
 * password.
 */
using CUDACommon;
using System.Management.Automation;

namespace PSNacConsole
{
    [Cmdlet(VerbsCommon.Remove, "OnDemandVPNNetwork", SupportsShouldProcess = false)]
    [CmdletInstallationSupport(NACInstallationType.Server)]
    [CmdletInstallationSupport(NACInstallationType.Enterprise)]
    [CmdletOSNotSupported(OSType.Linux)]
    [CmdletPermission(CmdletRequiresAdmin.Yes, CmdletRequiresMasterPassword.Yes)]
    public class Remove_OnDemandVPNNetwork : BaseCmdlet
    {
        #region Parameters
        /// <summary>
        /// ID and the All switch are both optional, so PowerShell accepts a call that gives
        /// neither; All stays false unless -All is present.
        /// </summary>
        [Parameter(Position = 0, Mandatory = false)]
        public string ID { get; set; }

        [Parameter(Position = 1, Mandatory = false)]
        public SwitchParameter All { get; set; }

        #endregion

        protected override void ExecuteCmdlet()
        {
        }
    }
}
