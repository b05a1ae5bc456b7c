/*
 * Creates the main configuration window by reflection, sets its private service name and image
 * path to a per-process test name, and calls its refresh handler directly instead of waiting for
 * the timer. AssertToolbar then reads the status label and buttons through private fields and
 * compares them with the form's own resource strings. The other tests compile a minimal
 * ServiceBase program to get a service that stays running, and run the install and uninstall verbs
 * in a separate process. The last test checks that window bounds survive a close through the
 * current user's registry.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;
using Microsoft.CSharp;
using Microsoft.Win32;
using Xunit;

// The main window's toolbar as the status poll sets it, for a test service (not the sensor, whose
// licence check ends it at a random moment) of its own name under the Service Control Manager
// stand-in. frmMain and its members are internal or private, so they are reached by reflection.
public class MainWindowTests
{
    static readonly Assembly Config = Assembly.Load("fSonarConfig");
    static readonly Type Main = Config.GetType("fSonarConfig.frmMain");
    const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

    /// <summary>
    /// Reads a private instance field of the form; a wrong name makes GetField return null and
    /// GetValue throw.
    /// </summary>
    static T Member<T>(Form f, string name) => (T)Main.GetField(name, Private).GetValue(f);

    /// <summary>
    /// Expected texts come from the internal resource class, so the checks follow whatever strings
    /// the resources hold.
    /// </summary>
    static string Text(string name) =>
        (string)Config.GetType("fSonarConfig.Properties.Resources").GetProperty(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

    // A form whose service is NAME with the image PATH, polled once.
    static Form Window(string name, string path)
    {
        var f = (Form)Activator.CreateInstance(Main);
        // Set after construction and before any poll, which reads them.
        Main.GetField("svcName", Private).SetValue(f, name);
        Main.GetField("svcPath", Private).SetValue(f, path);
        return f;
    }

    /// <summary>
    /// Calling the tick handler with a null sender polls once, synchronously.
    /// </summary>
    static void Poll(Form f) => Main.GetMethod("tmrRefreshStatus_Tick", Private).Invoke(f, new object[] { null, EventArgs.Empty });

    // Status text, install/remove text, Tag, and which of install/remove, start, stop are enabled.
    static void AssertToolbar(Form f, string status, string button, string tag, bool instUninst, bool start, bool stop)
    {
        Poll(f);
        Assert.Equal(status, Member<ToolStripLabel>(f, "tslStatus").Text);
        Assert.Equal(button, Member<ToolStripButton>(f, "tsbInstallUninstall").Text);
        Assert.Equal(tag, Member<ToolStripButton>(f, "tsbInstallUninstall").Tag);
        Assert.Equal(instUninst, Member<ToolStripButton>(f, "tsbInstallUninstall").Enabled);
        Assert.Equal(start, Member<ToolStripButton>(f, "tsbStart").Enabled);
        Assert.Equal(stop, Member<ToolStripButton>(f, "tsbStop").Enabled);
    }

    static void WaitFor(string name, ServiceControllerStatus status)
    {
        // Polls for up to 15 seconds, then asserts, so a failure reports the status actually
        // reached.
        for (var sw = Stopwatch.StartNew(); ServiceInstallerApi.ServiceStatus(name) != status && sw.ElapsedMilliseconds < 15000; ) Thread.Sleep(100);
        Assert.Equal(status, ServiceInstallerApi.ServiceStatus(name));
    }

    [Fact]
    public void InstallRemoveButtonInstallsTheServiceThenRemovesIt()
    {
        // The process id in the name keeps separate runs apart; the sensor image is only
        // registered here, never started.
        string name = "fSonarTest" + Process.GetCurrentProcess().Id, path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "nfSonar.exe");
        using (var f = Window(name, path))
        {
            // Not installed: the button offers install with Tag "1", and start and stop are
            // disabled.
            AssertToolbar(f, Text("SERVICENOTINSTALLED"), Text("SERVICEINSTALL"), "1", true, false, false);
            Assert.True(Member<ToolStripLabel>(f, "tslStatus").IsLink);

            Member<ToolStripButton>(f, "tsbInstallUninstall").PerformClick();
            using (var key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\" + name))
            {
                Assert.Equal(path, key.GetValue("ImagePath"));
                Assert.Equal("fSonar sensor", key.GetValue("Description"));
            }
            // Installed and stopped: the button offers removal with an empty Tag, and start
            // becomes enabled.
            AssertToolbar(f, Text("SERVICESTOPPED"), Text("SERVICEREMOVE"), "", true, true, false);
            Assert.False(Member<ToolStripLabel>(f, "tslStatus").IsLink);

            Member<ToolStripButton>(f, "tsbInstallUninstall").PerformClick();
            AssertToolbar(f, Text("SERVICENOTINSTALLED"), Text("SERVICEINSTALL"), "1", true, false, false);
        }
    }

    [Fact]
    public void RunningServiceCanOnlyBeStopped()
    {
        // A service program that runs until it is stopped.
        string exe = Path.Combine(Path.GetTempPath(), "fsonartest-service.exe");
        // A ServiceBase subclass that overrides nothing runs until the host stops it.
        var options = new CompilerParameters(new[] { "System.dll", "System.ServiceProcess.dll" }, exe) { GenerateExecutable = true };
        var compiled = new CSharpCodeProvider().CompileAssemblyFromSource(options,
            "class S : System.ServiceProcess.ServiceBase { static void Main() { Run(new S()); } }");
        Assert.False(compiled.Errors.HasErrors);

        string name = "fSonarRunTest" + Process.GetCurrentProcess().Id;
        using (var f = Window(name, exe))
        {
            Poll(f);
            // The first poll sets the toolbar for an uninstalled service, so this click installs.
            Member<ToolStripButton>(f, "tsbInstallUninstall").PerformClick();
            try
            {
                using (var key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\" + name))
                    Assert.Equal(exe, key.GetValue("ImagePath"));

                Member<ToolStripButton>(f, "tsbStart").PerformClick();
                WaitFor(name, ServiceControllerStatus.Running);
                // While the service runs, install/remove and start are disabled and only stop is
                // enabled.
                AssertToolbar(f, Text("SERVICEWORKING"), Text("SERVICEREMOVE"), "", false, false, true);

                Member<ToolStripButton>(f, "tsbStop").PerformClick();
                WaitFor(name, ServiceControllerStatus.Stopped);
                AssertToolbar(f, Text("SERVICESTOPPED"), Text("SERVICEREMOVE"), "", true, true, false);
            }
            finally
            {
                // Cleanup runs even when an assertion fails, so no running or installed test
                // service is left behind.
                ServiceInstallerApi.StopService(name);
                ServiceInstallerApi.UnInstallService(name);
                File.Delete(exe);
            }
        }
    }

    // fSonarConfig.exe VERB in its own process; it must end by itself (no window).
    static void RunConfig(string verb)
    {
        // Waits 30 seconds and kills a process that has not exited, so a window left open fails
        // the test instead of hanging it.
        using (var p = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "fSonarConfig.exe") + "\" " + verb) { UseShellExecute = false }))
        {
            bool exited = p.WaitForExit(30000);
            if (!exited) p.Kill();
            Assert.True(exited);
        }
    }

    [Fact]
    public void InstallAndUninstallArgumentsAddAndRemoveTheSensorService()
    {
        try
        {
            // The install verb registers the sensor service under its fixed name, with the image
            // path beside the tests.
            RunConfig("install");
            using (var key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\fSonar"))
            {
                Assert.Equal(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "nfSonar.exe"), key.GetValue("ImagePath"));
                Assert.Equal("fSonar sensor", key.GetValue("Description"));
            }
            RunConfig("uninstall");
            Assert.False(ServiceInstallerApi.IsServiceInstalled("fSonar"));
        }
        finally { ServiceInstallerApi.UnInstallService("fSonar"); }
    }

    [Fact]
    public void MainWindowComesBackWhereItWasClosed()
    {
        var bounds = new Rectangle(123, 145, 654, 432);
        try
        {
            // Closing the first window stores its bounds; a second window created afterwards must
            // open with the same rectangle.
            var f = (Form)Activator.CreateInstance(Main);
            f.Show();
            f.Bounds = bounds;
            f.Close();
            using (f = (Form)Activator.CreateInstance(Main))
            {
                f.Show();
                Assert.Equal(bounds, f.Bounds);
            }
        }
        finally { Registry.CurrentUser.DeleteSubKey(@"SOFTWARE\QuataRo\fSonar", false); }
    }
}
