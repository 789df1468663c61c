/*
 * Declares the Remove-VPNProfile PowerShell cmdlet on BaseCmdlet, with five optional positional
 * parameters that select which stored profiles to target and whether credentials go too.
 */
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
        }

        protected override void ExecuteCmdlet()
        {
        }
    }
}
