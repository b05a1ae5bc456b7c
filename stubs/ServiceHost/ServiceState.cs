// Plain stand-in for the Windows Service Control Manager (shared part): the live state of a service
// started by the stand-in. Its host (ServiceHost.StandIn.exe) keeps "PID PORT STATUS" in
// TEMP/servicecontrol-standin/NAME and takes control requests (stop, pause, continue, 128..255)
// as one text line on 127.0.0.1:PORT, answering "ok" or an error message.
using System.IO;
using System.Net.Sockets;

namespace ServiceControlStandIn
{
    internal static class ServiceState
    {
        internal static string Dir => Path.Combine(Path.GetTempPath(), "servicecontrol-standin");

        internal static string FileOf(string name) => Path.Combine(Dir, name.ToLowerInvariant());

        /// <summary>PID, port and status (ServiceControllerStatus value) of the service's live host, or null when none runs.</summary>
        internal static int[] Read(string name)
        {
            try
            {
                var s = File.ReadAllText(FileOf(name)).Split(' ');
                var cmdline = "/proc/" + s[0] + "/cmdline";
                // A host whose process is gone (or a zombie) leaves no running service behind.
                if (!File.Exists(cmdline) || !File.ReadAllText(cmdline).Contains("ServiceHost.StandIn"))
                    return null;
                return new[] { int.Parse(s[0]), int.Parse(s[1]), int.Parse(s[2]) };
            }
            catch (System.Exception) { return null; }
        }

        internal static void Write(string name, int pid, int port, int status)
        {
            Directory.CreateDirectory(Dir);
            string file = FileOf(name), tmp = file + "." + pid;
            File.WriteAllText(tmp, pid + " " + port + " " + status);
            if (File.Exists(file)) File.Replace(tmp, file, null); else File.Move(tmp, file);
        }

        /// <summary>Sends one control request to the service's host and returns its answer.</summary>
        internal static string Send(int port, string request)
        {
            try
            {
                using (var client = new TcpClient("127.0.0.1", port))
                using (var stream = client.GetStream())
                {
                    var writer = new StreamWriter(stream) { AutoFlush = true };
                    writer.WriteLine(request);
                    return new StreamReader(stream).ReadLine() ?? "ok";
                }
            }
            catch (System.Exception e) when (e is IOException || e is SocketException)
            {
                return "The service ended before it answered.";
            }
        }
    }
}
