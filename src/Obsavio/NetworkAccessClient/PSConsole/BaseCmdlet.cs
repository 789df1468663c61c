/*
 * Provides the abstract base for the module's cmdlets, running the same gate before any command
 * work: OS support first, then admin and master-password checks driven by attributes on the
 * concrete class, then creation of a SecurityHelper. Subclasses implement ExecuteCmdlet and, in
 * their own ProcessRecord, call base.ProcessRecord before it so that _securityHelper and
 * _masterPassword are ready. CheckPermissions can also be called again with explicit requirements.
 * Once a password has been read, it stays in _masterPassword, so later calls do not prompt again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Reflection;
using System.Security;
using Obsavio.NetworkAccessClient.Common.Helpers;
using Obsavio.NetworkAccessClient.Common.Dialogs;
using Obsavio.NetworkAccessClient.Common.Styling;
using Obsavio.NetworkAccessClient.Common.Config;
using Obsavio.NetworkAccessClient.Common.Config.Utils;
using Prov = Obsavio.NetworkAccessClient.Common.Providers.PolicyServer.Prov;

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
            if (GetType().GetMethod(nameof(ProcessRecord), BindingFlags.Instance | BindingFlags.NonPublic).DeclaringType == typeof(BaseCmdlet))
                ExecuteCmdlet();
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
        /// <summary>The keys under which NacConfiguration.CacheSettingsObject keeps a settings object.</summary>
        protected const string master_password_protector = NacConfiguration.MasterPasswordProtector;
        protected const string app_ca_skip_already_added_warning = "app_ca_skip_already_added_warning";

        /// <summary>The stored policy servers.</summary>
        protected Prov ps
        {
            get => NacConfiguration.CurrentSettings.ps;
            set => NacConfiguration.CurrentSettings.ps = value;
        }

        /// <summary>The stored approved certificate authorities.</summary>
        protected List<AppApprovedCertificateAuthority> cas => NacConfiguration.CurrentSettings.cas;

        protected bool CheckNacIsRunning() => Globals.SvcConnection.IsRunning();

        private static readonly Dictionary<int, string> ErrorNames = new Dictionary<int, string>
        {
            [0] = "The parameters do not form a valid set",
            [10000] = "NAC_NOT_RUNNING",
            [10002] = "BAD MASTER PASSWORD",
            [10007] = "PS_COMM_ERROR",
            [10008] = "NAC_OFFLINE or cannot save config to disk",
            [10111] = "APPROVED_CA_ID_OR_ALL_REQUIRED",
            [10112] = "APPROVED_CA_ID_AND_ALL",
            [10113] = "APPROVED_CA_ID_INVALID",
            [10114] = "APPROVED_CA_DELETE_ALL_ABORTED",
            [10115] = "APPROVED_CA_DELETE_ABORTED",
            [10501] = "PS_ADD_ALREADY_CA_WARN_ABORTED",
            [10502] = "PS_DISCOVERY_FAILED",
            [10503] = "PS_DOWNLOAD_FAILED",
            [10511] = "PS_ID_OR_ALL_REQUIRED",
            [10512] = "PS_ID_AND_ALL",
            [10513] = "PS_ID_INVALID",
            [10514] = "PS_DELETE_ALL_ABORTED",
            [10515] = "PS_DELETE_ABORTED",
            [10711] = "VPN_Connect_Error_CANNOT_START_VPN",
            [10717] = "VPN_Connect_SUCCESS_REQUIRES_FIREWALL_UPDATE",
            [10720] = "VPN_Connect_SUCCESS_REQUIRES_REBOOT_AFTER_FINISH",
            [10721] = "VPN_Connect_SUCCESS_REQUIRES_NAC_UPGRADE_VERSION",
            [10722] = "VPN_Connect_SUCCESS_REQUIRES_OS_UPGRADE_VERSION",
        };

        /// <summary>Writes a non-terminating error whose id is the code, with the message or the code's name.</summary>
        protected void StandardErrorHandler(int code, string message = null)
        {
            WriteError(new ErrorRecord(new Exception(message ?? ErrorNames.GetValueOrDefault(code, $"Error {code}")), code.ToString(), ErrorCategory.NotSpecified, null));
        }

        /// <summary>Reports a PolicyServer.Add status other than RetCodeDOWNLOAD_OK.</summary>
        protected void PolicyServerStandardErrorHandler(int status, string address)
        {
            int code = status switch
            {
                PolicyServer.RetCodeDISCOVERY_ALREADY_CA_WARNING => 10501,
                PolicyServer.RetCodeDISCOVERY_FAILED => 10502,
                _ => 10503
            };
            StandardErrorHandler(code, $"{ErrorNames[code]}: {address}");
        }

        protected bool GetForceAddPolicyServer() => ConsoleDialog.Confirm("The policy server's certificate is already an approved certificate authority. Add the policy server anyway?");
        protected bool GetConfirmationDeleteAll() => ConsoleDialog.Confirm("Delete all policy servers?");
        protected bool GetConfirmationDelete() => ConsoleDialog.Confirm("Delete the policy server?");
        protected bool GetConfirmationDeleteAll_CA() => ConsoleDialog.Confirm("Delete all approved certificate authorities?");
        protected bool GetConfirmationDelete_CA() => ConsoleDialog.Confirm("Delete the approved certificate authority?");

        /// <summary>
        /// Writes the value, each item of a collection on its own; with field names, only those
        /// fields of each item.
        /// </summary>
        protected void WriteOutput(object value, params string[] fieldNames)
        {
            if (value is IEnumerable items && value is not string)
            {
                foreach (object item in items) WriteOutput(item, fieldNames);
                return;
            }
            if (value == null) return;
            if (fieldNames.Length == 0)
            {
                WriteObject(value);
                return;
            }
            PSObject source = PSObject.AsPSObject(value), shown = new PSObject();
            foreach (string name in fieldNames)
                shown.Properties.Add(new PSNoteProperty(name, source.Properties[name]?.Value));
            WriteObject(shown);
        }

        /// <summary>
        /// True when the manual connection has a description, a server, a signature hash and, for
        /// user and password authentication, a user name; the connection is then handed to
        /// NacConfiguration.VPN.
        /// </summary>
        protected bool IsValidConnectVPNManual_ParameterSet(string description, string serverAddress, VPNAuthType authType,
            VPNTunnelMode tunnelMode, VPNKeyAgreementProtocol keyAgreementProtocol, VPNEncryptionAlgorithm encryptionAlgorithm,
            VPNAuthenticationAlgorithm authenticationAlgorithm, string signatureHash, string userName,
            SecureString userPassword, SecureString oneTimePassword, SecureString samlCookie)
        {
            if (string.IsNullOrEmpty(description) || string.IsNullOrEmpty(serverAddress) || string.IsNullOrEmpty(signatureHash)
                || (authType == VPNAuthType.UserPassword && string.IsNullOrEmpty(userName)))
                return false;
            VPNProfile profile = new VPNProfile { Description = description, ServerAddress = serverAddress, AuthType = authType };
            SetConnection(new VPNProfileContext { Profiles = { profile } }, userName, userPassword, oneTimePassword, samlCookie);
            return true;
        }

        /// <summary>True when a profile with the ID is stored in the context.</summary>
        protected bool IsValidConnectVPNProfile_ParameterSet(int profileID, VPNProfileContext context) =>
            NAC.Config.VPNProfiles.GetList(context).Any(p => p.ID == profileID);

        /// <summary>
        /// Hands the profile to NacConfiguration.VPN for the connection, with the user name and
        /// password cached for its server where none is given.
        /// </summary>
        protected void setMissingParametersFromCachedProfile(VPNType vpnType, int profileID, VPNProfileContext context,
            string userName, SecureString userPassword, SecureString oneTimePassword, SecureString samlCookie)
        {
            VPNProfile profile = NAC.Config.VPNProfiles.GetProfile(profileID);
            NacConfiguration.CurrentSettings.VPNCredentials.TryGetValue(profile.ServerAddress, out VPNCredential cached);
            if (userPassword == null && cached?.UserPassword != null)
                userPassword = gCore.Encryption.DecryptSecureString(cached.UserPassword.ToSecureString()).ToSecureString();
            SetConnection(new VPNProfileContext { VPNId = context.VPNId, Profiles = { profile } }, userName ?? cached?.UserName, userPassword, oneTimePassword, samlCookie);
        }

        private static void SetConnection(VPNProfileContext context, string userName, SecureString userPassword, SecureString oneTimePassword, SecureString samlCookie)
        {
            VPNSettings vpn = NacConfiguration.VPN;
            vpn.VPNProfileContext = context;
            vpn.Username = userName;
            vpn.UserPassword = userPassword;
            vpn.OneTimePassword = oneTimePassword;
            vpn.SAMLCookie = samlCookie;
        }

        /// <summary>False, with error 10203, when the certificate or licence file of the connection is missing.</summary>
        protected bool VpnVerifyNoCertLicenseIssues()
        {
            string file = NacConfiguration.VPN.VPNProfileContext.Profiles.First().CertificateOrLicenseFilePath;
            if (string.IsNullOrEmpty(file) || File.Exists(file)) return true;
            StandardErrorHandler(10203, $"Authentication with the VPN failed. Certificate or licence file {file} not found.");
            return false;
        }

        private SecureString ReadMasterPassword()
        {
            SecureString password = new SecureString();
            System.ConsoleKeyInfo key;
            do
            {
                // ReadKey(true) keeps the typed key off the screen; each stored character is
                // echoed as a single asterisk instead.
                key = System.Console.ReadKey(true);
                if (key.Key != ConsoleKey.Backspace && key.Key != ConsoleKey.Enter)
                {
                    password.AppendChar(key.KeyChar);
                    System.Console.Write("*");
                }
                else
                {
                    // Backspace on an empty buffer is ignored. Otherwise it drops the last
                    // character and erases the last asterisk by writing a backspace, a space, then
                    // another backspace.
                    if (key.Key == ConsoleKey.Backspace && password.Length > 0)
                    {
                        password.RemoveAt(password.Length - 1);
                        System.Console.Write("\b \b");
                    }
                }
            }
            while (key.Key != ConsoleKey.Enter);
            return password;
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
        private OSType _notSupportedOn;
        public OSType IsNotSupportedOn
        {
            get { return _notSupportedOn; }
            set { _notSupportedOn = value; }
        }

        /// <summary>
        /// CmdletOSNotSupported Attributes can be used to lock down queries so that they do not execute on any unsupported OS.
        /// This will throw a terminating Cmdlet Exception before executing the Cmdlets ExecuteCmdlet() method.
        /// You can also call CheckOSSupport() in the ExecuteCmdlet() to provide this feature.
        /// </summary>
        public CmdletOSNotSupportedAttribute(OSType notSupportedOn)
        {
            this.IsNotSupportedOn = notSupportedOn;
        }
    }
}
