using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace torneTec.Common.Configuration
{
    /// <summary>
    /// Holds one settings file in memory, shared by every reader and writer of that file in the
    /// process, and saves each write to the file at once. The file has the form
    /// &lt;Settings&gt;&lt;Section Name="..."&gt;&lt;Value Key="..."&gt;text&lt;/Value&gt;&lt;/Section&gt;&lt;/Settings&gt;.
    /// </summary>
    internal class XmlSettingsHandler
    {
        private const string SettingsFileName = "Settings.xml";

        private static readonly Dictionary<ExecutablePathKey, XmlSettingsHandler> handlers =
            new Dictionary<ExecutablePathKey, XmlSettingsHandler>(new ExecutablePathKey.PathComparer());

        private readonly string filePath;
        private readonly XmlDocument document = new XmlDocument();
        private readonly HashSet<EnvironmentAccessor> accessors = new HashSet<EnvironmentAccessor>();

        private XmlSettingsHandler(string filePath)
        {
            this.filePath = filePath;
            if (File.Exists(filePath))
            {
                document.Load(filePath);
            }
            else
            {
                document.AppendChild(document.CreateElement("Settings"));
            }
        }

        /// <summary>
        /// Returns the handler of the settings file in the given directory, creating it on first
        /// use, and records that the accessor uses it.
        /// </summary>
        internal static XmlSettingsHandler GetInstance(EnvironmentAccessor environmentAccessor, string directory)
        {
            string path = Path.Combine(directory, SettingsFileName);
            ExecutablePathKey key = new ExecutablePathKey(path);
            lock (handlers)
            {
                XmlSettingsHandler handler;
                if (!handlers.TryGetValue(key, out handler))
                {
                    handler = new XmlSettingsHandler(path);
                    handlers.Add(key, handler);
                }
                handler.accessors.Add(environmentAccessor);
                return handler;
            }
        }

        /// <summary>
        /// Forgets the accessor and drops every handler that no accessor uses any more, so the
        /// next use reads its file again.
        /// </summary>
        internal static void RemoveInstance(EnvironmentAccessor environmentAccessor)
        {
            lock (handlers)
            {
                List<ExecutablePathKey> unused = new List<ExecutablePathKey>();
                foreach (KeyValuePair<ExecutablePathKey, XmlSettingsHandler> entry in handlers)
                {
                    entry.Value.accessors.Remove(environmentAccessor);
                    if (entry.Value.accessors.Count == 0)
                    {
                        unused.Add(entry.Key);
                    }
                }
                foreach (ExecutablePathKey key in unused)
                {
                    handlers.Remove(key);
                }
            }
        }

        /// <summary>
        /// The stored text, or null when the section or key is missing.
        /// </summary>
        internal string Read(string section, string key)
        {
            lock (document)
            {
                XmlElement sectionElement = GetChild(document.DocumentElement, "Section", "Name", section, false);
                return (sectionElement == null) ? null : GetChild(sectionElement, "Value", "Key", key, false)?.InnerText;
            }
        }

        internal void Write(string section, string key, string value)
        {
            lock (document)
            {
                XmlElement sectionElement = GetChild(document.DocumentElement, "Section", "Name", section, true);
                GetChild(sectionElement, "Value", "Key", key, true).InnerText = value;
                document.Save(filePath);
            }
        }

        private static XmlElement GetChild(XmlElement parent, string name, string attributeName, string attributeValue, bool create)
        {
            foreach (XmlNode node in parent.ChildNodes)
            {
                XmlElement element = node as XmlElement;
                if (element != null && element.Name == name && element.GetAttribute(attributeName) == attributeValue)
                {
                    return element;
                }
            }
            if (!create)
            {
                return null;
            }
            XmlElement child = parent.OwnerDocument.CreateElement(name);
            child.SetAttribute(attributeName, attributeValue);
            parent.AppendChild(child);
            return child;
        }
    }
}
