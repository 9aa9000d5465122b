// Stand-in for System.Management (WMI), which throws NotImplementedException under Mono: only the members
// this project calls. It answers "SELECT * FROM <class> [WHERE <property> LIKE '<pattern>']" in the
// namespace root\HP\InstrumentedBIOS from a plain store of BIOS settings: a text file of "Name=Value"
// lines, named by the environment variable IXVEVO_BIOS_SETTINGS (default:
// <LocalApplicationData>/ixvevo/BiosSettings.txt). Each line is one instance of the class HP_BIOSSetting.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObjectSearcher : IDisposable
    {
        private const string BiosNamespace = @"root\HP\InstrumentedBIOS";
        private const string BiosSettingClass = "HP_BIOSSetting";
        private static readonly Regex s_QueryPattern = new Regex(@"^\s*SELECT\s+\*\s+FROM\s+(\w+)(?:\s+WHERE\s+(\w+)\s+LIKE\s+'(.*)')?\s*$", RegexOptions.IgnoreCase);
        private readonly string m_Scope;
        private readonly string m_Query;

        public ManagementObjectSearcher(string scope, string queryString)
        {
            m_Scope = scope;
            m_Query = queryString;
        }

        private static string StorePath
        {
            get
            {
                return Environment.GetEnvironmentVariable("IXVEVO_BIOS_SETTINGS")
                    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ixvevo", "BiosSettings.txt");
            }
        }

        /// <summary>
        /// Runs the query; another namespace or class, or a missing store, has no instances.
        /// </summary>
        public ManagementObjectCollection Get()
        {
            var match = s_QueryPattern.Match(m_Query);
            if (!match.Success)
            {
                throw new ArgumentException("Unsupported query: " + m_Query);
            }

            var results = new List<ManagementBaseObject>();
            if (m_Scope.TrimStart('\\', '.').Equals(BiosNamespace, StringComparison.OrdinalIgnoreCase)
                && match.Groups[1].Value.Equals(BiosSettingClass, StringComparison.OrdinalIgnoreCase)
                && File.Exists(StorePath))
            {
                // WQL LIKE: % is any run of characters, _ is one character, case is ignored.
                Regex like = match.Groups[2].Success
                    ? new Regex("^" + Regex.Escape(match.Groups[3].Value).Replace("%", ".*").Replace("_", ".") + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline)
                    : null;

                foreach (var line in File.ReadAllLines(StorePath).Where(l => l.Contains("=")))
                {
                    var separator = line.IndexOf('=');
                    var setting = new ManagementBaseObject(line.Substring(0, separator), line.Substring(separator + 1));
                    if (like == null || like.IsMatch(setting[match.Groups[2].Value]?.ToString() ?? string.Empty))
                    {
                        results.Add(setting);
                    }
                }
            }

            return new ManagementObjectCollection(results);
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObjectCollection : ReadOnlyCollection<ManagementBaseObject>
    {
        internal ManagementObjectCollection(IList<ManagementBaseObject> list) : base(list)
        {
        }
    }

    /// <summary>
    /// One BIOS setting, with the properties Name and Value.
    /// </summary>
    public class ManagementBaseObject
    {
        private readonly Dictionary<string, object> m_Properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        internal ManagementBaseObject(string name, string value)
        {
            m_Properties["Name"] = name;
            m_Properties["Value"] = value;
        }

        /// <summary>
        /// Null for a property the class does not have.
        /// </summary>
        public object this[string propertyName]
        {
            get { return GetPropertyValue(propertyName); }
        }

        public object GetPropertyValue(string propertyName)
        {
            object value;
            return m_Properties.TryGetValue(propertyName, out value) ? value : null;
        }
    }
}
