using System;
using System.Management.Automation;
using System.Runtime.CompilerServices;
using CUDACommon;

namespace PSNacConsole
{
    /// <summary>
    ///     This attribute is used to specify on which platform a Cmdlet can run. This is especially
    ///     important given that the NAC PowerShell console runs as a 32 bit program (so we can have
    ///     deterministic behavior and can directly interface with 32 bit assemblies) and as a result
    ///     isn't guaranteed to run on 64 bit systems. This attribute lets NAC explicitly specify on for
    ///     which platform a particular cmdlet is supported and skip execution and produce useful error
    ///     messages in case the cmdlet doesn't support the OS the user is running it on. Missing attribute
    ///     means the cmdlet supports all platforms.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class CmdletOSNotSupportedAttribute : Attribute
    {
        /// <summary>
        ///     The following values are legal values for the attribute's NotSupportedOS property:
        ///     Windows
        ///     Mac
        ///     Windows_Mac
        /// </summary>
        private OSType notSupportedOS;

        /// <summary>
        ///     Constructor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CmdletOSNotSupportedAttribute(OSType osType)
        {
            IsNotSupportedOn = osType;
        }

        /// <summary>
        ///     Gets the OS that the cmdlet DOESN'T work on.
        /// </summary>
        public OSType IsNotSupportedOn
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return notSupportedOS;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                notSupportedOS = value;
            }
        }
    }
}
