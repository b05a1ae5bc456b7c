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
            var arguments = Environment.GetCommandLineArgs();
            var allargs = string.Join(",", arguments.Select(x => x + " ").ToArray());
            // With no verb given, the program exits silently.
            if (arguments.Length <= 1)
                return;
            switch (arguments[1].ToLowerInvariant())
            {
                case "install":
                    // The arguments are: verb, name, display name, path. The usage text calls
                    // index 3 the description, but it is passed as the display name, and no
                    // description is set.
                    if (arguments.Length < 5)
                    {
                        Console.WriteLine("Usage: svccontrol install SERVICENAME SERVICEDESCRIPTION SERVICEPATH");
                    }
                    else
                    {
                        // Argument order maps path=[4], name=[2], display=[3]. Null credentials
                        // install the service under LocalSystem.
                        ServiceInstallerApi.InstallService(arguments[4], arguments[2], arguments[3], null, null);
                    }
                    break;

                // The stop, start and uninstall verbs assume that arguments[2] exists. Omitting
                // the name throws IndexOutOfRangeException.
                case "stop":
                    ServiceInstallerApi.StopService(arguments[2]);
                    // Any wait failure or timeout is ignored. The exit code is always 0.
                    ServiceInstallerApi.WaitForStatus(arguments[2], ServiceControllerStatus.Stopped);
                    break;

                case "start":
                    ServiceInstallerApi.StartService(arguments[2]);
                    ServiceInstallerApi.WaitForStatus(arguments[2], ServiceControllerStatus.Running);
                    break;

                case "uninstall":
                    ServiceInstallerApi.UnInstallService(arguments[2]);
                    break;

                default:
                    break;
            }
        }
    }
}
