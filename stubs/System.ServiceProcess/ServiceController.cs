// Stand-in for Windows' service manager (System.ServiceProcess.ServiceController), referenced by the client instead of
// the framework's assembly when not building on Windows. The one installed service is the executable named by the
// environment variable VAPP2_SERVICE_EXE (its service name is the file name without extension, e.g. vApp2Service).
// Start runs it under `mono-service -l:<lock file> -d:<its folder> <exe>`, Stop sends SIGTERM to the pid in the lock
// file (mono-service then calls OnStop and ends), and Status is read from that process: Stopped without a live
// mono-service process, StartPending until the process listens on a named pipe (a listening Unix socket
// .../CoreFxPipe_<name>, the way pipes exist under Mono), Running from then on, StopPending once a stop was sent.
// State lives in $VAPP2_STUB_DIR (default ~/.vapp2-stubs): <service>.lock (mono-service's) and <service>.status.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4,
        ContinuePending = 5,
        PausePending = 6,
        Paused = 7
    }

    public class ServiceController : IDisposable
    {
        // ERROR_FILE_NOT_FOUND, ERROR_SERVICE_ALREADY_RUNNING, ERROR_SERVICE_NOT_ACTIVE,
        // ERROR_SERVICE_CANNOT_ACCEPT_CTRL, ERROR_SERVICE_DOES_NOT_EXIST
        const int FileNotFound = 2, AlreadyRunning = 1056, NotActive = 1062, CannotAcceptControl = 1061, NoSuchService = 1060;
        const int SIGTERM = 15;
        // The service manager's own limit for a service to start or stop; the real WaitForStatus(status) waits forever.
        static readonly TimeSpan StatusTimeout = TimeSpan.FromSeconds(30);

        readonly string serviceName;
        readonly string machineName;

        public ServiceController(string name) : this(name, ".") { }

        public ServiceController(string name, string machineName)
        {
            this.serviceName = name;
            this.machineName = machineName;
        }

        public ServiceControllerStatus Status
        {
            get
            {
                ServiceExecutable();
                int pid = ServicePid();
                if (pid == 0) return ServiceControllerStatus.Stopped;

                string recorded = ReadText(StatusFile);
                if (recorded == pid + " StopPending") return ServiceControllerStatus.StopPending;
                if (recorded == pid + " Running") return ServiceControllerStatus.Running;
                if (!ListensOnPipe(pid)) return ServiceControllerStatus.StartPending;

                // Once up, the service stays Running until it is stopped, also while it renews its pipe.
                File.WriteAllText(StatusFile, pid + " Running");
                return ServiceControllerStatus.Running;
            }
        }

        public void Start()
        {
            string exe = ServiceExecutable();
            if (!File.Exists(exe)) throw CannotDo("start", FileNotFound);
            if (Status != ServiceControllerStatus.Stopped) throw CannotDo("start", AlreadyRunning);

            File.Delete(StatusFile);
            var psi = new ProcessStartInfo("mono-service",
                string.Format("-l:{0} -d:{1} {2}", LockFile, Path.GetDirectoryName(exe), exe));
            psi.UseShellExecute = false;
            // mono-service puts the service in the background and returns at once.
            using (var launcher = Process.Start(psi))
            {
                launcher.WaitForExit();
                if (launcher.ExitCode != 0) throw CannotDo("start", FileNotFound);
            }
        }

        public void Stop()
        {
            var status = Status;
            if (status == ServiceControllerStatus.Stopped) throw CannotDo("stop", NotActive);
            if (status != ServiceControllerStatus.Running) throw CannotDo("stop", CannotAcceptControl);

            int pid = ServicePid();
            // pid 0 would signal this whole process group: the service ended meanwhile, nothing to stop.
            if (pid == 0) return;
            File.WriteAllText(StatusFile, pid + " StopPending");
            kill(pid, SIGTERM);
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus)
        {
            var watch = Stopwatch.StartNew();
            while (Status != desiredStatus)
            {
                if (watch.Elapsed > StatusTimeout)
                    throw new System.TimeoutException("Time out has expired and the operation has not been completed.");
                Thread.Sleep(250);
            }
        }

        public void Dispose() { }

        /// <summary>The installed service's executable; throws as the real class does for a service that isn't installed.</summary>
        string ServiceExecutable()
        {
            bool local = machineName == "." || string.Equals(machineName, Environment.MachineName, StringComparison.OrdinalIgnoreCase);
            if (!local)
                throw new InvalidOperationException(string.Format("Cannot open Service Control Manager on computer '{0}'. This operation might require other privileges.", machineName));
            string exe = Environment.GetEnvironmentVariable("VAPP2_SERVICE_EXE");
            if (string.IsNullOrEmpty(exe) ||
                !string.Equals(Path.GetFileNameWithoutExtension(exe), serviceName, StringComparison.OrdinalIgnoreCase))
                throw new InvalidOperationException(string.Format("Service {0} was not found on computer '{1}'.", serviceName, machineName),
                    new Win32Exception(NoSuchService));
            return Path.GetFullPath(exe);
        }

        InvalidOperationException CannotDo(string what, int error)
        {
            return new InvalidOperationException(string.Format("Cannot {0} service {1} on computer '{2}'.", what, serviceName, machineName),
                new Win32Exception(error));
        }

        static string StubDirectory
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("VAPP2_STUB_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".vapp2-stubs");
                Directory.CreateDirectory(dir);
                return Path.GetFullPath(dir);
            }
        }

        string LockFile { get { return Path.Combine(StubDirectory, serviceName + ".lock"); } }

        string StatusFile { get { return Path.Combine(StubDirectory, serviceName + ".status"); } }

        /// <summary>The pid in mono-service's lock file when that process is alive and is the one hosting this service, else 0.</summary>
        int ServicePid()
        {
            int pid;
            if (!int.TryParse(ReadText(LockFile), out pid) || pid <= 0) return 0;
            string cmdline = ReadText("/proc/" + pid + "/cmdline");
            if (cmdline == null || !cmdline.Contains("mono-service") || !cmdline.Contains(LockFile)) return 0;
            string stat = ReadText("/proc/" + pid + "/stat");
            // A zombie (state Z after the command name) has ended.
            if (stat == null || stat.Substring(stat.LastIndexOf(')') + 1).TrimStart().StartsWith("Z")) return 0;
            return pid;
        }

        /// <summary>Whether the process holds a listening Unix socket of a named pipe.</summary>
        static bool ListensOnPipe(int pid)
        {
            var listening = new System.Collections.Generic.HashSet<string>();
            string table = ReadText("/proc/net/unix") ?? "";
            // Num RefCount Protocol Flags Type St Inode Path; flag 0x10000 marks a listening socket.
            foreach (string line in table.Split('\n'))
            {
                string[] f = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                int flags;
                if (f.Length >= 8 && f[7].Contains("CoreFxPipe_") &&
                    int.TryParse(f[3], System.Globalization.NumberStyles.HexNumber, null, out flags) && (flags & 0x10000) != 0)
                    listening.Add("socket:[" + f[6] + "]");
            }
            if (listening.Count == 0) return false;
            try
            {
                var target = new byte[256];
                foreach (string fd in Directory.GetFiles("/proc/" + pid + "/fd"))
                {
                    int n = readlink(fd, target, target.Length);
                    if (n > 0 && listening.Contains(Encoding.ASCII.GetString(target, 0, n))) return true;
                }
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
            return false;
        }

        static string ReadText(string path)
        {
            try { return File.ReadAllText(path).Trim(); }
            catch (IOException) { return null; }
            catch (UnauthorizedAccessException) { return null; }
        }

        [DllImport("libc", SetLastError = true)]
        static extern int kill(int pid, int sig);

        [DllImport("libc", SetLastError = true)]
        static extern int readlink(string path, byte[] buf, int bufsiz);
    }
}
