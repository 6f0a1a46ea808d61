// Stand-in for PowerShell's System.Management.Automation used off Windows: runs the two VPN
// cmdlets vApp2 calls over a profile store, one file per profile, $VAPP2_STUB_DIR/vpn/<Name>.conf
// (default ~/.vapp2-stubs), holding "Parameter=Value" lines (arrays joined by ",").
//   Add-VpnConnection  stores every parameter given; -Force replaces a profile of the same name
//                      (without it an existing one is kept and HadErrors set, as the cmdlet's
//                      non-terminating error leaves it);
//                      -PassThru returns the stored profile.
//   Get-VpnConnection  returns every stored profile (Name, ServerAddress, ...).
// Any other command throws CommandNotFoundException, as PowerShell does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace System.Management.Automation
{
    public sealed class PowerShell : IDisposable
    {
        public PSCommand Commands { get; set; } = new PSCommand();

        public static PowerShell Create() { return new PowerShell(); }

        public PowerShell AddCommand(string cmdlet) { Commands.AddCommand(cmdlet); return this; }

        /// <summary>Whether the last Invoke wrote an error record (a non-terminating error).</summary>
        public bool HadErrors { get; private set; }

        public Collection<PSObject> Invoke()
        {
            var output = new Collection<PSObject>();
            HadErrors = false;
            // Each command runs on its own and its output goes into one shared collection, whereas
            // real PowerShell chains the commands of one Invoke into a pipeline, passing each
            // one's output to the next.
            foreach (var command in Commands.commands)
            {
                switch (command.Key)
                {
                    case "Add-VpnConnection": HadErrors |= !AddVpnConnection(command.Value, output); break;
                    // Parameters given to Get-VpnConnection are ignored here, whereas the real
                    // cmdlet filters by -Name.
                    case "Get-VpnConnection": GetVpnConnection(output); break;
                    default: throw new CommandNotFoundException(command.Key);
                }
            }
            return output;
        }

        /// <summary>
        /// Does nothing here; the real PowerShell releases its runspace and pipeline on Dispose.
        /// </summary>
        public void Dispose() { }

        static string StoreDir()
        {
            string root = Environment.GetEnvironmentVariable("VAPP2_STUB_DIR");
            if (string.IsNullOrEmpty(root))
                root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".vapp2-stubs");
            string dir = Path.Combine(root, "vpn");
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>False when the profile exists and -Force is not given (the cmdlet's error record).</summary>
        static bool AddVpnConnection(List<KeyValuePair<string, object>> parameters, Collection<PSObject> output)
        {
            var values = parameters.ToDictionary(p => p.Key, p => p.Value, StringComparer.OrdinalIgnoreCase);
            object name;
            if (!values.TryGetValue("Name", out name) || !values.ContainsKey("ServerAddress"))
                throw new ArgumentException("Add-VpnConnection needs -Name and -ServerAddress.");
            string file = Path.Combine(StoreDir(), name + ".conf");
            if (File.Exists(file) && !IsSet(values, "Force")) return false;
            File.WriteAllLines(file, parameters
                .Where(p => !p.Key.Equals("Force", StringComparison.OrdinalIgnoreCase) && !p.Key.Equals("PassThru", StringComparison.OrdinalIgnoreCase))
                .Select(p => p.Key + "=" + Text(p.Value)));
            if (IsSet(values, "PassThru")) output.Add(Read(file));
            return true;
        }

        static void GetVpnConnection(Collection<PSObject> output)
        {
            foreach (string file in Directory.GetFiles(StoreDir(), "*.conf").OrderBy(f => f, StringComparer.Ordinal))
                output.Add(Read(file));
        }

        static bool IsSet(Dictionary<string, object> values, string name)
        {
            object v;
            return values.TryGetValue(name, out v) && v is bool && (bool)v;
        }

        static string Text(object value)
        {
            if (value is IEnumerable && !(value is string))
                return string.Join(",", ((IEnumerable)value).Cast<object>());
            return Convert.ToString(value);
        }

        static PSObject Read(string file)
        {
            var obj = new PSObject();
            foreach (string line in File.ReadAllLines(file))
            {
                int eq = line.IndexOf('=');
                // Every value reads back as a string, with arrays joined by commas, while the real
                // cmdlets return typed properties.
                if (eq > 0) obj.Properties.Add(new PSPropertyInfo { Name = line.Substring(0, eq), Value = line.Substring(eq + 1) });
            }
            return obj;
        }
    }

    public sealed class PSCommand
    {
        internal readonly List<KeyValuePair<string, List<KeyValuePair<string, object>>>> commands =
            new List<KeyValuePair<string, List<KeyValuePair<string, object>>>>();

        public PSCommand AddCommand(string command)
        {
            commands.Add(new KeyValuePair<string, List<KeyValuePair<string, object>>>(command, new List<KeyValuePair<string, object>>()));
            return this;
        }

        public PSCommand AddParameter(string parameterName, object value)
        {
            if (commands.Count == 0) throw new InvalidOperationException("AddParameter needs a command first.");
            commands[commands.Count - 1].Value.Add(new KeyValuePair<string, object>(parameterName, value));
            return this;
        }
    }

    public class PSObject
    {
        public PSPropertyCollection Properties { get; } = new PSPropertyCollection();
    }

    public class PSPropertyCollection
    {
        readonly List<PSPropertyInfo> items = new List<PSPropertyInfo>();

        internal void Add(PSPropertyInfo property) { items.Add(property); }

        /// <summary>Null for a property the object lacks, as in PowerShell.</summary>
        public PSPropertyInfo this[string name]
        {
            get { return items.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }
    }

    public class PSPropertyInfo
    {
        public string Name { get; set; }
        public object Value { get; set; }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException(string message) : base(message) { }
    }

    public class CommandNotFoundException : RuntimeException
    {
        public CommandNotFoundException(string name)
            : base("The term '" + name + "' is not recognized as the name of a cmdlet, function, script file, or operable program.") { }
    }
}
