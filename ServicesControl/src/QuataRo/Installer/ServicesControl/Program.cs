/*
 * Command-line entry point that installs, uninstalls, starts or stops a Windows service through
 * ServiceInstallerApi and signals failure with process exit code 1. Start and stop only issue the
 * request; success is then decided by waiting for the matching service status.
 */
using System.Linq;

namespace QuataRo.Installer.ServicesControl
{
    using System;
    using System.Linq;
    using System.ServiceProcess;

    class Program
    {
        static void Main(string[] args)
        {
            // Index 0 holds the executable path, so the verb is at index 1 and the service name at
            // index 2; with no verb the process exits with code 0.
            var arguments = Environment.GetCommandLineArgs();
            if (arguments.Length <= 1)
                return;
            // The verb is matched case-insensitively, and an unknown verb leaves the exit code at
            // 0.
            switch (arguments[1].ToLowerInvariant())
            {
                case "install":
                    // The executable entry plus the verb and three values gives a length of 5.
                    if (arguments.Length < 5)
                    {
                        Console.WriteLine("Usage: svccontrol install SERVICENAME SERVICEDESCRIPTION SERVICEPATH");
                    }
                    else
                    {
                        // Argument order maps path=[4], name=[2], display=[3]. Null credentials
                        // install the service under LocalSystem. A failed install exits with 1.
                        if (!ServiceInstallerApi.InstallService(arguments[4], arguments[2], arguments[3], null, null))
                            Environment.ExitCode = 1;
                    }
                    break;

                case "stop":
                    ServiceInstallerApi.StopService(arguments[2]);
                    // The exit code is 1 when the service is not stopped within the wait.
                    if (!ServiceInstallerApi.WaitForStatus(arguments[2], ServiceControllerStatus.Stopped))
                        Environment.ExitCode = 1;
                    break;

                case "start":
                    ServiceInstallerApi.StartService(arguments[2]);
                    if (!ServiceInstallerApi.WaitForStatus(arguments[2], ServiceControllerStatus.Running))
                        Environment.ExitCode = 1;
                    break;

                case "uninstall":
                    if (!ServiceInstallerApi.UnInstallService(arguments[2]))
                        Environment.ExitCode = 1;
                    break;

                default:
                    break;
            }
        }
    }
}
