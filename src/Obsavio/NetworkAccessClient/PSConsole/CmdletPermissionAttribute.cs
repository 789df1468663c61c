/*
 * Carries the admin and master-password requirements that BaseCmdlet.CheckPermissions reads from
 * each cmdlet class.
 */
using System;
using Obsavio.NetworkAccessClient.Common.Helpers;
using Obsavio.NetworkAccessClient.Common.Styling;
using Obsavio.NetworkAccessClient.Common.Dialogs;

namespace Obsavio.NetworkAccessClient.PSConsole
{
    /// <summary>
    /// No AttributeUsage is declared, so the defaults apply and at most one instance fits a class.
    /// CheckPermissions looks the attribute up with inherit false, so each concrete cmdlet must
    /// carry its own.
    /// </summary>
    public class CmdletPermissionAttribute : Attribute
    {
        private CmdletRequiresAdmin _requiresAdmin;
        public CmdletRequiresAdmin RequiresAdmin
        {
            get { return _requiresAdmin; }
            set { _requiresAdmin = value; }
        }
        private CmdletRequiresMasterPassword _requiresMasterPassword;
        public CmdletRequiresMasterPassword RequiresMasterPassword
        {
            get { return _requiresMasterPassword; }
            set { _requiresMasterPassword = value; }
        }

        /// <summary>
        /// Attribute to take input from powershell Cmdlet to indicate Admin Security requirements.
        /// </summary>
        public CmdletPermissionAttribute(CmdletRequiresAdmin requiresAdmin, CmdletRequiresMasterPassword requiresMasterPassword)
        {
            this.RequiresAdmin = requiresAdmin;
            this.RequiresMasterPassword = requiresMasterPassword;
        }
    }
}
