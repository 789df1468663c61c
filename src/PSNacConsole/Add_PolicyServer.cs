/*
 * Add-PolicyServer, which runs on console installs and needs admin rights and the master password,
 * appends a policy server with the given address to the stored secrets. It then writes the secrets
 * back, reloads the configuration and logs a commit.
 */
using System;
using System.Management.Automation;
using CUDACommon;
using CUDACommon.Entities;

namespace PSNacConsole
{
    [Cmdlet(VerbsCommon.Add, "PolicyServer", SupportsShouldProcess = false)]
    [CmdletPermission(CmdletRequiresAdmin.Yes, CmdletRequiresMasterPassword.Yes)]
    [CmdletInstallationSupport(NACInstallationType.Console)]
    public class Add_PolicyServer : BaseCmdlet
    {
        [Parameter(Position=0, Mandatory=true)]
        public string Address { get; set; }
        protected override void ExecuteCmdlet()
        {
            ApplyPreferences();
            PolicyServer policyServer = new PolicyServer();
            policyServer.Name = Address;
            // Remove-PolicyServer subtracts one from its ID before matching SlotNum, so ID 0 or an
            // empty ID gives -1 and reaches entries added here.
            policyServer.SlotNum = -1;
            HASecrets hashs = GetNacConfigReader().Secrets;

            hashs.PolicyServers.Add(policyServer);
            GetNacConfigReader().Secrets = hashs;
            GetNacConfigReader().WriteSecrets();

            // The reload follows the write, so the configuration picks up the new list.
            GetNacConfigReader().ReloadConfig();

            WriteCommit("PS-010", Address);
        }
    }
}
