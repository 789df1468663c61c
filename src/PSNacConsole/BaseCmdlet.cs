using System.Management.Automation;
using System.Runtime.CompilerServices;
using CUDACommon;

namespace PSNacConsole
{
    /// <summary>
    ///     This is the base cmdlet class (derived from PSCmdlet) that all the NAC PowerShell cmdlets derive from. It's
    ///     responsible for performing early checks on cmdlet attributes before they are executed.
    /// </summary>
    public abstract class BaseCmdlet : PSCmdlet
    {
        /// <summary>
        ///     Derived classes implement their actual cmdlet logic here.
        /// </summary>
        protected abstract void ExecuteCmdlet();

        /// <summary>
        ///     This method is responsible for performing early checks before regular internal cmdlet execution happens.
        ///     This method internally delegated to a protected abstract virtual method ExecuteCmdlet().
        ///     Derived classes must override the ExecuteCmdlet method and implement the rest of the logic other than
        ///     the early checks that are performed here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected sealed override void ProcessRecord()
        {
        }

        /// <summary>
        ///     Cmdlets derived from this class can use this method to check whether NAC supports the operating
        ///     system they are running on. If NAC is not supported on the given operating system, this method
        ///     throws a NotSupportedOS exception, sealing the fate of the cmdlet's execution.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CheckOSSupport()
        {
        }

        /// <summary>
        ///     Cmdlets derived from this class can use this method to check whether NAC supports the installation
        ///     type (5mb vs 50mb). If the installation type is not supported for the cmdlet, this method throws
        ///     a NotSupportedInstallationType exception, sealing the fate of the cmdlet's execution.
        ///     Note that this is vital since certain cmdlets have been removed from explicitly being supported in 50mb.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CheckInstallationSupport()
        {
        }

        /// <summary>
        ///     Cmdlets derived from this class can use this method to check whether the current process
        ///     has enough privileges to run the cmdlet. If the cmdlet needs administrator privileges, but
        ///     the process doesn't have such privileges, then the method throws an exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CheckPermissions()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string ReadHiddenInput()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CheckMasterPassword()
        {
        }
    }
}
