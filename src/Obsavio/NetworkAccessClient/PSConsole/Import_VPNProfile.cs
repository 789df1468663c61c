/*
 * Implements the Import-VPNProfile cmdlet, which reads a VPN profile context from -InputFile and
 * saves it. Its admin requirement is marked ContextBased, so ProcessRecord settles it at run time
 * from the -Context argument: an admin-only VPN needs admin rights and a master password, and any
 * other needs only the password. ExecuteCmdlet then deserializes the file, checks the file's VPN
 * the same way, and calls Save on the result, first rebuilding the SecurityHelper when
 * -MasterPassword is given.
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
    [Cmdlet(VerbsData.Import, "VPNProfile", SupportsShouldProcess = false)]
    [CmdletPermission(CmdletRequiresAdmin.ContextBased, CmdletRequiresMasterPassword.Yes)]
    public class Import_VPNProfile : BaseCmdlet
    {
        private string _inputFile = null;
        [Parameter(Position = 0, Mandatory = true)]
        public string InputFile
        {
            get { return _inputFile; }
            set { _inputFile = value; }
        }

        private VPNProfileContext _context = null;
        [Parameter(Position = 1, Mandatory = true)]
        public VPNProfileContext Context
        {
            get { return _context; }
            set { _context = value; }
        }
        private SecureString _securityOverride = null;
        [Parameter(Position = 2, Mandatory = false)]
        public SecureString MasterPassword
        {
            get { return _securityOverride; }
            set { _securityOverride = value; }
        }

        protected sealed override void ProcessRecord()
        {
            try
            {
                base.ProcessRecord();
                // Runs after base.ProcessRecord, so a password read there is already in
                // _masterPassword and these extra checks do not prompt again. For an admin-only
                // VPN, a non-admin session is refused here, before anything is saved.
                if(_context.ThisVPNIsAdminOnly()) //Perform an early check and force security before attempting to modify any secured data on the service.
                    CheckPermissions(CmdletRequiresAdmin.Yes, CmdletRequiresMasterPassword.Yes);
                else
                    CheckPermissions(CmdletRequiresAdmin.No, CmdletRequiresMasterPassword.Yes);
                CheckPermissions();
                ExecuteCmdlet();
            }
            catch (Exception ex)
            {
                MainStyler.Instance.Error($"Adding VPN Profile failed with exception; {ex.Message}");
            }
        }

        protected override void ExecuteCmdlet()
        {
            // The deserialized file replaces the -Context parameter value, so Save writes the
            // profile read from the file; an admin-only VPN in the file needs admin rights too.
            _context = VPNProfileContext.Deserialize(_inputFile);
            if (_context.ThisVPNIsAdminOnly())
                CheckPermissions(CmdletRequiresAdmin.Yes, CmdletRequiresMasterPassword.Yes);
            if (_securityOverride != null)
            {
                // The new helper, built with the -MasterPassword value, replaces the one created
                // in base.ProcessRecord before Save runs.
                _securityHelper = new SecurityHelper(); //New
                bool ok = _securityHelper.Init(PermissionsUtils.RunningAsAdmin(), _securityOverride);
                if (!ok)
                {
                    ThrowTerminatingError(new ErrorRecord(new Exception("[Internal Library Error] Security Helper Init Returned Fail"), "", ErrorCategory.InvalidArgument, null));
                }
            }
            _context.Save(); 
        }
    }
}
