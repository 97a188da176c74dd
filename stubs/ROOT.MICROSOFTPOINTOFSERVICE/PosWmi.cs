// STAND-IN: the typed classes of POS for .NET's WMI provider (namespace root\MicrosoftPointOfService),
// which is Windows WMI and not on these machines. Only what the OPOS Bridge configuration program
// calls is here. The data stays where POS for .NET keeps it: the configuration file named by
// HKLM\SOFTWARE\POSfor.NET value Configuration, in its plain form:
//   <PointOfServiceConfig>
//     <ServiceObject Type="FiscalPrinter" Name="OPOS Bridge">
//       <Device HardwarePath="normeviofp" Enabled="yes" Default="no">
//         <LogicalName Name="fp1" />
//         <Property Name="Description" Value="..." />
// The file is read anew on every call and written at once. Types and device paths match without
// regard to case, as WMI keys do.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Microsoft.Win32;

namespace ROOT.MICROSOFTPOINTOFSERVICE
{
    internal static class _config
    {
        public static string file()
        {
            using (RegistryKey k = Registry.LocalMachine.OpenSubKey("SOFTWARE\\POSfor.NET"))
            {
                return Convert.ToString(k == null ? null : k.GetValue("Configuration"));
            }
        }

        public static XmlDocument load()
        {
            XmlDocument doc = new XmlDocument();
            if (File.Exists(file()))
                doc.Load(file());
            else
                doc.AppendChild(doc.CreateElement("PointOfServiceConfig"));
            return doc;
        }

        public static bool same(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        public static IEnumerable<XmlElement> service_objects(XmlDocument doc)
        {
            return doc.DocumentElement.SelectNodes("ServiceObject").Cast<XmlElement>();
        }

        public static IEnumerable<XmlElement> devices(XmlDocument doc)
        {
            return doc.DocumentElement.SelectNodes("ServiceObject/Device").Cast<XmlElement>();
        }

        /// <summary>
        /// Each child of that name of every device, made with its device and service object.
        /// </summary>
        public static IEnumerable<T> children<T>(string name, Func<XmlElement, XmlElement, XmlElement, T> make)
        {
            foreach (XmlElement d in devices(load()))
                foreach (XmlElement n in d.SelectNodes(name))
                    yield return make(n, d, (XmlElement)d.ParentNode);
        }

        public static XmlElement service_object(XmlDocument doc, string name, string type)
        {
            XmlElement so = service_objects(doc).FirstOrDefault(e => e.GetAttribute("Name") == name && same(e.GetAttribute("Type"), type));
            if (so == null)
                throw new InvalidOperationException(string.Format("Not found: service object {0} ({1})", name, type));
            return so;
        }

        public static XmlElement device(XmlDocument doc, string path, string so_name, string type)
        {
            XmlElement d = service_object(doc, so_name, type).SelectNodes("Device").Cast<XmlElement>().FirstOrDefault(e => same(e.GetAttribute("HardwarePath"), path));
            if (d == null)
                throw new InvalidOperationException(string.Format("Not found: device {0} of {1} ({2})", path, so_name, type));
            return d;
        }

        public static void add(XmlElement parent, string name, params string[] attributes)
        {
            XmlElement e = parent.OwnerDocument.CreateElement(name);
            for (int i = 0; i < attributes.Length; i += 2)
                e.SetAttribute(attributes[i], attributes[i + 1]);
            parent.AppendChild(e);
        }
    }

    public class ServiceObject
    {
        public ServiceObject(string name, string type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; private set; }
        public string Type { get; private set; }

        public class ServiceObjectCollection : List<ServiceObject> { }

        public static ServiceObjectCollection GetInstances()
        {
            ServiceObjectCollection c = new ServiceObjectCollection();
            c.AddRange(_config.service_objects(_config.load()).Select(e => new ServiceObject(e.GetAttribute("Name"), e.GetAttribute("Type"))));
            return c;
        }

        /// <summary>
        /// Adds a device of this service object, enabled and not the default.
        /// </summary>
        public void AddDevice(string path)
        {
            XmlDocument doc = _config.load();
            XmlElement so = _config.service_object(doc, Name, Type);
            if (so.SelectNodes("Device").Cast<XmlElement>().Any(e => _config.same(e.GetAttribute("HardwarePath"), path)))
                throw new InvalidOperationException("Device exists: " + path);
            _config.add(so, "Device", "HardwarePath", path, "Enabled", "yes", "Default", "no");
            doc.Save(_config.file());
        }
    }

