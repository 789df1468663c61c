/*
 * Declares the Import-NACAppConfiguration cmdlet, with a mandatory -InputFile and an optional
 * -MasterPassword, requiring admin rights and a master password. ProcessRecord runs the BaseCmdlet
 * checks and then ExecuteCmdlet; any exception from either becomes an error line written through
 * MainStyler.
 */
using System;
using System.Security;
using System.Management.Automation;
using System.IO;
using Obsavio.NetworkAccessClient.Common.Helpers;
using Obsavio.NetworkAccessClient.Common.Styling;
using Obsavio.NetworkAccessClient.Common.Config;

namespace Obsavio.NetworkAccessClient.PSConsole
{
    [Cmdlet(VerbsData.Import, "NACAppConfiguration", SupportsShouldProcess = false)]
    [CmdletPermission(CmdletRequiresAdmin.Yes, CmdletRequiresMasterPassword.Yes)]
    public class Import_NACAppConfiguration : BaseCmdlet
    {
        private string _inputFile = null;
        [Parameter(Position = 0, Mandatory = true)]

        public string InputFile
        {

            get { return _inputFile; }

            set { _inputFile = value; }

        }


        [Parameter(Position = 1, Mandatory = false)]

        public SecureString MasterPassword

        {

            get { return _masterPassword; }

            set { _masterPassword = value; }

        }

        /// <summary>
        /// Because this method is sealed, the base checks always run ahead of ExecuteCmdlet. Those
        /// checks alone can still prompt for the master password or refuse a non-admin session.
        /// </summary>
        protected sealed override void ProcessRecord()
        {
            try
            {
                base.ProcessRecord();
                ExecuteCmdlet();
            }
            catch (Exception ex)
            {
                MainStyler.Instance.Error($"Importing NAC App Configuration Failed with exception; {ex.Message}");
            }
        }


        protected override void ExecuteCmdlet()
        {
            // The inverse of Export-NACAppConfiguration: the settings the file holds replace the stored ones.
            _securityHelper.ApplyAppConfig(File.ReadAllText(_inputFile));
        }
    }
}
