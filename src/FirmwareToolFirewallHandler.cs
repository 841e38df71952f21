/*
 * Registers the running executable as an authorized application in the current Windows Firewall
 * profile through the HNetCfg COM objects. SetFirewallPermissions looks at the OS version, and
 * only for major 5 with minor 1 or higher, or for major 6, calls WindowsFwHandler. That handler
 * removes an existing entry with the same name, then adds a fresh enabled entry for all scopes and
 * any IP version. Any other major version leaves the firewall untouched.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Reflection;

namespace FirmwareTool
{
    class FirmwareToolFirewallHandler
    {
        // Handles setting firewall permissions for this application
        public static void SetFirewallPermissions( string applicationPath )
        {
            OperatingSystem userOS = Environment.OSVersion;
            // The entry is built from the directory of the executing assembly.
            string applicationDirectory = Path.GetDirectoryName( Assembly.GetExecutingAssembly().Location );

            // Both recognized OS branches go through the same handler.
            if ( WindowsXP( ref userOS ) )
            {
                // XP
                WindowsFwHandler( applicationDirectory );
            }
            else if ( WindowsVistaAndUp( ref userOS ) )
            {
                // Vista, Win 7, or Win 8.x
                WindowsFwHandler( applicationDirectory );
            }
        }

        private static void WindowsFwHandler( string applicationDirectory )
        {
            // Creating HNetCfg.FwMgr by ProgID; the entries read and changed belong to the local
            // policy's current profile only.
            NetFwTypeLib.INetFwMgr fireWallMgr = (NetFwTypeLib.INetFwMgr) Activator.CreateInstance( Type.GetTypeFromProgID("HNetCfg.FwMgr", false) );
            NetFwTypeLib.INetFwAuthorizedApplications netFwAuthorizedApplications = fireWallMgr.LocalPolicy.CurrentProfile.AuthorizedApplications;
            NetFwTypeLib.INetFwAuthorizedApplication netFwAuthorizedApplication;
            System.Collections.IEnumerator enumerator = netFwAuthorizedApplications.GetEnumerator();

            // The entry name is FriendlyName up to its first dot, so "Tool.exe" becomes "Tool",
            // while the image path keeps the full name. A friendly name with no dot makes
            // Substring throw.
            string applicationName = AppDomain.CurrentDomain.FriendlyName;
            string appFullPath = applicationDirectory + '\\' + applicationName;
            applicationName = applicationName.Substring( 0 , applicationName.IndexOf( '.' ) );

            // Entries are matched by name but removed by their image path. A failed Remove moves
            // on to the next entry with that name; a successful one ends the loop, so at most one
            // entry is removed.
            while ( enumerator.MoveNext() )
            {
                netFwAuthorizedApplication = (NetFwTypeLib.INetFwAuthorizedApplication) enumerator.Current;
                if ( netFwAuthorizedApplication.Name.Equals(applicationName) )
                {
                    try
                    {
                        netFwAuthorizedApplications.Remove(netFwAuthorizedApplication.ProcessImageFileName);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine( e.Message );
                        continue;               // ok exception
                    }

                    break;
                }
            }

            // The new entry allows all remote scopes and any IP version. A failure in Add is only
            // written to the console.
            NetFwTypeLib.INetFwAuthorizedApplication authApp = Activator.CreateInstance( Type.GetTypeFromProgID( "HNetCfg.FwAuthorizedApplication" ) ) as NetFwTypeLib.INetFwAuthorizedApplication;
            authApp.Name = applicationName;
            authApp.ProcessImageFileName = appFullPath;
            authApp.Scope = NetFwTypeLib.NET_FW_SCOPE_.NET_FW_SCOPE_ALL;
            authApp.IpVersion = NetFwTypeLib.NET_FW_IP_VERSION_.NET_FW_IP_VERSION_ANY;
            authApp.Enabled = true;

            try
            {
                netFwAuthorizedApplications.Add(authApp);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        private static void WindowsFwAdvSecHandler( string applicationDirectory )
        {
        }

        private static bool WindowsFwAdvSecSetOutgoing( string applicationDirectory )
        {
            return true;
        }

        /// <summary>
        /// True for major 5 with minor 1 or higher; 5.0 is not matched.
        /// </summary>
        private static bool WindowsXP( ref System.OperatingSystem userOS )
        {
            if ( userOS.Version.Major == 5 &&
                 userOS.Version.Minor >= 1 )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True for every major-6 version.
        /// </summary>
        private static bool WindowsVistaAndUp( ref System.OperatingSystem userOS )
        {
            if ( userOS.Version.Major == 6 &&
                 userOS.Version.Minor >= 0 )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Creates the firewall objects by fixed CLSID instead of ProgID; any other type name
        /// returns null.
        /// </summary>
        private static object GetInstance(string typeName)
        {
            switch(typeName)
            {
                case "INetFwMgr":
                    Guid CLSID_FwMgr = new Guid("{304CE942-6E39-40D8-943A-B913C40C9CD4}");
                    Type type = Type.GetTypeFromCLSID(CLSID_FwMgr);
                    return Activator.CreateInstance(type);
                case "INetAuthApp":
                    Guid CLSID_FwAuthorizedApplication = new Guid("{EC9846B3-2762-4A6B-A214-6ACB603462D2}");
                    Type type1 = Type.GetTypeFromCLSID(CLSID_FwAuthorizedApplication);
                    return Activator.CreateInstance(type1);
                case "INetOpenPort":
                    Guid CLSID_FwOpenPort = new Guid("{0CA545C6-37AD-4A6C-BF92-9F7610067EF5}");
                    Type type2 = Type.GetTypeFromCLSID(CLSID_FwOpenPort);
                    return Activator.CreateInstance(type2);

                default: 
                    break;
            }

            return null;
        }
    }
}
