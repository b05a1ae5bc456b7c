// Plain stand-in for the Windows Service Control Manager (managed part): ServiceController,
// ServiceControllerStatus and TimeoutException with the members svccontrol and fSonarConfig call.
// A service is installed when its key HKLM\SYSTEM\CurrentControlSet\Services\NAME exists in Mono's
// registry store (read from disk here, as Mono's Registry caches keys per process); Start runs its
// ImagePath in ServiceHost.StandIn.exe (beside this assembly) and the other calls talk to that host.
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml;
using ServiceControlStandIn;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus { Stopped = 1, StartPending = 2, StopPending = 3, Running = 4, ContinuePending = 5, PausePending = 6, Paused = 7 }

    public class TimeoutException : SystemException
    {
        public TimeoutException(string message) : base(message) { }
    }

    public class ServiceController : IDisposable
    {
        public ServiceController(string name) { ServiceName = name; }

        public string ServiceName { get; }

        string KeyFile => Path.Combine(Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH")
            ?? Path.Combine(Path.GetDirectoryName(RuntimeEnvironment.SystemConfigurationFile), "..", "registry"),
            "LocalMachine", "system", "currentcontrolset", "services", ServiceName.ToLowerInvariant(), "values.xml");

        void CheckInstalled()
        {
            if (!File.Exists(KeyFile))
                throw new InvalidOperationException("Service " + ServiceName + " was not found on computer '.'.");
        }

        public ServiceControllerStatus Status
        {
            get
            {
                CheckInstalled();
                var state = ServiceState.Read(ServiceName);
                return state == null ? ServiceControllerStatus.Stopped : (ServiceControllerStatus)state[2];
            }
        }

        public void Start()
        {
            CheckInstalled();
            if (ServiceState.Read(ServiceName) != null)
                throw new InvalidOperationException("An instance of the service is already running.");
            var key = new XmlDocument();
            key.Load(KeyFile);
            Directory.CreateDirectory(ServiceState.Dir);
            // The host's output goes to a log file, not to the caller's (possibly redirected) output.
            var start = new ProcessStartInfo("/bin/sh", "-c 'exec mono \"$SCM_HOST\" run \"$SCM_NAME\" \"$SCM_IMAGE\" </dev/null >>\"$SCM_LOG\" 2>&1'") { UseShellExecute = false };
            start.EnvironmentVariables["SCM_HOST"] = Path.Combine(Path.GetDirectoryName(typeof(ServiceController).Assembly.Location), "ServiceHost.StandIn.exe");
            start.EnvironmentVariables["SCM_NAME"] = ServiceName;
            start.EnvironmentVariables["SCM_IMAGE"] = key.SelectSingleNode("/values/value[@name='ImagePath']").InnerText;
            start.EnvironmentVariables["SCM_LOG"] = ServiceState.FileOf(ServiceName) + ".log";
            var host = Process.Start(start);
            // Returns once the host has taken the start request (StartPending or later), or has ended.
            for (int i = 0; i < 100 && !host.HasExited && ServiceState.Read(ServiceName)?[0] != host.Id; i++)
                Thread.Sleep(50);
        }

        void Control(string request)
        {
            CheckInstalled();
            var state = ServiceState.Read(ServiceName);
            if (state == null)
                throw new InvalidOperationException("The service " + ServiceName + " has not been started.");
            string answer = ServiceState.Send(state[1], request);
            if (answer != "ok")
                throw new InvalidOperationException(answer);
        }

        public void Stop() => Control("stop");

        public void ExecuteCommand(int command) => Control(command.ToString());

        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            while (Status != desiredStatus)
            {
                if (DateTime.UtcNow >= end)
                    throw new TimeoutException("Time out has expired and the operation has not been completed.");
                Thread.Sleep(100);
            }
        }

        public void Dispose() { }
    }
}
