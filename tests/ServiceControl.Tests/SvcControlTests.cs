/*
 * Each test runs svccontrol.exe as a child process and checks the result through
 * ServiceInstallerApi and through the log the test service writes. A fresh service name per test
 * instance keeps tests apart in the shared registry store. The SCTEST_LOG variable set here is
 * inherited by svccontrol and, through it, by the service host that appends each call.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using Xunit;

// svccontrol.exe's verbs run as a user runs them (mono bin/svccontrol.exe VERB ...), against the
// Service Control Manager stand-in, with the registry store in a temporary folder.
public class SvcControlTests : IDisposable
{
    static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
    /// <summary>
    /// xUnit builds a new instance for every test, so each test gets its own eight-character
    /// suffix.
    /// </summary>
    readonly string name = "sctest" + Guid.NewGuid().ToString("N").Substring(0, 8);
    string Log => Path.Combine(Path.GetTempPath(), name + ".txt");

    // Mono reads MONO_REGISTRY_PATH once a process, so all tests share one store.
    static SvcControlTests() =>
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "sctest-" + Guid.NewGuid().ToString("N")));

    public SvcControlTests() => Environment.SetEnvironmentVariable("SCTEST_LOG", Log);

    /// <summary>
    /// Stops the service whatever state the test left; if it never ran, svccontrol fails and its
    /// exit code is ignored.
    /// </summary>
    public void Dispose()
    {
        Svc("stop", name);
        File.Delete(Log);
    }

    // svccontrol's exit code in the last Svc call.
    static int exitCode;

    static string Svc(params string[] args)
    {
        // Each argument is quoted, so a description with spaces stays one argument.
        var start = new ProcessStartInfo("mono", "\"" + Path.Combine(Bin, "svccontrol.exe") + "\" " + string.Join(" ", Array.ConvertAll(args, a => "\"" + a + "\"")))
            { UseShellExecute = false, RedirectStandardOutput = true };
        using (var p = Process.Start(start))
        {
            // Output is read to the end before waiting, so a full pipe cannot stall the child; the
            // wait is bounded at 20 seconds.
            string output = p.StandardOutput.ReadToEnd();
            Assert.True(p.WaitForExit(20000));
            exitCode = p.ExitCode;
            return output;
        }
    }

    string Calls => File.Exists(Log) ? File.ReadAllText(Log) : "";

    [Fact]
    public void InstallStartStopUninstall()
    {
        Svc("install", name, "Test service", Path.Combine(Bin, "ServiceControl.TestService.exe"));
        Assert.Equal(0, exitCode);
        Assert.Equal(Path.Combine(Bin, "ServiceControl.TestService.exe"), ServiceInstallerApi.GetServiceExecutable(name));
        Assert.Equal(ServiceControllerStatus.Stopped, ServiceInstallerApi.ServiceStatus(name));

        Svc("start", name);
        Assert.Equal(0, exitCode);
        Assert.Equal(ServiceControllerStatus.Running, ServiceInstallerApi.ServiceStatus(name));
        Assert.True(ServiceInstallerApi.ServiceSendSignal(name, 129));

        Svc("stop", name);
        Assert.Equal(0, exitCode);
        Assert.Equal(ServiceControllerStatus.Stopped, ServiceInstallerApi.ServiceStatus(name));
        // The log lists each call the service received, in order: start, custom command 129, stop.
        Assert.Equal("start\ncommand 129\nstop\n", Calls);

        Svc("uninstall", name);
        Assert.Equal(0, exitCode);
        Assert.False(ServiceInstallerApi.IsServiceInstalled(name));
        // ServiceStatus reports an uninstalled service as -1.
        Assert.Equal((ServiceControllerStatus)(-1), ServiceInstallerApi.ServiceStatus(name));
    }

    [Fact]
    public void AVerbOnAServiceThatIsNotInstalledExitsWithOne()
    {
        foreach (string verb in new[] { "start", "stop", "uninstall" })
        {
            Svc(verb, name);
            Assert.Equal(1, exitCode);
        }
    }

    [Fact]
    public void ShortInstallPrintsUsageAndNoVerbIsSilent()
    {
        // Install with too few arguments prints the usage line and installs nothing; with no verb
        // there is no output at all.
        Assert.Equal("Usage: svccontrol install SERVICENAME SERVICEDESCRIPTION SERVICEPATH\n", Svc("install", name));
        Assert.Equal("", Svc());
        Assert.False(ServiceInstallerApi.IsServiceInstalled(name));

        Assert.True(ServiceInstallerApi.InstallService("/first.exe", name, "First", null, null, "fSonar sensor"));
        Assert.True(ServiceInstallerApi.UnInstallService(name));
    }
}
