// Stand-in for the SharpConfig library (not served by the package registry): plain INI files.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace SharpConfig
{
    /// <summary>An INI file: sections of settings, kept in the order they were made.</summary>
    public class Configuration
    {
        private readonly List<Section> sections = new List<Section>();

        /// <summary>The section with this name, made and added when missing.</summary>
        public Section this[string name]
        {
            get
            {
                foreach (Section section in sections)
                {
                    if (section.Name == name)
                    {
                        return section;
                    }
                }
                Section added = new Section(name);
                sections.Add(added);
                return added;
            }
        }

        public static Configuration LoadFromFile(string path)
        {
            Configuration config = new Configuration();
            Section current = null;
            foreach (string rawLine in File.ReadAllLines(path))
            {
                string line = rawLine.Trim();
                if (line.Length == 0 || line.StartsWith(";") || line.StartsWith("#"))
                {
                    continue;
                }
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = config[line.Substring(1, line.Length - 2).Trim()];
                    continue;
                }
                int equals = line.IndexOf('=');
                if (current != null && equals > 0)
                {
                    current[line.Substring(0, equals).Trim()].StringValue = line.Substring(equals + 1).Trim();
                }
            }
            return config;
        }

        public void SaveToFile(string path)
        {
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < sections.Count; i++)
            {
                if (i > 0)
                {
                    text.AppendLine();
                }
                sections[i].AppendTo(text);
            }
            File.WriteAllText(path, text.ToString());
        }
    }

    /// <summary>A named group of settings.</summary>
    public class Section
    {
        private readonly List<Setting> settings = new List<Setting>();

        internal Section(string name)
        {
            Name = name;
        }

        internal string Name { get; }

        /// <summary>The setting with this name, made and added when missing.</summary>
        public Setting this[string name]
        {
            get
            {
                Setting found = Find(name);
                if (found == null)
                {
                    found = new Setting(name);
                    settings.Add(found);
                }
                return found;
            }
        }

        public bool Contains(string settingName)
        {
            return Find(settingName) != null;
        }

        internal void AppendTo(StringBuilder text)
        {
            text.Append('[').Append(Name).Append(']').AppendLine();
            foreach (Setting setting in settings)
            {
                text.Append(setting.Name).Append(" = ").Append(setting.StringValue).AppendLine();
            }
        }

        private Setting Find(string name)
        {
            foreach (Setting setting in settings)
            {
                if (setting.Name == name)
                {
                    return setting;
                }
            }
            return null;
        }
    }

    /// <summary>A named value, kept as invariant-culture text.</summary>
    public class Setting
    {
        internal Setting(string name)
        {
            Name = name;
            StringValue = "";
        }

        internal string Name { get; }

        internal string StringValue { get; set; }

        public int IntValue
        {
            get { return int.Parse(StringValue, NumberStyles.Integer, CultureInfo.InvariantCulture); }
            set { StringValue = value.ToString(CultureInfo.InvariantCulture); }
        }

        public float FloatValue
        {
            get { return float.Parse(StringValue, NumberStyles.Float, CultureInfo.InvariantCulture); }
            set { StringValue = value.ToString(CultureInfo.InvariantCulture); }
        }

        public bool BoolValue
        {
            get { return bool.Parse(StringValue); }
            set { StringValue = value ? "True" : "False"; }
        }
    }
}
