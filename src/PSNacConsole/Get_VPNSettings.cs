/*
 * Get-VPNSettings runs on Hars and console installs without admin rights. It reads the VPN
 * settings through an EnforcementMethods instance's data utilities and writes them to the pipeline
 * unchanged, as the same type Set-VPNSettings accepts.
 */
using System;
using System.Management.Automation;
using CUDACommon;
using CUDACommon.Entities;
using System.Xml.Serialization;
using System.Xml.Schema;



namespace PSNacConsole
{
    [Cmdlet(VerbsCommon.Get, "VPNSettings", SupportsShouldProcess = false)]
    [CmdletPermission(CmdletRequiresAdmin.No, CmdletRequiresMasterPassword.No)]
    [CmdletInstallationSupport(NACInstallationType.Hars)]
    [CmdletInstallationSupport(NACInstallationType.Console)]
    public class Get_VPNSettings : BaseCmdlet
    {
        protected override void ExecuteCmdlet()
        {
            ApplyPreferences();
            EnforcementMethods er = new EnforcementMethods();

            VPNSettings v = er.NacDataUtils.GetVPNSettings();

            WriteObject(v);
        }
    }
}
