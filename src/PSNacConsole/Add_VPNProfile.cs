/*
 * Adds a VPN profile from PowerShell. The caller's description, authentication type and server
 * address, plus an optional default flag, are packed into one VPNProfile and handed to
 * SCCMManager.Instance.AddOrUpdateVPNProfile. The profile gets automatic authentication and an
 * empty certificate thumbprint. Its Value is Cisco.VPNClientAPI.ProfilePath followed directly by a
 * newly generated random profile name.
 */
using Cisco;
using CUDACommon;
using CUDACommon.Entities;
using CUDACommon.SCCMUtil.SCCMSite;
using System.Management.Automation;

namespace PSNacConsole
{
    [CmdletInstallationSupport(NACInstallationType.User)]
    [CmdletInstallationSupport(NACInstallationType.Machine)]
    [CmdletPermission(CmdletRequiresAdmin.Yes, CmdletRequiresMasterPassword.Yes)]
    [Cmdlet(VerbsCommon.Add, "VPNProfile", SupportsShouldProcess = false)]
    public class Add_VPNProfile : BaseCmdlet
    {
        #region input_parameters
        [Parameter(Position = 0, Mandatory = true)]
        public string Description { get; set; }

        [Parameter(Position = 1, Mandatory = true)]
        public VPNAuthType AuthType { get; set; }

        [Parameter(Position = 2, Mandatory = true)]
        public string ServerAddress { get; set; }

        [Parameter(Position = 3, Mandatory = false)]
        public SwitchParameter Default { get; set; }
        #endregion

        protected override void ExecuteCmdlet()
        {
            // Default is a switch, so EnableDefault is true only when -Default is passed and false
            // otherwise.
            SCCMManager.Instance.AddOrUpdateVPNProfile(new VPNProfile
            {
                AuthApproach = VPNAuthApproach.AUTOMATIC,
                AuthType = AuthType,
                Description = Description,
                Server = ServerAddress,
                Value = Cisco.VPNClientAPI.ProfilePath + ProfileGenerator.GenerateRandomProfileName(),
                CertificateThumbprint = string.Empty,
                EnableDefault = Default.IsPresent
            });
        }
    }
}
