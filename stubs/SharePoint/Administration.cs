// Stands in for SharePoint 2013's administration API (Microsoft.SharePoint.Administration): farm, service applications, access rules and the trace log.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.SharePoint.Administration.AccessControl;

namespace Microsoft.SharePoint.Administration
{
    public class SPFarm
    {
        public static readonly SPFarm Local = new SPFarm();

        private SPFarm()
        {
        }

        /// <summary>The installed products' IDs; a host adds to it.</summary>
        public ICollection<Guid> Products { get; } = new List<Guid>();

        public Version BuildVersion { get; } = new Version(15, 0, 4569, 1000);
    }

    public class SPWebApplication
    {
        public SPFarm Farm
        {
            get { return SPFarm.Local; }
        }

        public SPServiceApplicationProxyGroup ServiceApplicationProxyGroup { get; } = new SPServiceApplicationProxyGroup();
    }

    public class SPServiceApplicationProxyGroup
    {
        /// <summary>The proxies of the group; a host adds to it.</summary>
        public ICollection<SPServiceApplicationProxy> Proxies { get; } = new List<SPServiceApplicationProxy>();
    }

    public class SPServiceApplicationProxy
    {
        private readonly SPServiceApplication application;

        public SPServiceApplicationProxy(string name, string typeName, SPServiceApplication application)
        {
            Name = name;
            TypeName = typeName;
            this.application = application;
        }

        public string Name { get; private set; }

        public string TypeName { get; private set; }

        /// <summary>The service application this proxy fronts.</summary>
        internal SPServiceApplication Instance()
        {
            return application;
        }
    }

    public class SPServiceApplication
    {
        private readonly SPCentralAdministrationSecurity security = new SPCentralAdministrationSecurity();

        public SPServiceApplication(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public SPCentralAdministrationSecurity GetAdministrationAccessControl()
        {
            return security;
        }
    }

    public enum TraceSeverity
    {
        None = 0,
        Unexpected = 10,
        Monitorable = 15,
        High = 20,
        Medium = 50,
        Verbose = 100,
        VerboseEx = 200
    }

    public enum EventSeverity
    {
        None = 0,
        ErrorCritical = 30,
        Error = 40,
        Warning = 50,
        Information = 80,
        Verbose = 100
    }

    /// <summary>Writes trace lines to the file named by SP_LOG_FILE, else sharepoint-uls.log in the temp folder.</summary>
    public class SPDiagnosticsService
    {
        public static readonly SPDiagnosticsService Local = new SPDiagnosticsService();
        private static readonly object WriteLock = new object();

        private SPDiagnosticsService()
        {
        }

        public SPDiagnosticsAreaCollection Areas { get; } = new SPDiagnosticsAreaCollection();

        public void WriteTrace(uint id, SPDiagnosticsCategory category, TraceSeverity severity, string output, params object[] data)
        {
            string message = data != null && data.Length > 0 ? string.Format(output, data) : output;
            message = string.Join(" | ", (message ?? string.Empty).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff}\t{1}/{2}\t{3}\t{4}{5}",
                DateTime.Now, category.Area.Name, category.Name, severity, message, Environment.NewLine);
            string path = Environment.GetEnvironmentVariable("SP_LOG_FILE");
            lock (WriteLock)
            {
                File.AppendAllText(string.IsNullOrEmpty(path) ? Path.Combine(Path.GetTempPath(), "sharepoint-uls.log") : path, line);
            }
        }
    }

    public class SPDiagnosticsAreaCollection
    {
        private readonly ConcurrentDictionary<string, SPDiagnosticsArea> areas = new ConcurrentDictionary<string, SPDiagnosticsArea>(StringComparer.OrdinalIgnoreCase);

        public SPDiagnosticsArea this[string name]
        {
            get { return areas.GetOrAdd(name, n => new SPDiagnosticsArea(n)); }
        }
    }

    public class SPDiagnosticsArea
    {
        public SPDiagnosticsArea(string name)
        {
            Name = name;
            Categories = new SPDiagnosticsCategoryCollection(this);
        }

        public string Name { get; private set; }

        public SPDiagnosticsCategoryCollection Categories { get; private set; }
    }

    public class SPDiagnosticsCategoryCollection
    {
        private readonly SPDiagnosticsArea area;
        private readonly ConcurrentDictionary<string, SPDiagnosticsCategory> categories = new ConcurrentDictionary<string, SPDiagnosticsCategory>(StringComparer.OrdinalIgnoreCase);

        internal SPDiagnosticsCategoryCollection(SPDiagnosticsArea area)
        {
            this.area = area;
        }

        public SPDiagnosticsCategory this[string name]
        {
            get { return categories.GetOrAdd(name, n => new SPDiagnosticsCategory(n, area)); }
        }
    }

    public class SPDiagnosticsCategory
    {
        internal SPDiagnosticsCategory(string name, SPDiagnosticsArea area)
        {
            Name = name;
            Area = area;
        }

        public string Name { get; private set; }

        public SPDiagnosticsArea Area { get; private set; }
    }
}

namespace Microsoft.SharePoint.Administration.AccessControl
{
    [Flags]
    public enum SPCentralAdministrationRights
    {
        None = 0x0,
        ViewPage = 0x1,
        FullControl = 0x7FFFFFFF
    }

    /// <summary>The administrators' access rules of a service application.</summary>
    public class SPCentralAdministrationSecurity
    {
        private readonly Dictionary<string, SPCentralAdministrationRights> rules = new Dictionary<string, SPCentralAdministrationRights>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Grants the principal these rights, replacing any it had.</summary>
        public void SetAccessRule(string principalName, SPCentralAdministrationRights rights)
        {
            lock (rules)
            {
                rules[principalName] = rights;
            }
        }

        public SPAcl<SPCentralAdministrationRights> ToAcl()
        {
            lock (rules)
            {
                return new SPAcl<SPCentralAdministrationRights>(rules.Select(r => new SPAce<SPCentralAdministrationRights>(r.Key, r.Value)).ToList());
            }
        }
    }

    public class SPAcl<T> : IEnumerable<SPAce<T>>
    {
        private readonly List<SPAce<T>> entries;

        internal SPAcl(List<SPAce<T>> entries)
        {
            this.entries = entries;
        }

        public IEnumerator<SPAce<T>> GetEnumerator()
        {
            return entries.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return entries.GetEnumerator();
        }
    }

    public class SPAce<T>
    {
        internal SPAce(string principalName, T grantRightsMask)
        {
            PrincipalName = principalName;
            GrantRightsMask = grantRightsMask;
        }

        public string PrincipalName { get; private set; }

        public T GrantRightsMask { get; private set; }
    }
}
