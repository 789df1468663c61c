/*
 * Removes VPN profiles through SCCMManager, either all of them with -All or the one named by -ID.
 * Removing everything asks for confirmation through ShouldProcess unless -Force is given. When
 * RemoveVPNProfile returns false for a single ID, the cmdlet raises a terminating InvalidArgument
 * error.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using CUDACommon;
using CUDACommon.Entities;
using CUDACommon.SCCMUtil.SCCMSite;

namespace PSNacConsole
{
    [CmdletInstallationSupport(NACInstallationType.User)]
    [CmdletInstallationSupport(NACInstallationType.Machine)]
    [Cmdlet(VerbsCommon.Remove, "VPNProfile", SupportsShouldProcess = true)]
    [CmdletPermission(CmdletRequiresAdmin.Yes, CmdletRequiresMasterPassword.Yes)]
    public class Remove_VPNProfile : BaseCmdlet
    {
        #region input_parameters
        [Parameter(Position = 0, Mandatory = false)]
        public string ID { get; set; }

        [Parameter(Position = 1, Mandatory = false)]
        public SwitchParameter All { get; set; }

        [Parameter(Position = 2, Mandatory = false)]
        public SwitchParameter Force { get; set; }
        #endregion

        protected override void ExecuteCmdlet()
        {
			if (!All.IsPresent && string.IsNullOrEmpty(ID))
            {
                throw new CmdletException("-ID or -All required!");
            }

            // -All takes precedence over -ID when both are present.
            if(All.IsPresent)
            {
                // With -Force the confirmation is skipped. Otherwise, if ShouldProcess returns
                // false, as when the user declines or under -WhatIf, nothing is removed.
                if(!Force.IsPresent)
                    if(!ShouldProcess(Resources.REMOVE_ALL_VPN_PROFILES_WARNING))
                        return;

                SCCMManager.Instance.RemoveAllVPNProfiles();
            }
            else
            {
                if(!SCCMManager.Instance.RemoveVPNProfile(ID))
                    ThrowTerminatingError(new ErrorRecord(new ArgumentException("no VPN profile with given ID"), "", ErrorCategory.InvalidArgument, null));
            }
        }
    }
}
