/*
 * Reads command-line flags into the static Settings and hooks global exception handlers that log
 * through log4net. It then creates the main form and runs it. When the process is not an
 * administrator and FormFirmwareTool.MyApp.bResetArpTable is set, it instead relaunches itself
 * through the "runas" verb and exits. Other code reads Settings, such as the console output of
 * FirmwareChecker.InternalFileCheck when debug is set.
 */
using System;
using System.Windows.Forms;

namespace FirmwareTool
{

    static class Settings
    {
        /// <summary>
        /// When set, FirmwareChecker.InternalFileCheck writes the reason for each failed check to
        /// the console.
        /// </summary>
        public static bool debug;
        public static bool log_patmsg;
        public static bool skip_test_6006u09;
        public static bool skip_test_60111u00;
        // First two octets of every device address the program forms (device N is at
        // <device_network>.1.N); set with --device-network, e.g. 198.18 for the stand-in devices.
        public static string device_network = "192.168";
    };

    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main( string [] Args )
        {
            // Flags are combined with |=, so order and repeats don't matter and unknown arguments
            // are ignored. --device-network takes the next argument; as the last argument it is
            // ignored.
            for ( int i = 0 ; i < Args.Length ; i++ )
            {
                Settings.debug |= Args[i] == "-d";
                Settings.debug |= Args[i] == "--debug";
                Settings.log_patmsg |= Args[i] == "-lpm";
                Settings.log_patmsg |= Args[i] == "--log-patmsg";
                Settings.skip_test_6006u09 |= Args[i] == "--skip-6.0.0.6-u09";
                Settings.skip_test_60111u00 |= Args[i] == "--skip-6.0.1.11";
                if ( Args[i] == "--device-network" && i + 1 < Args.Length )
                {
                    Settings.device_network = Args[++i];
                }
            }

            // Both handlers only write the message and stack trace to the log.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(GlobalUnhandledExceptionHandler);
            Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(GlobalThreadExceptionHandler);

            Application.EnableVisualStyles();
            FormFirmwareTool appFirmTool = new FormFirmwareTool();

            // The form is already constructed when this reads
            // FormFirmwareTool.MyApp.bResetArpTable.
            if ( !IsAdministrator() && FormFirmwareTool.MyApp.bResetArpTable )
            {
                System.Diagnostics.ProcessStartInfo proc = new System.Diagnostics.ProcessStartInfo();
                proc.UseShellExecute = true;
                proc.FileName = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
                proc.Verb = "runas"; // with UAC
                // The restarted process receives "restart", which the loop above does not match,
                // followed by this one's arguments, each quoted.
                proc.Arguments = "restart"; // Elevates before restarting
                foreach ( string arg in Args )
                {
                    proc.Arguments += " \"" + arg + "\"";
                }
                // Declining the elevation prompt throws; this instance then exits all the same.
                try
                {
                    System.Diagnostics.Process.Start(proc);
                }
                catch ( System.ComponentModel.Win32Exception e )
                {
                    Console.WriteLine(e.Message);
                }
                Application.Exit();
                return;
            }

            Application.Run( appFirmTool );
        }

        /// <summary>
        /// True when the current Windows token is in the built-in Administrators role; under UAC a
        /// non-elevated token reports false.
        /// </summary>
        public static bool IsAdministrator()
        {
            var identity = System.Security.Principal.WindowsIdentity.GetCurrent();
            var principal = new System.Security.Principal.WindowsPrincipal(identity);
            return principal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
        }


        private static void GlobalUnhandledExceptionHandler( object sender , UnhandledExceptionEventArgs e )
        {
            Exception err = (Exception)e.ExceptionObject;

            log4net.LogManager.GetLogger(typeof(FirmwareTool.Program)).Error(err.Message + "\n" + err.StackTrace);
        }

        private static void GlobalThreadExceptionHandler( object sender , System.Threading.ThreadExceptionEventArgs e )
        {
            Exception err = e.Exception;
            log4net.LogManager.GetLogger(typeof(FirmwareTool.Program)).Error(err.Message + "\n" + err.StackTrace);
        }
    }
}
