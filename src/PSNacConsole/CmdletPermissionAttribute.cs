using System;
using CUDACommon.Network.NDPP;

namespace PSNacConsole
{
    /// <summary>
    /// Defines cmdlet permission attribute
    /// </summary>
    public class CmdletPermissionAttribute : Attribute
    {
        private CmdletRequiresAdmin reqAdmin;
        private CmdletRequiresMasterPassword reqMp;

        /// <summary>
        /// Indicates if cmdlet requires admin
        /// </summary>
        public CmdletRequiresAdmin RequiresAdmin
        {
            get { return reqAdmin; }
            set { reqAdmin = value; }
        }
        
        /// <summary>
        /// Indicates if cmdlet requires master password
        /// </summary>
        public CmdletRequiresMasterPassword RequiresMasterPassword
        {
            get { return reqMp; }
            set { reqMp = value; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="requiresAdmin"></param>
        /// <param name="requiresMasterPassword"></param>
        public CmdletPermissionAttribute(CmdletRequiresAdmin requiresAdmin, CmdletRequiresMasterPassword requiresMasterPassword)
        {
            this.reqAdmin = requiresAdmin;
            this.reqMp = requiresMasterPassword;
        }
    }
}
