// Stand-in for Windows WMI (System.Management) that replays events from EPAD_WMI_EVENTS.
using System.Collections.Generic;

namespace System.Management
{
    public class ConnectionOptions
    {
        public bool EnablePrivileges { get; set; }
    }

    public class ManagementScope
    {
        public ManagementScope(string path)
        {
            Path = path;
            Options = new ConnectionOptions();
        }

        public string Path { get; private set; }

        public ConnectionOptions Options { get; set; }
    }

    /// <summary>
    /// Condition and WithinInterval are only stored in this stub, and the watcher filters by
    /// EventClassName alone, whereas WMI applies the query's condition and polling interval.
    /// </summary>
    public class WqlEventQuery
    {
        public string EventClassName { get; set; }

        public TimeSpan WithinInterval { get; set; }

        public string Condition { get; set; }
    }

    public delegate void EventArrivedEventHandler(object sender, EventArrivedEventArgs e);

    public class EventArrivedEventArgs : EventArgs
    {
        internal EventArrivedEventArgs(ManagementBaseObject newEvent)
        {
            NewEvent = newEvent;
        }

        public ManagementBaseObject NewEvent { get; private set; }
    }

    public class ManagementBaseObject
    {
        private readonly PropertyDataCollection properties = new PropertyDataCollection();

        internal ManagementBaseObject()
        {
        }

        public PropertyDataCollection Properties
        {
            get { return properties; }
        }
    }

    public class PropertyDataCollection
    {
        private readonly Dictionary<string, PropertyData> items =
            new Dictionary<string, PropertyData>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Returns the named property, or null when there is none.</summary>
        public PropertyData this[string propertyName]
        {
            get
            {
                PropertyData data;
                // A missing property gives null in this stub, unlike System.Management, which
                // throws a ManagementException.
                return items.TryGetValue(propertyName, out data) ? data : null;
            }
        }

        internal void Add(string name, object value)
        {
            items[name] = new PropertyData(name, value);
        }
    }

    public class PropertyData
    {
        internal PropertyData(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public object Value { get; set; }
    }
}
