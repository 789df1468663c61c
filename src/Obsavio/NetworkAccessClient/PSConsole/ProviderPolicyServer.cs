/*
 * Reads, adds and removes the client's policy servers, and calls the DHCP clear operation. Every
 * cmdlet first checks that the client is running and stops with error 10000 if it is not.
 * Get_PolicyServer reads the list through NacIPC. The cmdlets that make changes cache the settings
 * object with the master password, change ps through PolicyServer, save it with
 * NacConfiguration.SaveSettings and write the result. Each failure reports its own code through
 * StandardErrorHandler and returns right after.
 */
using System.Linq;
using System.Management.Automation;
using Obsavio.NetworkAccessClient.Common.Helpers;
using Obsavio.NetworkAccessClient.Common.Config;
using Obsavio.NetworkAccessClient.Common.IPC;
using System.Security;

namespace Obsavio.NetworkAccessClient.PSConsole
{

    //
    // POLICY_SERVER
    //

    [Cmdlet(VerbsCommon.Get, "PolicyServer", SupportsShouldProcess = false)]
    [CmdletPermission(requiresAdmin: CmdletRequiresAdmin.No, requiresMasterPassword: CmdletRequiresMasterPassword.No)]
    public class Get_PolicyServer : BaseCmdlet
    {
        protected override void ExecuteCmdlet()
        {
            if (!CheckNacIsRunning())
            {
                StandardErrorHandler(10000); // NAC_NOT_RUNNING
                return;
            }

            // PS_Get returns the provider over IPC, and a null result is treated as a
            // communication failure and reported as 10007.
            Obsavio.NetworkAccessClient.Common.Providers.PolicyServer.Prov ps = NacIPC.PS_Get();
            if (ps != null)
            {
                // Only the four named fields of each policy server entry are written.
                WriteOutput(ps.storage.policyServers, "id", "description", "address", "public_key_fingerprint");
            }
            else
            {
                StandardErrorHandler(10007); //PS_COMM_ERROR
                return;
            }
        }
    }

    // DHCP_SUPPORT
    [Cmdlet(VerbsCommon.Clear, "PolicyServerDHCP", SupportsShouldProcess = false)]
    [CmdletPermission(requiresAdmin: CmdletRequiresAdmin.Yes, requiresMasterPassword: CmdletRequiresMasterPassword.Yes)]
    public class Clear_PolicyServerDHCP : BaseCmdlet
    {
        /// <summary>
        /// This calls PS_ClearDhcp over NacIPC once the client is confirmed running, and it writes
        /// no output.
        /// </summary>
        protected override void ExecuteCmdlet()
        {
            if (!CheckNacIsRunning())
            {
                StandardErrorHandler(10000); // NAC_NOT_RUNNING
                return;
            }

            int result = NacIPC.PS_ClearDhcp();
        }
    }

    [Cmdlet(VerbsCommon.Add, "PolicyServer", SupportsShouldProcess = false)]
    [CmdletPermission(requiresAdmin: CmdletRequiresAdmin.Yes, requiresMasterPassword: CmdletRequiresMasterPassword.Yes)]
    public class Add_PolicyServer : BaseCmdlet
    {

        [Parameter(Mandatory = true, Position = 0)]
        public string AddressOrHostname { get; set; }

        [Parameter(Mandatory = false, Position = 1)]
        public SecureString MasterPassword { get; set; }


        protected sealed override void ProcessRecord()
        {
            ExecuteCmdlet();
        }

        protected override void ExecuteCmdlet()
        {
            if (!CheckNacIsRunning())
            {
                StandardErrorHandler(10000); // NAC_NOT_RUNNING
                return;
            }

            // A missing password stops the cmdlet before any settings are cached, while a wrong
            // one fails at CacheSettingsObject with 10002.
            if (MasterPassword == null)
            {
                StandardErrorHandler(0, "-MasterPassword parameter is required for adding a POLICY_SERVER.");
                return;
            }

            if (NacConfiguration.CacheSettingsObject(master_password_protector, false, MasterPassword) != 0)
            {
                StandardErrorHandler(10002); // BAD MASTER PASSWORD
                return;
            }

            // The first attempt passes true as the last argument, and a
            // RetCodeDISCOVERY_ALREADY_CA_WARNING status means the add stopped on a warning that
            // needs the user's consent.
            var result = PolicyServer.Add(ps, AddressOrHostname, true, true);
            if (result.status == PolicyServer.RetCodeDISCOVERY_ALREADY_CA_WARNING)
            {
                // If the user declines, nothing is saved and 10501 is reported.
                if (!GetForceAddPolicyServer())
                {
                    StandardErrorHandler(10501); // PS_ADD_ALREADY_CA_WARN_ABORTED
                    return;
                }
                // do not use store this since it will never be used again
                NacConfiguration.CacheSettingsObject(app_ca_skip_already_added_warning, false, true);
                // After consent, app_ca_skip_already_added_warning is cached as true and the add
                // is retried once with the last argument false. The retry's status then goes
                // through the same check below as a first-try result.
                result = PolicyServer.Add(ps, AddressOrHostname, true, false);
            }

            // Only RetCodeDOWNLOAD_OK keeps the returned ps, and any other status, including one
            // from the retry, goes to PolicyServerStandardErrorHandler together with the address.
            if (result.status==PolicyServer.RetCodeDOWNLOAD_OK)
            {
                ps = result.ps;
                if (NacConfiguration.SaveSettings(ps) != 0)
                {
                    StandardErrorHandler(10008); // Cannot save config to disk                           
                    return;
                }
                // The last entry of the saved list is written as the output of the add.
                WriteOutput(ps.storage.policyServers.Last());
            }
            else
            {
                PolicyServerStandardErrorHandler(result.status, AddressOrHostname);
            }
        }
    }



