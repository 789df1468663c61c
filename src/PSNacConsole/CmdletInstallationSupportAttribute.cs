using System;
using System.Management.Automation;
using System.Runtime.CompilerServices;
using CUDACommon;

namespace PSNacConsole
{
    /// <summary>
    ///     This attribute is used to specify on which type of installation a Cmdlet can run. This is different
    ///     from the OS attribute, seeing as certain cmdlets can only run on a 5mb based installation. For example,
    ///     since OnDemandVPN as a whole is now obselete, we made a few cmdlets for it in 50mb only, so this attribute
    ///     makes sure they will only run on the correct installation type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class CmdletInstallationSupportAttribute : Attribute
    {
        /// <summary>
        ///     The following values are legal values for the attribute's InstallationType property:
        ///     FiveMB
        ///     FiftyMB
        /// </summary>
        private NACInstallationType installationType;

        /// <summary>
        ///     Constructor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CmdletInstallationSupportAttribute(NACInstallationType installationType)
        {
            IsSupportedOn = installationType;
        }

        /// <summary>
        ///     Gets the installation type that the cmdlet works on.
        /// </summary>
        public NACInstallationType IsSupportedOn
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return installationType;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                installationType = value;
            }
        }
    }
}
