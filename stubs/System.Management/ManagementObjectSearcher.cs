// Stands in for System.Management (WMI) in builds that are not on Windows, where WMI does not exist:
// the four types that ReadRegistryKey uses, answering Win32_Processor's AddressWidth from the machine itself.
using System;
using System.Collections.Generic;

namespace System.Management
{
    public class ConnectionOptions
    {
    }

    public class ManagementScope
    {
        public ManagementScope(string path, ConnectionOptions options)
        {
        }
    }

    public class ObjectQuery
    {
        public string QueryString;

        public ObjectQuery(string queryString)
        {
            this.QueryString = queryString;
        }
    }

    public class ManagementObject
    {
        private Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public object this[string propertyName]
        {
            get { return this.properties[propertyName]; }
            internal set { this.properties[propertyName] = value; }
        }
    }

    public class ManagementObjectSearcher
    {
        private ObjectQuery query;

        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
        {
            this.query = query;
        }

        // One processor object for a query of Win32_Processor, none for any other class.
        public IEnumerable<ManagementObject> Get()
        {
            List<ManagementObject> result = new List<ManagementObject>();
            if (this.query.QueryString.IndexOf("from Win32_Processor", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                ManagementObject processor = new ManagementObject();
                processor["AddressWidth"] = Environment.Is64BitOperatingSystem ? (ushort)64 : (ushort)32;
                result.Add(processor);
            }
            return result;
        }
    }
}