    [Cmdlet(VerbsCommon.Remove, "PolicyServer", SupportsShouldProcess = false)]
    [CmdletPermission(requiresAdmin: CmdletRequiresAdmin.Yes, requiresMasterPassword: CmdletRequiresMasterPassword.Yes)]
    public class Remove_PolicyServer : BaseCmdlet
    {

        /// <summary>
        /// Defaulting to ID_NOT_SET lets the checks below tell an omitted -ID from a given one.
        /// </summary>
        [Parameter(Mandatory = false, Position = 0)]
        public int ID { get; set; } = Common.Config.PolicyServer.ID_NOT_SET;

        [Parameter(Mandatory = false, Position = 1)]
        public SwitchParameter All { get; set; }

        [Parameter(Mandatory = false, Position = 2)]
        public SecureString MasterPassword { get; set; }

        protected sealed override void ProcessRecord()
        {
            ExecuteCmdlet();
        }

        protected override void ExecuteCmdlet()
        {
            if (!CheckNacIsRunning())
            {
                StandardErrorHandler(10000); // NAC_NOT_RUNNING
                return;
            }

            // Exactly one of -ID and -All must be given: giving neither reports 10511, and giving
            // both reports 10512.
            if (ID == Common.Config.PolicyServer.ID_NOT_SET && All == false)
            {
                StandardErrorHandler(10511); // PS_ID_OR_ALL_REQUIRED
                return;
            }
            else if (ID != Common.Config.PolicyServer.ID_NOT_SET && All == true)
            {
                StandardErrorHandler(10512); // PS_ID_AND_ALL
                return;
            }

            if (ID != Common.Config.PolicyServer.ID_NOT_SET)
            {
                // A given ID is checked with PolicyServer.ValidateID before any prompt, so an
                // invalid ID never reaches the confirmation step.
                if (!PolicyServer.ValidateID(ID))
                {
                    StandardErrorHandler(10513); // PS_ID_INVALID
                    return;
                }
            }

            if (All)
            {
                if (!GetConfirmationDeleteAll())
                {
                    StandardErrorHandler(10514); // PS_DELETE_ALL_ABORTED
                    return;
                }
            }
            else
            {
                if (!GetConfirmationDelete())
                {
                    StandardErrorHandler(10515); // PS_DELETE_ABORTED
                    return;
                }
            }

            // The password is checked only after the user confirms, so a declined prompt never
            // needs a password.
            if (MasterPassword == null)
            {
                StandardErrorHandler(0, "-MasterPassword parameter is required for deleting a POLICY_SERVER.");
                return;
            }

            if (NacConfiguration.CacheSettingsObject(master_password_protector, false, MasterPassword) != 0)
            {
                StandardErrorHandler(10002); // BAD MASTER PASSWORD
                return;
            }

            // Settings are saved and written only when DeleteAll or Delete returns RetCodeOK, and
            // a failed save reports 10008 and writes nothing.
            if (All)
            {
                // without ID specified, delete All
                if (PolicyServer.DeleteAll(ps) == PolicyServer.RetCodeOK)
                {
                    if (NacConfiguration.SaveSettings(ps) != 0)
                    {
                        StandardErrorHandler(10008); // Cannot save config to disk                           
                        return;
                    }

                    WriteOutput(ps);
                }
            }
            else
            {
                if (PolicyServer.Delete(ps, ID) == PolicyServer.RetCodeOK)
                {
                    if (NacConfiguration.SaveSettings(ps) != 0)
                    {
                        StandardErrorHandler(10008); // Cannot save config to disk                           
                        return;
                    }

                    WriteOutput(ps);
                }
            }
        }
    }
}
