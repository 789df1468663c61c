/*
 * Reports whether a master password has been set by checking
 * SCCMManager.Instance.MasterPasswordHash for null or empty. It writes a verbose message for
 * either case and then outputs the matching Boolean.
 */
using System.Management.Automation;
using CUDACommon;
using CUDACommon.Entities;
using CUDACommon.SCCMUtil.SCCMSite;

namespace PSNacConsole
{
    /// <summary>
    /// Declared as needing neither admin rights nor the master password.
    /// </summary>
    [CmdletInstallationSupport(NACInstallationType.User)]
    [CmdletInstallationSupport(NACInstallationType.Machine)]
    [Cmdlet(VerbsCommon.Get, "MasterPasswordStatus", SupportsShouldProcess = false)]
    [CmdletPermission(CmdletRequiresAdmin.No, CmdletRequiresMasterPassword.No)]
    public class Get_MasterPasswordStatus : BaseCmdlet
    {
        protected override void ExecuteCmdlet()
        {
            if (string.IsNullOrEmpty(SCCMManager.Instance.MasterPasswordHash))
            {
                WriteVerbose("master password is not set!");
            }
            else
            {
                WriteVerbose("master password is set!");
            }
            WriteObject(!string.IsNullOrEmpty(SCCMManager.Instance.MasterPasswordHash));
        }       
    }
}
