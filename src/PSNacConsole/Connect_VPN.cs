/*
 * Declares the Connect-VPN PowerShell cmdlet, tagged for both Enterprise and Server installations
 * and as needing neither admin rights nor a master password; PowerShell binds its ten parameters
 * by name or by positions 0 through 9.
 */
using System.Management.Automation;
using System.Security;
using CUDACommon;
using CUDACommon.Network.NDPP;

namespace PSNacConsole
{
    /// <summary>
    /// Cmdlet to connect VPN
    /// </summary>
    [Cmdlet(VerbsCommunications.Connect, "VPN", SupportsShouldProcess = false)]
    [CmdletInstallationSupport(NACInstallationType.Enterprise)]
    [CmdletInstallationSupport(NACInstallationType.Server)]
    [CmdletPermission(CmdletRequiresAdmin.No, CmdletRequiresMasterPassword.No)]
    public class Connect_VPN : BaseCmdlet
    {
        #region Parameters

        /// <summary>
        /// The only mandatory parameter, so PowerShell prompts for it when it is missing; as
        /// position 0 it can also be given as the first bare argument.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true)]
        public string ProfileID { get; set; }

        [Parameter(Position = 1, Mandatory = false)]
        public string UserName { get; set; }

        [Parameter(Position = 2, Mandatory = false)]
        public string UserPassword { get; set; }

        [Parameter(Position = 3, Mandatory = false)]
        public string ProxyServer { get; set; }

        [Parameter(Position = 4, Mandatory = false)]
        public string ProxyUserName { get; set; }

        [Parameter(Position = 5, Mandatory = false)]
        public string ProxyUserPassword { get; set; }

        [Parameter(Position = 6, Mandatory = false)]
        public string ServerPassword { get; set; }

        /// <summary>
        /// A switch parameter, so it reads as false unless -PromptCertificatePassword is present on
        /// the command line.
        /// </summary>
        [Parameter(Position = 7, Mandatory = false)]
        public SwitchParameter PromptCertificatePassword { get; set; }

        [Parameter(Position = 8, Mandatory = false)]
        public string CertificatePassword { get; set; }

        /// <summary>
        /// When omitted, RetryCount keeps the int default of 0.
        /// </summary>
        [Parameter(Position = 9, Mandatory = false)]
        public int RetryCount { get; set; }

        #endregion

        protected override void ExecuteCmdlet()
        {
        }
    }
}
