// Plain stand-in for WMI (System.Management): Mono's System.Management throws NotImplementedException.
// Only the types and members HardwareInfo uses. Win32_Processor answers one instance whose ProcessorId
// is built from this machine's /proc/cpuinfo as Windows builds it from CPUID leaf 1 (feature flags EDX,
// then signature EAX; on ARM the MIDR fields). Every other class answers with no instances.
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
    public class PropertyData
    {
        public string Name { get; internal set; }
        public object Value { get; set; }
    }

    public class PropertyDataCollection : IEnumerable
    {
        internal readonly Dictionary<string, PropertyData> items = new Dictionary<string, PropertyData>(StringComparer.OrdinalIgnoreCase);

        public PropertyData this[string name]
        {
            get
            {
                PropertyData p;
                if (!items.TryGetValue(name, out p)) throw new ManagementException("Not found");
                return p;
            }
        }

        public IEnumerator GetEnumerator() { return items.Values.GetEnumerator(); }
    }

    public class ManagementException : SystemException
    {
        public ManagementException(string message) : base(message) { }
    }

    public class ManagementBaseObject : IDisposable
    {
        public PropertyDataCollection Properties { get; } = new PropertyDataCollection();

        /// <summary>
        /// An unknown property name gives null here, unlike System.Management, which throws a
        /// ManagementException.
        /// </summary>
        public object this[string name]
        {
            get
            {
                PropertyData p;
                return Properties.items.TryGetValue(name, out p) ? p.Value : null;
            }
        }

        internal void Set(string name, object value)
        {
            Properties.items[name] = new PropertyData { Name = name, Value = value };
        }

        public void Dispose() { }
    }

    public class ManagementObject : ManagementBaseObject
    {
        protected readonly string path;

        public ManagementObject() { }
        public ManagementObject(string path) { this.path = path; }
        public ManagementObject(ManagementScope scope, ManagementPath path, ObjectGetOptions options) { this.path = path.Path; }

        /// <summary>Binds to the object named by the path; no class but Win32_Processor has instances here.</summary>
        public void Get()
        {
            // Only the class name before the first dot is checked and no properties are loaded,
            // unlike System.Management, which binds the keyed instance and fills its properties.
            string cls = (path ?? "").Split('.')[0];
            if (Wmi.Instances(cls).Count == 0) throw new ManagementException("Not found");
        }
    }

    public class ManagementClass : ManagementObject
    {
        public ManagementClass(string path) : base(path) { }

        /// <summary>
        /// The path is taken as a bare class name, so a path with a namespace prefix gives no
        /// instances here.
        /// </summary>
        public ManagementObjectCollection GetInstances() { return new ManagementObjectCollection(Wmi.Instances(path)); }
    }

    public class ManagementObjectCollection : IEnumerable<ManagementObject>, IDisposable
    {
        readonly List<ManagementObject> items;
        internal ManagementObjectCollection(List<ManagementObject> items) { this.items = items; }

        public int Count { get { return items.Count; } }
        public IEnumerator<ManagementObject> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
        public void Dispose() { }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        readonly string query;
        public ManagementObjectSearcher(string query) { this.query = query; }

        /// <summary>Answers "SELECT * FROM Class" with that class's instances.</summary>
        public ManagementObjectCollection Get()
        {
            // Only the word after FROM is used, so a WHERE clause is ignored and every instance of
            // the class comes back, unlike System.Management, which filters by it.
            string[] words = query.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            int from = Array.FindIndex(words, w => w.Equals("FROM", StringComparison.OrdinalIgnoreCase));
            return new ManagementObjectCollection(Wmi.Instances(from >= 0 && from + 1 < words.Length ? words[from + 1] : ""));
        }

        public void Dispose() { }
    }

    public class ManagementScope
    {
        public ManagementScope(string path) { }
        /// <summary>
        /// Connecting does nothing and the scope path is ignored, so this never throws, unlike
        /// System.Management.
        /// </summary>
        public void Connect() { }
    }

    public class ManagementPath
    {
        public ManagementPath(string path) { Path = path; }
        public string Path { get; set; }
    }

    public class ObjectGetOptions { }

    static class Wmi
    {
        // CPUID leaf 1 EDX bits in order (null: reserved), as /proc/cpuinfo names them.
        static readonly string[] EdxFlags = { "fpu", "vme", "de", "pse", "tsc", "msr", "pae", "mce", "cx8", "apic", null, "sep",
            "mtrr", "pge", "mca", "cmov", "pat", "pse36", "pn", "clflush", null, "dts", "acpi", "mmx", "fxsr", "sse", "sse2",
            "ss", "ht", "tm", "ia64", "pbe" };

        public static List<ManagementObject> Instances(string cls)
        {
            var list = new List<ManagementObject>();
            if (string.Equals(cls, "Win32_Processor", StringComparison.OrdinalIgnoreCase))
            {
                var mo = new ManagementObject();
                mo.Set("ProcessorId", ProcessorId());
                list.Add(mo);
            }
            return list;
        }

        /// <summary>The first processor's fields of /proc/cpuinfo.</summary>
        static Dictionary<string, string> FirstCpu()
        {
            var d = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string line in File.ReadLines("/proc/cpuinfo"))
            {
                if (line.Trim().Length == 0) { if (d.Count > 1) break; continue; }
                int i = line.IndexOf(':');
                if (i > 0 && !d.ContainsKey(line.Substring(0, i).Trim())) d[line.Substring(0, i).Trim()] = line.Substring(i + 1).Trim();
            }
            return d;
        }

        static uint Num(Dictionary<string, string> d, string key)
        {
            string v;
            if (!d.TryGetValue(key, out v) || v.Length == 0) return 0;
            return v.StartsWith("0x") ? Convert.ToUInt32(v.Substring(2), 16) : uint.Parse(v);
        }

        static string ProcessorId()
        {
            var d = FirstCpu();
            if (d.ContainsKey("cpu family"))
            {
                uint family = Num(d, "cpu family"), model = Num(d, "model"), stepping = Num(d, "stepping");
                uint eax = (stepping & 0xF) | ((model & 0xF) << 4) | (Math.Min(family, 0xF) << 8) | ((model >> 4) << 16)
                    | ((family > 0xF ? family - 0xF : 0) << 20);
                string flags;
                d.TryGetValue("flags", out flags);
                var set = new HashSet<string>((flags ?? "").Split(' '));
                uint edx = 0;
                for (int b = 0; b < 32; b++)
                    if (EdxFlags[b] != null && set.Contains(EdxFlags[b])) edx |= 1u << b;
                return edx.ToString("X8") + eax.ToString("X8");
            }
            // ARM: the main ID register (MIDR) from its fields.
            uint midr = (Num(d, "CPU implementer") << 24) | ((Num(d, "CPU variant") & 0xF) << 20) | (0xFu << 16)
                | ((Num(d, "CPU part") & 0xFFF) << 4) | (Num(d, "CPU revision") & 0xF);
            return "00000000" + midr.ToString("X8");
        }
    }
}
