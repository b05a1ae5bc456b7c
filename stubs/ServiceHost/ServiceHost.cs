// Plain stand-in for the Windows Service Control Manager (service host): runs a service program the
// way the Windows SCM does, hooking Mono's ServiceBase.Run as mono-service does, and carries the
// control requests of ServiceController (and of a person) to the service.
//   mono ServiceHost.StandIn.exe run NAME IMAGEPATH   run the service (ServiceController.Start does this)
//   mono ServiceHost.StandIn.exe stop|pause|continue|128..255 NAME   send a control request
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceProcess;
using ServiceControlStandIn;

static class ServiceHost
{
    static string name;
    static TcpListener listener;

    [System.Runtime.InteropServices.DllImport("libc")]
    static extern uint alarm(uint seconds);

    static int Main(string[] args)
    {
        if (args.Length == 3 && args[0] == "run")
            return Run(args[1], args[2]);
        if (args.Length != 2)
        {
            Console.WriteLine("Usage: ServiceHost.StandIn run NAME IMAGEPATH | stop|pause|continue|128..255 NAME");
            return 2;
        }
        var state = ServiceState.Read(args[1]);
        string answer = state == null ? "The service has not been started." : ServiceState.Send(state[1], args[0]);
        Console.WriteLine(answer);
        return answer == "ok" ? 0 : 1;
    }

    static int Run(string serviceName, string imagePath)
    {
        name = serviceName;
        // Mono's shutdown can stall 40 s when a timer fires during Environment.Exit (the finalizer
        // waits on the timer scheduler's lock): a process that is exiting ends within a second.
        AppDomain.CurrentDomain.ProcessExit += (s, e) => alarm(1);
        listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        SetStatus(ServiceControllerStatus.StartPending);
        // ImagePath as on Windows: a path, or a quoted path followed by the program's arguments.
        string exe = imagePath, rest = "";
        if (imagePath.StartsWith("\""))
        {
            int end = imagePath.IndexOf('"', 1);
            exe = imagePath.Substring(1, end - 1);
            rest = imagePath.Substring(end + 1);
        }
        var field = typeof(ServiceBase).GetField("RunService", BindingFlags.Static | BindingFlags.NonPublic);
        field.SetValue(null, Delegate.CreateDelegate(field.FieldType, typeof(ServiceHost), "MainLoop"));
        return AppDomain.CurrentDomain.ExecuteAssembly(exe, rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
    }

    static void SetStatus(ServiceControllerStatus status) =>
        ServiceState.Write(name, System.Diagnostics.Process.GetCurrentProcess().Id, ((IPEndPoint)listener.LocalEndpoint).Port, (int)status);

    static void Call(ServiceBase service, string method, params object[] args) =>
        service.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(service, args);

    static void MainLoop(ServiceBase[] services)
    {
        var service = services[0];
        Call(service, "OnStart", new object[] { new string[0] });
        SetStatus(ServiceControllerStatus.Running);
        while (true)
        {
            using (var client = listener.AcceptTcpClient())
            using (var stream = client.GetStream())
            {
                var writer = new StreamWriter(stream) { AutoFlush = true };
                string request = new StreamReader(stream).ReadLine() ?? "";
                try
                {
                    if (request == "stop" && service.CanStop)
                    {
                        SetStatus(ServiceControllerStatus.StopPending);
                        writer.WriteLine("ok");
                        Call(service, "OnStop");
                        File.Delete(ServiceState.FileOf(name));
                        Environment.Exit(service.ExitCode);
                    }
                    else if (request == "pause" && service.CanPauseAndContinue)
                    {
                        SetStatus(ServiceControllerStatus.PausePending);
                        Call(service, "OnPause");
                        SetStatus(ServiceControllerStatus.Paused);
                    }
                    else if (request == "continue" && service.CanPauseAndContinue)
                    {
                        SetStatus(ServiceControllerStatus.ContinuePending);
                        Call(service, "OnContinue");
                        SetStatus(ServiceControllerStatus.Running);
                    }
                    else if (int.TryParse(request, out int command) && command >= 128 && command <= 255)
                        Call(service, "OnCustomCommand", command);
                    else
                        throw new InvalidOperationException("The service cannot accept the control message '" + request + "'.");
                    writer.WriteLine("ok");
                }
                catch (Exception e)
                {
                    var error = e is TargetInvocationException ? e.InnerException : e;
                    Console.Error.WriteLine(error);
                    writer.WriteLine(error.Message);
                }
            }
        }
    }
}
