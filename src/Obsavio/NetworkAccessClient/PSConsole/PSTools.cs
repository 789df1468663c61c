/*
 * Holds a module-wide service connection shared by the PowerShell session: the static constructor
 * of Globals opens it on first use of that class and hooks process exit to close it. PSTools has
 * no members.
 */
using System;
using System.Management.Automation;
using Obsavio.NetworkAccessClient.Common.Helpers;
using Obsavio.NetworkAccessClient.Common.Styling;
using Obsavio.NetworkAccessClient.Common.Config;


namespace Obsavio.NetworkAccessClient.PSConsole
{
    public static class PSTools
    {
    }

    public static class Globals
    {
        private static Common.IPC.ServiceConnection _svcConnection;
        private static bool _init = false;
        /// <summary>
        /// Global SvcConnection for PowerShell Session. This should really never disconnect unless started multiple times.
        /// </summary>
        public static Common.IPC.ServiceConnection SvcConnection { get { return _svcConnection; } }
        /// <summary>
        /// Runs once per AppDomain, the first time Globals is touched, so the first read of
        /// SvcConnection is what triggers the connect.
        /// </summary>
        static Globals()
        {
            if(!_init)
            {
                _svcConnection = new Common.IPC.ServiceConnection(VPNIdentities.PowershellConsole);
                _svcConnection.Connect(); //Connect to the service on first start
                System.AppDomain.CurrentDomain.ProcessExit += new EventHandler(Globals_Dtor);
                _init = true;
            }
        }
        public static void Globals_Dtor(object sender, EventArgs ea) { System.AppDomain.CurrentDomain.ProcessExit -= Globals_Dtor; _svcConnection.Disconnect(); }
    }
}
