/*
 * Implements the Add-AppCertificateAuthority cmdlet, which needs admin rights and a master
 * password. After the base checks, ExecuteCmdlet validates the certificate file, loads it into an
 * X509Certificate2 with the optional -CertificatePassword, and hands it to
 * SecurityConfig.UpdateCACert. On success the helper's CheckForDefaultCAPrompt runs; on failure
 * the cmdlet stops with a terminating error. Any exception is reported through MainStyler.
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
    [Cmdlet(VerbsCommon.Add, "AppCertificateAuthority", SupportsShouldProcess = false)]
    [CmdletPermission(CmdletRequiresAdmin.Yes, CmdletRequiresMasterPassword.Yes)]
    public class Add_AppCertificateAuthority : BaseCmdlet
    {
        private string _certificateFilePath = null;
        [Parameter(Position = 0, Mandatory = true)]

        public string CertificateFilePath

        {

            get { return _certificateFilePath; }

            set { _certificateFilePath = value; }

        }

        private SecureString _certificatePassword = null;

        [Parameter(Position = 1, Mandatory = false)]

        public SecureString CertificatePassword

        {

            get { return _certificatePassword; }

            set { _certificatePassword = value; }

        }


        [Parameter(Position = 2, Mandatory = false)]

        public SecureString MasterPassword

        {

            get { return _masterPassword; }

            set { _masterPassword = value; }

        }

        protected sealed override void ProcessRecord()
        {
            try
            {
                base.ProcessRecord();
                ExecuteCmdlet();
            }
            catch (Exception ex)
            {
                MainStyler.Instance.Error($"Adding Certificate Authority Failed with exception; {ex.Message}");
            }
        }

        protected override void ExecuteCmdlet()
        {
            // A file that fails the certificate check stops the cmdlet with a terminating error.
            if (!FileTools.CheckFileIsCert(_certificateFilePath)) { ThrowTerminatingError(new ErrorRecord(new Exception("The selected file is not a valid cert file."), "", ErrorCategory.InvalidData, null)); return; }

            // A missing file prints an error and returns without touching the stored certificate
            // authority.
            if (!File.Exists(_certificateFilePath)) { MainStyler.Instance.Error($"Could Not Validate Certificate {_certificateFilePath}, file not found"); return; }

            // The SecureString is converted to a plain string because the PKCS#12 loader takes a
            // string password. Exportable marks any private key in the file as exportable.
            System.Security.Cryptography.X509Certificates.X509Certificate2 certificate = System.Security.Cryptography.X509Certificates.X509Certificate2.GetCertContentType(_certificateFilePath) == System.Security.Cryptography.X509Certificates.X509ContentType.Pkcs12
                ? System.Security.Cryptography.X509Certificates.X509CertificateLoader.LoadPkcs12FromFile(_certificateFilePath, CryptoTools.SecStringToString(_certificatePassword), System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.Exportable)
                : System.Security.Cryptography.X509Certificates.X509CertificateLoader.LoadCertificateFromFile(_certificateFilePath); //Will work for CA cert.

            // A false result from UpdateCACert ends in a terminating error; only a true result
            // reaches CheckForDefaultCAPrompt.
            bool result = _securityHelper.SecurityConfig.UpdateCACert(certificate);
            if (result)
                _securityHelper.CheckForDefaultCAPrompt();
            else
                ThrowTerminatingError(new ErrorRecord(new Exception("Could not set the new certificate authority, if you continue to have this issue reinstall the NAC desktop app for you operating system."), "", ErrorCategory.NotSpecified, null));
        }
    }
}
