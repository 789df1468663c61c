/*
 * Remove-PolicyServer deletes policy servers from the stored secrets. With -All it clears every
 * entry; otherwise it removes the first entry whose slot matches the ID. Either way it then writes
 * the secrets, reloads the configuration and logs a commit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using CUDACommon;
using CUDACommon.Entities;

namespace PSNacConsole
{
    [Cmdlet(VerbsCommon.Remove, "PolicyServer", SupportsShouldProcess = false)]
    [CmdletPermission(CmdletRequiresAdmin.Yes, CmdletRequiresMasterPassword.Yes)]
    [CmdletInstallationSupport(NACInstallationType.Console)]
    public class Remove_PolicyServer : BaseCmdlet
    {
        [Parameter(Position = 0, Mandatory = false)]
        public string ID { get; set; }
        [Parameter(Position = 1, Mandatory = false)]
        public SwitchParameter All { get; set; }
        protected override void ExecuteCmdlet()
        {
            ApplyPreferences();
            HASecrets hashs = GetNacConfigReader().Secrets;

            if (All == true)
            {
                // Iterating a ToList copy lets entries be removed from the original collection
                // while looping.
                hashs.PolicyServers.ToList().ForEach(x => hashs.PolicyServers.Remove(x));
                GetNacConfigReader().Secrets = hashs;
                GetNacConfigReader().WriteSecrets();
            }
            else
            {
                // A missing or empty ID becomes 0, which after the decrement matches SlotNum -1,
                // the slot Add-PolicyServer assigns.
                if (string.IsNullOrEmpty(ID))
                    ID = "0";

                List<PolicyServer> servers = hashs.PolicyServers.ToList();
                foreach(PolicyServer server in servers)
                {
                    int idNum = Int32.Parse(ID);
                    // ID counts from one and SlotNum from zero, so ID 3 gives idNum 2 and removes
                    // the server in slot 2. The break stops after the first match, and if nothing
                    // matches the secrets are written back unchanged.
                    idNum--;
                    if (server.SlotNum == idNum)
                    {
                        hashs.PolicyServers.Remove(server);
                        break;
                    }
                }

                GetNacConfigReader().Secrets = hashs;
                GetNacConfigReader().WriteSecrets();
            }

            GetNacConfigReader().ReloadConfig();

            WriteCommit("PS-011");
        }
    }
}
