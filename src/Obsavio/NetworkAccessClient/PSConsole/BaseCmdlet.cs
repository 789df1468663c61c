/*
 * Provides the abstract base for the module's cmdlets, running the same gate before any command
 * work: OS support first, then admin and master-password checks driven by attributes on the
 * concrete class, then creation of a SecurityHelper. Subclasses implement ExecuteCmdlet and, in
 * their own ProcessRecord, call base.ProcessRecord before it so that _securityHelper and
 * _masterPassword are ready. CheckPermissions can also be called again with explicit requirements.
 * Once a password has been read, it stays in _masterPassword, so later calls do not prompt again.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Management.Automation;
using System.Security;
using Obsavio.NetworkAccessClient.Common.Helpers;
using Obsavio.NetworkAccessClient.Common.Dialogs;
using Obsavio.NetworkAccessClient.Common.Styling;
using Obsavio.NetworkAccessClient.Common.Config;
using Obsavio.NetworkAccessClient.Common.Config.Utils;

namespace Obsavio.NetworkAccessClient.PSConsole
{
    public abstract class BaseCmdlet : PSCmdlet
    {
        protected SecureString _masterPassword = null;
        protected SecurityHelper _securityHelper = null;
        /// <summary>
        /// Loaded for each cmdlet instance from a cloned RemoteVPNWithDefaultServiceFromWorkDir
        /// identity; Export_VPNProfile compares its VPNId against the identity selected by -ID.
        /// </summary>
        protected VPNProfileContext _context = VPNProfileContext.Load(CloneableTool.ObjectTools.CloneVPNIdentity(VPNIdentities.RemoteVPNWithDefaultServiceFromWorkDir));
        protected abstract void ExecuteCmdlet();

        /// <summary>
        /// The order matters: CheckPermissions may prompt for and store _masterPassword, and Init
        /// needs that value, so building the helper before the checks would pass it an unset
        /// password. A false result from Init stops the pipeline with a terminating error.
        /// </summary>
        protected override void ProcessRecord()
        {
            MainStyler.Instance.Disabled();
            CheckOSSupport();
            CheckPermissions();
            _securityHelper = new SecurityHelper(); //New
            bool ok = _securityHelper.Init(PermissionsUtils.RunningAsAdmin(), _masterPassword);
            if (!ok)
            {
                ThrowTerminatingError(new ErrorRecord(new Exception("[Internal Library Error] Security Helper Init Returned Fail"), "", ErrorCategory.InvalidArgument, null));
            }
        }

        /// <summary>
        /// Verifies at runtime that the current query is supported on the current OS 
        /// </summary>
        protected void CheckOSSupport()
        {
            // The null-conditional chain yields null when the class has no CmdletOSNotSupported
            // attribute, and null never equals an OSType, so such a class passes. With the
            // attribute present, the check fails only when its value equals the OS reported by
            // HelperTools.GetOS.
            bool ok = ((CmdletOSNotSupportedAttribute[])this.GetType().GetCustomAttributes(typeof(CmdletOSNotSupportedAttribute), false))?.FirstOrDefault()?.IsNotSupportedOn != (OSType)HelperTools.GetOS();
            if (!ok)
            {
                ThrowTerminatingError(new ErrorRecord(new Exception($"\"{(OSType)HelperTools.GetOS()} Is Not\" Supported on current OS"), "", ErrorCategory.InvalidArgument, null));
            }
        }

        protected void CheckPermissions()
        {
            try
            {
                // GetCustomAttributes is called with inherit false, so the CmdletPermission
                // attribute must sit on the concrete cmdlet class itself. Without it, the [0]
                // index throws, and the catch turns that into a terminating error.
                CmdletRequiresAdmin requiresAdmin = ((CmdletPermissionAttribute[])this.GetType().GetCustomAttributes(typeof(CmdletPermissionAttribute), false))[0].RequiresAdmin;
                CmdletRequiresMasterPassword requiresMasterPassword = ((CmdletPermissionAttribute[])this.GetType().GetCustomAttributes(typeof(CmdletPermissionAttribute), false))[0].RequiresMasterPassword;
                CheckPermissions(requiresAdmin, requiresMasterPassword);
            }
            catch (Exception)
            {
                ThrowTerminatingError(new ErrorRecord(new Exception("An attempt to access the modules [CmdletBinding()] has failed - Internal Library Error"), "", ErrorCategory.InvalidData, null));
            }
        }

        protected void CheckPermissions(CmdletRequiresAdmin requiresAdmin, CmdletRequiresMasterPassword requiresMasterPassword)
        {
            try
            {
                // Only CmdletRequiresAdmin.Yes forces the admin test here; any other value, such
                // as ContextBased, passes this step.
                if (requiresAdmin == CmdletRequiresAdmin.Yes && !PermissionsUtils.RunningAsAdmin())
                {
                    throw new UnauthorizedAccessException("This command requires administrator rights");
                }

                //Process the Security Question If One Exists.
                SecureString PasswordOverride = _masterPassword;
                if (requiresMasterPassword == CmdletRequiresMasterPassword.Yes)
                {
                    // ReadMasterPassword never returns null, so this loop reads at most once, and
                    // pressing Enter straight away yields an empty but non-null password. When
                    // _masterPassword is already set, no prompt appears.
                    while (PasswordOverride == null)
                    {
                        PasswordOverride = ReadMasterPassword();
                    }
                    _masterPassword = PasswordOverride;
                    // Clears the console after the masked entry, removing the row of asterisks
                    // along with everything else on screen.
                    ClearConsole();
                }
                return;
            }
            catch (Exception ex)
            {
                // Any failure above, including a missing admin right, is written only to Trace and
                // then reported to the caller as the generic denial thrown after the catch.
                Trace.WriteLine(ex.ToString());
            }
            throw new NullReferenceException("Cmdlet Execution Permission(s) Denied");
        }
        private SecureString ReadMasterPassword()
        {
            SecureString x = new SecureString();
            System.ConsoleKeyInfo key;
            do
            {
                // ReadKey(true) keeps the typed key off the screen; each stored character is
                // echoed as a single asterisk instead.
                key = System.Console.ReadKey(true);
                if (key.Key != ConsoleKey.Backspace && key.Key != ConsoleKey.Enter)
                {
                    x.AppendChar(key.KeyChar);
                    System.Console.Write("*");
                }
                else
                {
                    // Backspace on an empty buffer is ignored. Otherwise it drops the last
                    // character and erases the last asterisk by writing a backspace, a space, then
                    // another backspace.
                    if (key.Key == ConsoleKey.Backspace && x.Length > 0)
                    {
                        x.RemoveAt(x.Length - 1);
                        System.Console.Write("\b \b");
                    }
                }
            }
            while (key.Key != ConsoleKey.Enter);
            return x;
        }
        private void ClearConsole()
        {
            Console.Clear();
        }
    }

    /// <summary>
    /// CheckOSSupport reads only the first instance of this attribute, and only when it is declared
    /// on the cmdlet class itself, since the lookup passes inherit false.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class CmdletOSNotSupportedAttribute : Attribute
    {
        private OSType _notAvaliableOn;
        public OSType IsNotSupportedOn
        {
            get { return _notAvaliableOn; }
            set { _notAvaliableOn = value; }
        }

        /// <summary>
        /// CmdletOSNotSupported Attributes can be used to lock down queries so that they do not execute on any unsupported OS.
        /// This will throw a terminating Cmdlet Exception before executing the Cmdlets ExecuteCmdlet() method.
        /// You can also call CheckOSSupport() in the ExecuteCmdlet() to provide this feature.
        /// </summary>
        public CmdletOSNotSupportedAttribute(OSType nots)
        {
            this.IsNotSupportedOn = nots;
        }
    }
}
