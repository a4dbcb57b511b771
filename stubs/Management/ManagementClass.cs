// Stand-in for System.Management (WMI), which is Windows-only: the real package throws
// PlatformNotSupportedException on Linux. Only what src/NetWork.cs calls; it answers
// Win32_NetworkAdapterConfiguration from this machine's real network interfaces.
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace System.Management
{
    public class ManagementClass : IDisposable
    {
        /// <summary>
        /// The path is ignored, so any class name yields these network adapter objects, unlike WMI,
        /// which looks up the named class.
        /// </summary>
        public ManagementClass(string path)
        {
        }

        public ManagementObjectCollection GetInstances()
        {
            List<ManagementObject> list = new List<ManagementObject>();
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (ni.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                    continue;
                bool ipEnabled = false;
                foreach (UnicastIPAddressInformation address in ni.GetIPProperties().UnicastAddresses)
                    ipEnabled |= address.Address.AddressFamily == AddressFamily.InterNetwork;
                ipEnabled &= ni.OperationalStatus == OperationalStatus.Up;
                byte[] mac = ni.GetPhysicalAddress().GetAddressBytes();
                Dictionary<string, object> properties = new Dictionary<string, object>();
                properties["IPEnabled"] = ipEnabled;
                properties["MACAddress"] = mac.Length == 0 ? null : BitConverter.ToString(mac).Replace('-', ':');
                list.Add(new ManagementObject(properties));
            }
            return new ManagementObjectCollection(list);
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObjectCollection : IDisposable
    {
        private readonly List<ManagementObject> items;

        internal ManagementObjectCollection(List<ManagementObject> items)
        {
            this.items = items;
        }

        public ManagementObjectEnumerator GetEnumerator()
        {
            return new ManagementObjectEnumerator(items);
        }

        public void Dispose()
        {
        }

        public class ManagementObjectEnumerator : IDisposable
        {
            private readonly List<ManagementObject> items;
            private int index = -1;

            internal ManagementObjectEnumerator(List<ManagementObject> items)
            {
                this.items = items;
            }

            public ManagementObject Current
            {
                get { return items[index]; }
            }

            public bool MoveNext()
            {
                return ++index < items.Count;
            }

            public void Dispose()
            {
            }
        }
    }

    public class ManagementObject
    {
        private readonly Dictionary<string, object> properties;

        internal ManagementObject(Dictionary<string, object> properties)
        {
            this.properties = properties;
        }

        public object this[string propertyName]
        {
            // Only IPEnabled and MACAddress exist, and any other name throws KeyNotFoundException
            // here, whereas WMI gives the class's full property set and throws ManagementException
            // for an unknown name.
            get { return properties[propertyName]; }
        }

        public PropertyDataCollection Properties
        {
            get { return new PropertyDataCollection(properties); }
        }
    }

    public class PropertyDataCollection
    {
        private readonly Dictionary<string, object> properties;

        internal PropertyDataCollection(Dictionary<string, object> properties)
        {
            this.properties = properties;
        }

        public PropertyData this[string propertyName]
        {
            get { return new PropertyData(properties[propertyName]); }
        }
    }

    public class PropertyData
    {
        private readonly object value;

        internal PropertyData(object value)
        {
            this.value = value;
        }

        public object Value
        {
            get { return value; }
        }
    }
}
