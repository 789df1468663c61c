/*
 * Declares two PowerShell cmdlets on BaseCmdlet that switch the personal firewall on and off. Both
 * need admin rights, but only disabling needs the master password, as their permission attributes
 * state. Both go through the gate and then ask the client service to switch the firewall.
 */
using Obsavio.NetworkAccessClient.Common.Helpers;
using Obsavio.NetworkAccessClient.Common.IPC;
using Obsavio.NetworkAccessClient.Common.Styling;
using System.Management.Automation;
using System.Security;

namespace Obsavio.NetworkAccessClient.PSConsole
{
    /// <summary>
    /// SupportsShouldProcess is true here, so PowerShell adds -WhatIf and -Confirm to
    /// Enable-PersonalFirewall but not to Disable-PersonalFirewall.
    /// </summary>
    [Cmdlet(VerbsLifecycle.Enable, "PersonalFirewall", SupportsShouldProcess = true)]
    [CmdletPermission(CmdletRequiresAdmin.Yes, CmdletRequiresMasterPassword.No)]
    public class Enable_PersonalFirewall : BaseCmdlet
    {
        [Parameter(Position = 0, Mandatory = false)]
        public SwitchParameter Force { get; set; }

        [Parameter(Position = 1, Mandatory = false)]
        public SecureString MasterPassword { get; set; }
        protected sealed override void ProcessRecord()
        {
            base.ProcessRecord();
            ExecuteCmdlet();
        }

        protected override void ExecuteCmdlet()
        {
            // -Force skips the confirmation, but not -WhatIf.
            if (ShouldProcess("personal firewall", "Enable") && (Force || ShouldContinue("Enable the personal firewall?", "Enable-PersonalFirewall")))
                NacClient.SetPersonalFirewall(true);
        }
    }

    /// <summary>
    /// Without ShouldProcess support, this command offers no -WhatIf or -Confirm.
    /// </summary>
    [Cmdlet(VerbsLifecycle.Disable, "PersonalFirewall", SupportsShouldProcess = false)]
    [CmdletPermission(CmdletRequiresAdmin.Yes, CmdletRequiresMasterPassword.Yes)]
    public class Disable_PersonalFirewall : BaseCmdlet
    {
        [Parameter(Position = 0, Mandatory = false)]
        public SecureString MasterPassword { get => _masterPassword; set => _masterPassword = value; }
        protected sealed override void ProcessRecord()
        {
            base.ProcessRecord();
            ExecuteCmdlet();
        }

        protected override void ExecuteCmdlet()
        {
            NacClient.SetPersonalFirewall(false);
        }
    }
}
