/*
 * Removes one approved certificate authority by ID, or all of them, from the client's settings.
 * ExecuteCmdlet runs its checks in a fixed order: client running, exactly one of -ID or -All, ID
 * format, user confirmation, then master password. Only after all of these pass does it delete
 * from cas, save the settings to disk and write the updated object. Each failed check reports its
 * own code through StandardErrorHandler and stops the run.
 */
using System.Management.Automation;
using System.Security;
using System.Collections.Generic;
using Obsavio.NetworkAccessClient.Common.Config;

namespace Obsavio.NetworkAccessClient.PSConsole
{
    [Cmdlet(VerbsCommon.Remove, "AppCertificateAuthority", SupportsShouldProcess = false)]
    [CmdletPermission(requiresAdmin: CmdletRequiresAdmin.Yes, requiresMasterPassword: CmdletRequiresMasterPassword.Yes)]
    public class Remove_AppCertificateAuthority : BaseCmdlet
    {

        /// <summary>
        /// Null means the ID was not given, and the null checks below rely on that to tell a
        /// single-ID request from an -All request.
        /// </summary>
        [Parameter(Mandatory = false, Position = 0)]
        public string ID { get; set; } = null;

        [Parameter(Mandatory = false, Position = 1)]
        public SwitchParameter All { get; set; }

        [Parameter(Mandatory = false, Position = 2)]
        public SecureString MasterPassword { get; set; }

        /// <summary>
        /// This is sealed so that no subclass can add per-record work beside ExecuteCmdlet, which
        /// runs without the gate and makes its own checks.
        /// </summary>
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

            // Exactly one selector is accepted: giving neither reports 10111, and giving both -ID
            // and -All reports 10112.
            if (ID == null && All == false)
            {
                StandardErrorHandler(10111); // APPROVED_CA_ID_OR_ALL_REQUIRED
                return;
            }
            else if (ID != null && All == true)
            {
                StandardErrorHandler(10112); // APPROVED_CA_ID_AND_ALL
                return;
            }

            if (ID != null)
            {
                if (!Obsavio.NetworkAccessClient.Common.Config.AppApprovedCertificateAuthority.ValidateID(ID))
                {
                    StandardErrorHandler(10113); // APPROVED_CA_ID_INVALID
                    return;
                }
            }

            // Confirmation comes before the master password check, so a declined prompt ends the
            // run before any settings are cached or changed.
            if (All)
            {
                if (!GetConfirmationDeleteAll_CA())
                {
                    StandardErrorHandler(10114); // APPROVED_CA_DELETE_ALL_ABORTED
                    return;
                }
            }
            else
            {
                if (!GetConfirmationDelete_CA())
                {
                    StandardErrorHandler(10115); // APPROVED_CA_DELETE_ABORTED
                    return;
                }
            }

            // An omitted -MasterPassword is passed on as null, and in both branches a nonzero
            // return from CacheSettingsObject is treated as a bad password.
            if (MasterPassword == null)
            {
                if (NacConfiguration.CacheSettingsObject(master_password_protector, false, null) != 0)
                {
                    StandardErrorHandler(10002); // BAD MASTER PASSWORD
                    return;
                }
            }
            else
            {
                if (NacConfiguration.CacheSettingsObject(master_password_protector, false, MasterPassword) != 0)
                {
                    StandardErrorHandler(10002); // BAD MASTER PASSWORD
                    return;
                }
            }

            // The delete result must equal RetCodeOK before saving, so the settings are written to
            // disk and output only after a delete that succeeded.
            if (All)
            {
                // without ID specified, delete All
                if (AppCABase.DeleteAll(cas) == AppCABase.RetCodeOK)
                {
                    if (NacConfiguration.SaveSettings(cas) != 0)
                    {
                        StandardErrorHandler(10008); // Cannot save config to disk                           
                        return;
                    }

                    WriteOutput(cas);
                }
            }
            else
            {
                if (AppCABase.Delete(cas, ID) == AppCABase.RetCodeOK)
                {
                    if (NacConfiguration.SaveSettings(cas) != 0)
                    {
                        StandardErrorHandler(10008); // Cannot save config to disk                           
                        return;
                    }

                    WriteOutput(cas);
                }
            }
        }
    }
}
