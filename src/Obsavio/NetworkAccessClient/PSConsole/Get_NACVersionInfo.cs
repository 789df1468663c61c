/*
 * Writes the client's version to the pipeline as a System.Version parsed from the string that
 * CalvaToPaths.GetClientVersionInfo returns.
 */
using System.Management.Automation;
using Obsavio.NetworkAccessClient.Common.Helpers;
using Obsavio.NetworkAccessClient.Common.Styling.PowerShell;
using System;

namespace Obsavio.NetworkAccessClient.PSConsole
{
    [Cmdlet(VerbsCommon.Get, "NACVersionInfo", SupportsShouldProcess = false)]
    [CmdletPermission(CmdletRequiresAdmin.No, CmdletRequiresMasterPassword.No)]

    public class Get_NACVersionInfo : BaseCmdlet
    {
        protected override void ExecuteCmdlet()
        {
            // The Version constructor throws unless the string has major.minor form with optional
            // build and revision, and nothing here catches that.
            var version = new System.Version(CalvaToPaths.GetClientVersionInfo());
            this.WriteOutput(version);
        }
    }
}
