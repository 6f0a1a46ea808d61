// Stand-in for PowerShell's System.Management.Automation (skeleton; implementation pending).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace System.Management.Automation
{
    public sealed class PowerShell : IDisposable
    {
        public PSCommand Commands { get; set; } = new PSCommand();

        public static PowerShell Create() { return new PowerShell(); }

        public PowerShell AddCommand(string cmdlet) { Commands.AddCommand(cmdlet); return this; }

        public Collection<PSObject> Invoke() { throw new NotImplementedException(); }

        public void Dispose() { }
    }

    public sealed class PSCommand
    {
        public PSCommand AddCommand(string command) { throw new NotImplementedException(); }

        public PSCommand AddParameter(string parameterName, object value) { throw new NotImplementedException(); }
    }

    public class PSObject
    {
        public PSPropertyCollection Properties { get; } = new PSPropertyCollection();
    }

    public class PSPropertyCollection
    {
        public PSPropertyInfo this[string name] { get { throw new NotImplementedException(); } }
    }

    public class PSPropertyInfo
    {
        public string Name { get; set; }
        public object Value { get; set; }
    }
}
