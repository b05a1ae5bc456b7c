// A tiny service for the ServiceControl tests: appends each call to the file SCTEST_LOG names, and
// ends its own process after a second when SCTEST_EXIT is set (as the unlicensed sensor does).
using System;
using System.IO;
using System.ServiceProcess;

class TestService : ServiceBase
{
    static System.Threading.Timer exit;

    TestService() { ServiceName = "sctest"; CanStop = true; CanPauseAndContinue = true; }

    static void Log(string call) => File.AppendAllText(Environment.GetEnvironmentVariable("SCTEST_LOG"), call + "\n");

    protected override void OnStart(string[] args)
    {
        Log("start");
        if (Environment.GetEnvironmentVariable("SCTEST_EXIT") != null)
            exit = new System.Threading.Timer(_ => Environment.Exit(0), null, 1000, -1);
    }

    protected override void OnStop() => Log("stop");

    protected override void OnCustomCommand(int command) => Log("command " + command);

    static void Main() => Run(new TestService());
}
