// Stand-in for WMI (System.Management), whose Mono build throws NotImplementedException. The
// class after FROM in a query picks the tab-separated file <Class>.tsv in the folder named by
// the environment setting WMI_DATA: a header line of property names, then one object a line,
// where an empty cell reads as null. Unset, a query finds nothing.
namespace System.Management
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;

    public class ManagementObjectSearcher
    {
        private readonly string query;

        public ManagementObjectSearcher(string queryString)
        {
            this.query = queryString;
        }

        public IEnumerable<ManagementObject> Get()
        {
            string folder = Environment.GetEnvironmentVariable("WMI_DATA");
            if (string.IsNullOrEmpty(folder))
            {
                return Enumerable.Empty<ManagementObject>();
            }

            string className = Regex.Match(this.query, @"\bFROM\s+(\w+)", RegexOptions.IgnoreCase).Groups[1].Value;
            string[] lines = File.ReadAllLines(Path.Combine(folder, className + ".tsv"));
            string[] names = lines[0].Split('\t');

            return lines.Skip(1).Where(line => line.Length > 0).Select(line => new ManagementObject(names, line.Split('\t'))).ToList();
        }
    }

    public class ManagementObject
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        internal ManagementObject(string[] names, string[] cells)
        {
            for (int i = 0; i < names.Length; i++)
            {
                this.properties[names[i]] = i < cells.Length && cells[i].Length > 0 ? cells[i] : null;
            }
        }

        // As in WMI, property names match without regard to case.
        public object this[string propertyName]
        {
            get
            {
                return this.properties[propertyName];
            }
        }
    }
}
