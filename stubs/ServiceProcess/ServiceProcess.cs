// Stand-in for the Windows service manager: the part of System.ServiceProcess that the dashboard and
// the service call. The service program is the one named by the assembly metadata "ServiceProgram"
// (set in ServiceProcess.csproj: VideoService.exe), in the folder of this assembly, whatever the service
// name. The name only picks the state folder, <temp>/ServiceProcessStandIn/<service name>/, which both
// processes find: "launched" holds the id of the process Start ran, "pid" the id the service's process
// writes itself, "<pid>.state" the status ServiceBase.Run writes, and "stop" is a stop request that Run
// polls for. A process that has ended or died reads as Stopped.
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4
    }

    /// <summary>
    /// The files through which the controller and the service share a service's state.
    /// </summary>
    internal class ServiceState
    {
        readonly string _dir;

        public ServiceState(string serviceName)
        {
            _dir = Path.Combine(Path.GetTempPath(), "ServiceProcessStandIn", serviceName);
        }

        public string StopFile => Path.Combine(_dir, "stop");

        /// <summary>
        /// Clears what an earlier run left behind.
        /// </summary>
        public void Reset()
        {
            if (Directory.Exists(_dir))
                Directory.Delete(_dir, true);
            Directory.CreateDirectory(_dir);
        }

        public void SetLaunched(int pid)
        {
            Write("launched", pid.ToString());
        }

        /// <summary>
        /// Written by the service's own process.
        /// </summary>
        public void SetStatus(ServiceControllerStatus status)
        {
            int pid = Process.GetCurrentProcess().Id;
            Write("pid", pid.ToString());
            Write(pid + ".state", status.ToString());
        }

        public ServiceControllerStatus Read()
        {
            if (!int.TryParse(ReadText("pid") ?? ReadText("launched"), out int pid) || !IsAlive(pid))
                return ServiceControllerStatus.Stopped;
            if (!Enum.TryParse(ReadText(pid + ".state"), out ServiceControllerStatus status))
                return ServiceControllerStatus.StartPending;
            return status == ServiceControllerStatus.Running && File.Exists(StopFile) ? ServiceControllerStatus.StopPending : status;
        }

        static bool IsAlive(int pid)
        {
            try
            {
                return !Process.GetProcessById(pid).HasExited;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// Null for a missing file, also when Reset deletes it under the reader.
        /// </summary>
        string ReadText(string name)
        {
            try
            {
                return File.ReadAllText(Path.Combine(_dir, name));
            }
            catch (IOException)
            {
                return null;
            }
        }

        /// <summary>
        /// Writes a temporary file and renames it, so a reader never sees half a file.
        /// </summary>
        void Write(string name, string text)
        {
            Directory.CreateDirectory(_dir);
            string path = Path.Combine(_dir, name), tmp = path + "." + Guid.NewGuid().ToString("N");
            File.WriteAllText(tmp, text);
            if (File.Exists(path))
                File.Replace(tmp, path, null);
            else
                File.Move(tmp, path);
        }
    }

    public class ServiceBase : Component
    {
        public string ServiceName { get; set; }

        protected virtual void OnStart(string[] args)
        {
        }

        protected virtual void OnStop()
        {
        }

        /// <summary>
        /// Nothing to do: the stand-in never times a service out.
        /// </summary>
        public void RequestAdditionalTime(int milliseconds)
        {
        }

        /// <summary>
        /// Starts each service with the program's command-line arguments, then polls for stop
        /// requests and stops each one on this thread; returns when all have stopped.
        /// </summary>
        public static void Run(ServiceBase[] services)
        {
            string[] args = Environment.GetCommandLineArgs().Skip(1).ToArray();
            foreach (ServiceBase service in services)
            {
                ServiceState state = new ServiceState(service.ServiceName);
                state.SetStatus(ServiceControllerStatus.StartPending);
                service.OnStart(args);
                state.SetStatus(ServiceControllerStatus.Running);
            }
            List<ServiceBase> running = services.ToList();
            while (running.Count > 0)
            {
                Thread.Sleep(200);
                foreach (ServiceBase service in running.ToArray())
                {
                    ServiceState state = new ServiceState(service.ServiceName);
                    if (!File.Exists(state.StopFile))
                        continue;
                    state.SetStatus(ServiceControllerStatus.StopPending);
                    service.OnStop();
                    File.Delete(state.StopFile);
                    state.SetStatus(ServiceControllerStatus.Stopped);
                    running.Remove(service);
                }
            }
        }
    }

    public class ServiceController : Component
    {
        readonly ServiceState _state;
        ServiceControllerStatus? _status;

        public ServiceController(string name)
        {
            _state = new ServiceState(name);
        }

        /// <summary>
        /// Read when first asked for after construction or Refresh.
        /// </summary>
        public ServiceControllerStatus Status => (_status ?? (_status = _state.Read())).Value;

        public void Refresh()
        {
            _status = null;
        }

        /// <summary>
        /// Runs the service program in its own folder (where Mono finds the programs it starts by
        /// bare name) with the arguments on its command line, quoted for Mono's splitting; throws
        /// unless the service is stopped.
        /// </summary>
        public void Start(string[] args)
        {
            if (_state.Read() != ServiceControllerStatus.Stopped)
                throw new InvalidOperationException("An instance of the service is already running.");
            Assembly assembly = typeof(ServiceController).Assembly;
            string program = assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "ServiceProgram").Value;
            string arguments = string.Join(" ", args.Select(a => "\"" + a.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\""));
            string folder = Path.GetDirectoryName(assembly.Location);
            _state.Reset();
            Process process = Process.Start(new ProcessStartInfo(Path.Combine(folder, program), arguments) { UseShellExecute = false, WorkingDirectory = folder });
            _state.SetLaunched(process.Id);
            _status = null;
        }

        /// <summary>
        /// Asks the service to stop and returns at once; throws when it is stopped or stopping.
        /// </summary>
        public void Stop()
        {
            ServiceControllerStatus status = _state.Read();
            if (status == ServiceControllerStatus.Stopped || status == ServiceControllerStatus.StopPending)
                throw new InvalidOperationException("The service is not running.");
            File.WriteAllText(_state.StopFile, "");
            _status = null;
        }
    }
}
