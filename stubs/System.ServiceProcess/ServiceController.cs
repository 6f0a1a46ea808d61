// Stand-in for Windows' service manager (skeleton; implementation pending).
using System;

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
        public ServiceController(string name) : this(name, ".") { }

        public ServiceController(string name, string machineName) { }

        public ServiceControllerStatus Status { get { throw new NotImplementedException(); } }

        public void Start() { throw new NotImplementedException(); }

        public void Stop() { throw new NotImplementedException(); }

        public void WaitForStatus(ServiceControllerStatus desiredStatus) { throw new NotImplementedException(); }

        public void Dispose() { }
    }
}
