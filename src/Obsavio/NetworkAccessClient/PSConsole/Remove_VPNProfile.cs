/*
 * Declares the Remove-VPNProfile PowerShell cmdlet on BaseCmdlet, with five optional positional
 * parameters that select which stored profiles to target and whether credentials go too. It
 * removes the profile given by -ID, or with -All every profile (of -Context when given); the
 * master password is checked as Set-VPNProfile's is.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using System.Security;
using Obsavio.NetworkAccessClient.Common.Config;
using Obsavio.NetworkAccessClient.Common.Helpers;
using Obsavio.NetworkAccessClient.Common.Styling;

namespace Obsavio.NetworkAccessClient.PSConsole
{
    /// <summary>
    /// SupportsShouldProcess is false, so PowerShell adds no -WhatIf or -Confirm parameters to this
    /// command.
    /// </summary>
    [Cmdlet(VerbsCommon.Remove, "VPNProfile", SupportsShouldProcess = false)]
    [CmdletPermission(CmdletRequiresAdmin.ContextBased, CmdletRequiresMasterPassword.Yes)]
    public class Remove_VPNProfile : BaseCmdlet
    {
        /// <summary>
        /// Nullable, so an omitted ID stays null and can be told apart from a supplied 0.
        /// </summary>
        [Parameter(Position = 0, Mandatory = false)]
        public int? ID { get; set; }
        [Parameter(Position = 1, Mandatory = false)]
        public VPNProfileContext Context { get; set; }
        [Parameter(Position = 2, Mandatory = false)]
        public SwitchParameter All { get; set; }
        [Parameter(Position = 3, Mandatory = false)]
        public SecureString MasterPassword { get; set; }
        [Parameter(Position = 4, Mandatory = false)]
        public SwitchParameter DeleteCredentials { get; set; }

        protected sealed override void ProcessRecord()
        {
            ExecuteCmdlet();
        }

        protected override void ExecuteCmdlet()
        {
            if (!All.IsPresent && !ID.HasValue)
            {
                ThrowTerminatingError(new ErrorRecord(new ArgumentException("-ID or -All required!"), "", ErrorCategory.InvalidArgument, null));
            }

            VPNProfiles profiles = NAC.Config.VPNProfiles;
            if (All.IsPresent)
            {
                // Every profile, or with -Context those of that context.
                profiles.RemoveProfiles(Context == null ? profiles.BaseList : profiles.GetList(Context), DeleteCredentials, MasterPassword);
            }
            else
            {
                VPNProfile profile = profiles.GetProfile(ID.Value);
                if (profile == null)
                    ThrowTerminatingError(new ErrorRecord(new ArgumentException("no VPN profile with given ID"), "", ErrorCategory.InvalidArgument, null));
                profiles.RemoveProfiles(new[] { profile }, DeleteCredentials, MasterPassword);
            }
        }
    }
}
