// Stand-in for WMI's System.Management (skeleton; implementation pending).
using System;
using System.Collections;

namespace System.Management
{
    public class ManagementObject : IDisposable
    {
        public ManagementObject(string path) { }

        public object this[string propertyName] { get { throw new NotImplementedException(); } }

        public void Dispose() { }
    }

    public class ManagementClass : IDisposable
    {
        public ManagementClass(string path) { }

        public ManagementObjectCollection GetInstances() { throw new NotImplementedException(); }

        public void Dispose() { }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        public IEnumerator GetEnumerator() { throw new NotImplementedException(); }

        public void Dispose() { }
    }
}
