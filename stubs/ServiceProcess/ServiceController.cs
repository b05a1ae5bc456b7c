// Plain stand-in for the Windows Service Control Manager (managed part): ServiceController,
// ServiceControllerStatus and TimeoutException with the members svccontrol and fSonarConfig call.
using System;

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

        public ServiceControllerStatus Status => throw new NotImplementedException();

        public void Start() => throw new NotImplementedException();

        public void Stop() => throw new NotImplementedException();

        public void ExecuteCommand(int command) => throw new NotImplementedException();

        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout) => throw new NotImplementedException();

        public void Dispose() { }
    }
}
