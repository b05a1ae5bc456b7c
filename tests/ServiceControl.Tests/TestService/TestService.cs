// A tiny service for the ServiceControl tests: appends each call to the file SCTEST_LOG names.
using System;
using System.IO;
using System.ServiceProcess;

class TestService : ServiceBase
{
    TestService() { ServiceName = "sctest"; CanStop = true; CanPauseAndContinue = true; }

    static void Log(string call) => File.AppendAllText(Environment.GetEnvironmentVariable("SCTEST_LOG"), call + "\n");

    protected override void OnStart(string[] args) => Log("start");

    protected override void OnStop() => Log("stop");

    protected override void OnCustomCommand(int command) => Log("command " + command);

    static void Main() => Run(new TestService());
}
