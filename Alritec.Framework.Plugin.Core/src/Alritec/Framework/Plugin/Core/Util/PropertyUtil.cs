using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml;

namespace Alritec.Framework.Plugin.Core.Util
{
    /// <summary>
    /// The program's settings: key/value pairs kept in an XML file beside the executable
    /// (Settings.xml: &lt;Properties&gt;&lt;Property Key=".." Value=".."/&gt;...&lt;/Properties&gt;).
    /// </summary>
    public static class PropertyUtil
    {
        private static readonly Dictionary<string, string> values = new Dictionary<string, string>();
        private static string filePath;

        public static string FilePath
        {
            // Settings.xml beside the executable, until Load sets another path.
            get { return filePath ?? (filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings.xml")); }
        }

        /// <summary>Reads the settings file; a missing file leaves the settings empty.</summary>
        public static void Load(string path)
        {
            // GetValue and SetValue call Load while holding this lock. C# locks are re-entrant, so
            // taking it again here does not deadlock.
            lock (values)
            {
                // The path is set before the existence check, so a missing file still counts as
                // loaded and is not retried. Save later writes to this path.
                filePath = path;
                values.Clear();
                if (!File.Exists(path))
                {
                    return;
                }
                XmlDocument doc = new XmlDocument();
                doc.Load(path);
                foreach (XmlElement node in doc.SelectNodes("/Properties/Property"))
                {
                    // A repeated Key keeps its last Value. A missing attribute reads as empty
                    // text.
                    values[node.GetAttribute("Key")] = node.GetAttribute("Value");
                }
            }
        }

        public static string GetValue(string key)
        {
            return GetValue(key, string.Empty);
        }

        public static string GetValue(string key, string defaultValue)
        {
            lock (values)
            {
                // The first read loads the file.
                if (filePath == null)
                {
                    Load(FilePath);
                }
                string value;
                return values.TryGetValue(key, out value) ? value : defaultValue;
            }
        }

        public static void SetValue(string key, string value)
        {
            SetValue(key, value, false);
        }

        /// <summary>Sets a value; with <paramref name="save"/> the file is written at once.</summary>
        public static void SetValue(string key, string value, bool save)
        {
            lock (values)
            {
                if (filePath == null)
                {
                    Load(FilePath);
                }
                // Without save, the change stays in memory until Save runs.
                values[key] = value;
            }
            if (save)
            {
                // Save takes the lock again after it was released, so changes other threads made
                // meanwhile are written as well.
                Save();
            }
        }

        public static void Save()
        {
            lock (values)
            {
                XmlDocument doc = new XmlDocument();
                XmlElement root = doc.CreateElement("Properties");
                doc.AppendChild(root);
                foreach (KeyValuePair<string, string> pair in values)
                {
                    XmlElement node = doc.CreateElement("Property");
                    node.SetAttribute("Key", pair.Key);
                    node.SetAttribute("Value", pair.Value);
                    root.AppendChild(node);
                }
                // Rewrites the whole file from memory. Anything in the file other than Property
                // elements is not kept.
                doc.Save(FilePath);
            }
        }

        public static Rectangle GetRectangle(string key, Rectangle defaultValue)
        {
            // Stored as "x,y,width,height", for example "10,20,300,200". Any other form gives
            // defaultValue.
            string[] parts = GetValue(key, string.Empty).Split(',');
            int x, y, width, height;
            if (parts.Length == 4 && int.TryParse(parts[0], out x) && int.TryParse(parts[1], out y)
                && int.TryParse(parts[2], out width) && int.TryParse(parts[3], out height))
            {
                return new Rectangle(x, y, width, height);
            }
            return defaultValue;
        }

        public static void SetRectangle(string key, Rectangle value)
        {
            SetValue(key, string.Format("{0},{1},{2},{3}", value.X, value.Y, value.Width, value.Height));
        }

        /// <summary>The attributes of the reader's current element, by name; the reader is left on the element.</summary>
        public static Dictionary<string, string> ParseProperty(XmlReader reader)
        {
            Dictionary<string, string> properties = new Dictionary<string, string>();
            if (reader.MoveToFirstAttribute())
            {
                do
                {
                    properties[reader.Name] = reader.Value;
                }
                while (reader.MoveToNextAttribute());
                // Moves back from the attributes to the element so the caller can go on reading
                // from it.
                reader.MoveToElement();
            }
            return properties;
        }
    }
}
