using System;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Deployment.Application;
using Microsoft.Win32;
using System.Diagnostics;
using System.Reflection;


namespace velnoTro
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// It ensures that the application is running elevated as an administrator.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // NOTE: This code can take arguments from the command line but they are all optional.
            // receive version number argument from the ClickOnce launcher process.
            try { cCore.currentVersion = args[0]; } catch { cCore.currentVersion = "2.0"; }

            // get executable and its parameters
            cCore.thisExe = Assembly.GetExecutingAssembly();
            cCore.current_directory = Directory.GetCurrentDirectory();

            // set .ico icon for Control Panel - Programs - Add/Remove Programs. uninstallation
            SetControlPanelProgramsAddRemoveIcon();

            // A ClickOnce deployment version overrides both the argument and the "2.0" fallback,
            // so the argument only matters outside ClickOnce.
            if (ApplicationDeployment.IsNetworkDeployed)
            {
                cCore.currentVersion = ApplicationDeployment.CurrentDeployment.CurrentVersion.ToString();
            }

            // if the process is NOT already an administrator process (through ClickOnce manifest), then restart the process as admin
            if (!cCore.IsRunningAsAdministrator())
            {
                // create an administrator process
                ProcessStartInfo proc = new ProcessStartInfo();
                proc.UseShellExecute = true;
                // CodeBase is a file URI rather than a plain path, which shell execution accepts
                // for relaunching.
                proc.FileName = Assembly.GetEntryAssembly().CodeBase;

                // With shell execution on, "runas" makes Windows show the elevation prompt; if the
                // user declines, Process.Start throws and this copy just ends.
                proc.Verb = "runas";

                // Passes the resolved version on so the elevated copy picks it up as args[0].
                proc.Arguments = cCore.currentVersion;
                try { Process.Start(proc); } catch (System.ComponentModel.Win32Exception) { }

                // finally exit the process
                Application.Exit();
                // No message loop is running yet, so this return is what actually ends the
                // unelevated process.
                return;
            }

            // run in administrator mode.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            cCore.formMain = new FormMain();
            Application.Run(cCore.formMain);
        }

        /// <summary>
        /// Sets the Control Panel's Programs - Add/Remove Programs icon to the custom icon installed with setup.
        /// (This code has to be installed here because setup can't write to the subkey registry for some reason.)
        /// </summary>
        private static void SetControlPanelProgramsAddRemoveIcon()
        {
            if (ApplicationDeployment.IsNetworkDeployed)
            {
                // Runs only on the first launch after an install or update, so the registry write
                // is not repeated every start.
                if (ApplicationDeployment.CurrentDeployment.IsFirstRun)
                {
                    try
                    {
                        var iconPath = Path.Combine(Application.StartupPath, "velnoTro128x128.ico");
                        // Missing icon file leaves the uninstall entry untouched rather than
                        // pointing it at nothing.
                        if (!File.Exists(iconPath)) return;

                        using var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall");
                        var keys = key.GetSubKeyNames();
                        for (int k = 0; k < keys.Length; k++)
                        {
                            // A subkey that cannot be opened returns null, which throws and is
                            // swallowed by the empty catch, ending the search early.
                            using var rk = key.OpenSubKey(keys[k], true);
                            var val = rk.GetValue("DisplayName");
                            // Only the first entry whose DisplayName is exactly "velnoTro" gets
                            // the icon.
                            if (val != null && val.ToString() == "velnoTro")
                            {
                                rk.SetValue("DisplayIcon", iconPath);
                                break;
                            }
                        }
                    }
                    catch { }
                }
            }
        }
    }
}
