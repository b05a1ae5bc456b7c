/*
 * Sets the UI culture from the registry, then either handles an "install" or "uninstall"
 * command-line argument or opens the main form. The language comes from the unnamed value of a key
 * under HKLM, with "ru" as the default. "install" registers nfSonar.exe as the "fSonar" service
 * and exits. "uninstall" stops that service, removes it and exits. With any other argument, or
 * none, frmMain runs.
 */
using System;
using System.Windows.Forms;
using System.ServiceProcess;
using System.IO;

namespace fSonarConfig
{
    static class Program
    {
        public static readonly string svcName = "fSonar";
        /// <summary>
        /// Resolved against the application base directory, so the service path does not depend on
        /// the working directory.
        /// </summary>
        public static readonly string svcPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"nfSonar.exe");
        
        /// <summary>
        /// Точка входа для приложения.
        /// </summary>

        [STAThread]
        static void Main()
        {
            // A missing key makes OpenSubKey return null and GetValue throw, and an unknown
            // culture name also throws; either way the catch keeps the default UI culture.
            try
            {
                Microsoft.Win32.RegistryKey k = 
                    Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\QuataRo\fSonar\Culture",false);
                string cultureName = k.GetValue(string.Empty, "ru", Microsoft.Win32.RegistryValueOptions.None).ToString();
                k.Close();
                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(cultureName);
            }
            catch { }

            try
            {
                string[] commandline = Environment.GetCommandLineArgs();
                // Index 0 holds the executable path, so the verb is at index 1.
                if (commandline.Length > 1)
                {
                    if (commandline[1] == "install")
                    {
                        string username = null;
                        string password = null;
                        string description = "fSonar sensor";
                        // The service name is passed as both the name and the display name.
                        ServiceInstallerApi.InstallService(svcPath, svcName, svcName, username, password, description);
                        Environment.Exit(0);
                    }
                    else if (commandline[1] == "uninstall")
                    {
                        using (ServiceController sc = new ServiceController(svcName))
                        {
                            // Stop throws if the service is absent or already stopped; ignoring it
                            // lets removal go ahead. The wait lasts at most 5 seconds.
                            try
                            {
                                sc.Stop();
                                sc.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(5));
                            }
                            catch { }
                        }
                        ServiceInstallerApi.UnInstallService(svcName);
                        System.Threading.Thread.Sleep(2000);
                        Environment.Exit(0);
                    }
                }

            }
            catch (Exception e)
            {
                // After an install or uninstall error the exit call is skipped, so the form still
                // opens.
                MessageBox.Show(e.ToString());
            }


            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frmMain());
        }

    }
}