    public class PosDevice
    {
        public PosDevice(string path, string soName, string type)
        {
            Path0 = path;
            SoName = soName;
            Type = type;
            AutoCommit = true;
        }

        public string Path0 { get; private set; }
        public string SoName { get; private set; }
        public string Type { get; private set; }
        public bool AutoCommit { get; set; }

        public class PosDeviceCollection : List<PosDevice> { }

        public static PosDeviceCollection GetInstances()
        {
            PosDeviceCollection c = new PosDeviceCollection();
            c.AddRange(_config.devices(_config.load()).Select(e => new PosDevice(e.GetAttribute("HardwarePath"),
                ((XmlElement)e.ParentNode).GetAttribute("Name"), ((XmlElement)e.ParentNode).GetAttribute("Type"))));
            return c;
        }

        private bool flag(string name)
        {
            return _config.same(_config.device(_config.load(), Path0, SoName, Type).GetAttribute(name), "yes");
        }

        /// <summary>
        /// With AutoCommit false, this stub loads a fresh copy of the file, applies the change and
        /// then drops it. Nothing is written, and the next read of Enabled or Default still gives
        /// the old value. A class generated for a WMI class behaves otherwise: it keeps such
        /// changes on its own object, where its getters see them, until CommitObject writes them.
        /// This stub has no CommitObject.
        /// </summary>
        private void change(Action<XmlElement> what, bool commit)
        {
            XmlDocument doc = _config.load();
            what(_config.device(doc, Path0, SoName, Type));
            if (commit)
                doc.Save(_config.file());
        }

        public bool Enabled
        {
            get { return flag("Enabled"); }
            set { change(e => e.SetAttribute("Enabled", value ? "yes" : "no"), AutoCommit); }
        }

        public bool Default
        {
            get { return flag("Default"); }
            set { change(e => e.SetAttribute("Default", value ? "yes" : "no"), AutoCommit); }
        }

        public void AddName(string name)
        {
            change(e => _config.add(e, "LogicalName", "Name", name), true);
        }

        public void DeleteName(string name)
        {
            change(e => e.SelectNodes("LogicalName").Cast<XmlElement>().Where(n => n.GetAttribute("Name") == name).ToList().ForEach(n => e.RemoveChild(n)), true);
        }

        public void AddProperty(string name, string value)
        {
            change(e => _config.add(e, "Property", "Name", name, "Value", value), true);
        }

        public void DeleteProperty(string name)
        {
            change(e => e.SelectNodes("Property").Cast<XmlElement>().Where(n => n.GetAttribute("Name") == name).ToList().ForEach(n => e.RemoveChild(n)), true);
        }
    }

    public class LogicalDevice
    {
        public string Name { get; private set; }
        public string Path0 { get; private set; }
        public string SoName { get; private set; }
        public string Type { get; private set; }

        public class LogicalDeviceCollection : List<LogicalDevice> { }

        public static LogicalDeviceCollection GetInstances()
        {
            LogicalDeviceCollection c = new LogicalDeviceCollection();
            c.AddRange(_config.children("LogicalName", (n, d, so) => new LogicalDevice
            {
                Name = n.GetAttribute("Name"), Path0 = d.GetAttribute("HardwarePath"), SoName = so.GetAttribute("Name"), Type = so.GetAttribute("Type")
            }));
            return c;
        }
    }

    public class DeviceProperty
    {
        public string Name { get; private set; }
        public string Value { get; private set; }
        public string Path0 { get; private set; }
        public string SoName { get; private set; }
        public string Type { get; private set; }

        public class DevicePropertyCollection : List<DeviceProperty> { }

        public static DevicePropertyCollection GetInstances()
        {
            DevicePropertyCollection c = new DevicePropertyCollection();
            c.AddRange(_config.children("Property", (n, d, so) => new DeviceProperty
            {
                Name = n.GetAttribute("Name"), Value = n.GetAttribute("Value"), Path0 = d.GetAttribute("HardwarePath"), SoName = so.GetAttribute("Name"), Type = so.GetAttribute("Type")
            }));
            return c;
        }
    }
}
