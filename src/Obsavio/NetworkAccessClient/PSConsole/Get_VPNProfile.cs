/*
 * Outputs VPN profiles from NAC.Config.VPNProfiles in one of three ways, checked in order. A
 * single profile is returned when ID is given. Every profile is returned when -All is set.
 * Otherwise the profiles of one context are returned. ID takes precedence over All and Context,
 * and All takes precedence over Context.
 */
using Obsavio.NetworkAccessClient.Common.Config;
using System.Management.Automation;
using System.Security;
using System.Security.Cryptography.X509Certificates;

namespace Obsavio.NetworkAccessClient.PSConsole
{
    [Cmdlet(VerbsCommon.Get, "VPNProfile", SupportsShouldProcess = false)]
    [CmdletPermission(CmdletRequiresAdmin.No, CmdletRequiresMasterPassword.No)]
    public class Get_VPNProfile : BaseCmdlet
    {
        private int? _id;
        private VPNProfileContext _context;
        private SwitchParameter _all;

        [Parameter(Position = 0, Mandatory = false)]
        public int? ID { get; set; }

        [Parameter(Position = 1, Mandatory = false)]
        public VPNProfileContext Context { get; set; }

        [Parameter(Position = 2, Mandatory = false)]
        public SwitchParameter All { get; set; }

        protected override void ExecuteCmdlet()
        {
            VPNProfiles profiles = NAC.Config.VPNProfiles;

            // ID is nullable, so leaving it out differs from giving 0. For example, -ID 0 still
            // takes this branch and asks GetProfile for profile 0.
            if (ID.HasValue)
            {
                // Get specific ID
                VPNProfile profile = profiles.GetProfile(ID.Value);

                WriteOutput(profile);
            }
            else
            {
                // Get all or by context
                if (All.IsPresent )
                {
                    // BaseList is output directly, so no context filter is applied.
                    WriteOutput(profiles.BaseList); 
                }
                else
                {
                    // A Context of None is replaced with Current before the lookup, so the query
                    // still returns a list instead of failing.
                    if (Context == VPNProfileContext.None)
                    {
                        // Since this is not admin requirement, we will not throw an exception and just operate in normal mode
                        Context = VPNProfileContext.Current;
                    }

                    WriteOutput(profiles.GetList(Context));
                }
            }
        }
    }
}
