/*
 * Implements the Export-VPNProfile cmdlet, which needs neither admin rights nor a master password.
 * ExecuteCmdlet maps the -ID number to one of three VPN identities and checks that the profile
 * context loaded by BaseCmdlet carries that identity. It then serializes that base context to
 * -OutputFile; any other ID, or a mismatch, ends in a terminating error.
 */
using System;
using System.Security;
using System.Management.Automation;
using Obsavio.NetworkAccessClient.Common.Helpers;
using Obsavio.NetworkAccessClient.Common.Config;
using Obsavio.NetworkAccessClient.Common.Config.Utils;
using Obsavio.NetworkAccessClient.Common.Styling;
using Obsavio.NetworkAccessClient.Common.IPC;

namespace Obsavio.NetworkAccessClient.PSConsole
{
    [Cmdlet(VerbsData.Export, "VPNProfile", SupportsShouldProcess = false)]
    [CmdletPermission(CmdletRequiresAdmin.No, CmdletRequiresMasterPassword.No)]
    public class Export_VPNProfile : BaseCmdlet
    {
        private int _id = 0;
        [Parameter(Position = 0, Mandatory = false)]
        public int ID
        {
            get { return _id; }
            set { _id = value; }
        }
        
        /// <summary>
        /// This field hides BaseCmdlet._context; ExecuteCmdlet reads base._context explicitly, so
        /// what it compares and serializes is always the base context.
        /// </summary>
        private VPNProfileContext _context = VPNProfileContext.Load(CloneableTool.ObjectTools.CloneVPNIdentity(VPNIdentities.RemoteVPNWithDefaultServiceFromWorkDir));
        [Parameter(Position = 1, Mandatory = false)]
        public VPNProfileContext Context
        {
            get { return _context; }
            set { _context = value; }
        }

        private string _outputFile = null;
        [Parameter(Position = 2, Mandatory = true)]
        public string OutputFile
        {
            get { return _outputFile; }
            set { _outputFile = value; }
        }

        protected override void ExecuteCmdlet()
        {
            bool verifyID = false;
            // Example: -ID 1 selects LocalVPNWithCustomServiceFromSystemDir, and the file is
            // written only if base._context.VPNId equals it. An -ID of 3, or a negative value,
            // reaches default and stops with a terminating error.
            switch (_id)
            {
                case 0: verifyID = base._context.VPNId.Equals(VPNIdentities.RemoteVPNWithDefaultServiceFromWorkDir); break;
                case 1: verifyID = base._context.VPNId.Equals(VPNIdentities.LocalVPNWithCustomServiceFromSystemDir); break;
                case 2: verifyID = base._context.VPNId.Equals(VPNIdentities.RemoteVPNWithDefaultServiceFromCustomDir); break;
                default: ThrowTerminatingError(new ErrorRecord(new Exception("ID Provided for parameter -ID is not valid"), "", ErrorCategory.InvalidOperation, null)); break;
            }
            if (verifyID)
                base._context.Serialize(_outputFile);
            else
                ThrowTerminatingError(new ErrorRecord(new Exception("Requested VPN Profile Context and Current Context differ. This is a bug."), "", ErrorCategory.InvalidOperation, null));
        }
    }
}
