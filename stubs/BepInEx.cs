// Stand-in for BepInEx: the plug-in base, a config file that really reads and writes, a logger to standard output.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    public class BepInPlugin : Attribute
    {
        public readonly string GUID, Name;

        /// <summary>
        /// Version is ignored in this stub, while BepInEx keeps it on the attribute.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
        }
    }

    public class BaseUnityPlugin : MonoBehaviour
    {
        public ConfigFile Config { get; }
        protected ManualLogSource Logger { get; }

        protected BaseUnityPlugin()
        {
            var info = GetType().GetCustomAttribute<BepInPlugin>();
            Config = new ConfigFile(Path.Combine("BepInEx", "config", info.GUID + ".cfg"));
            Logger = new ManualLogSource(info.Name);
        }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        private readonly string m_sourceName;

        public ManualLogSource(string sourceName) => m_sourceName = sourceName;

        public void LogInfo(object data) => System.Console.WriteLine($"[Info   :{m_sourceName}] {data}");
    }
}

namespace BepInEx.Configuration
{
    public class ConfigDefinition
    {
        public string Section, Key;
    }

    public class ConfigEntryBase
    {
        public ConfigDefinition Definition { get; set; }
        public object BoxedValue { get; set; }
    }

    public class ConfigEntry<T> : ConfigEntryBase { }

    public class ConfigFile
    {
        // What the file says, bound or not, is kept and written back
        private readonly Dictionary<(string section, string key), string> m_fileValues = new Dictionary<(string, string), string>();
        private readonly List<ConfigEntryBase> m_entries = new List<ConfigEntryBase>();
        public string ConfigFilePath { get; }

        public ConfigFile(string configPath)
        {
            ConfigFilePath = configPath;
            Reload();
        }

        /// <summary>
        /// Each call adds a new entry, even for a section and key already bound; BepInEx returns
        /// the existing entry instead.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue)
        {
            var entry = new ConfigEntry<T> { Definition = new ConfigDefinition { Section = section, Key = key }, BoxedValue = defaultValue };
            m_entries.Add(entry);
            Load(entry);
            Save();
            return entry;
        }

        public void Reload()
        {
            m_fileValues.Clear();
            var section = "";
            foreach (var line in File.Exists(ConfigFilePath) ? File.ReadAllLines(ConfigFilePath) : new string[0])
            {
                var text = line.Trim();
                if (text.StartsWith("[") && text.EndsWith("]")) section = text.Substring(1, text.Length - 2);
                else if (text.Contains('=') && !text.StartsWith("#")) m_fileValues[(section, text.Split('=')[0].Trim())] = text.Split('=')[1].Trim();
            }
            m_entries.ForEach(Load);
        }

        private void Load(ConfigEntryBase entry)
        {
            if (m_fileValues.TryGetValue((entry.Definition.Section, entry.Definition.Key), out var text))
                entry.BoxedValue = Convert.ChangeType(text, entry.BoxedValue.GetType(), CultureInfo.InvariantCulture);
        }

        public void Save()
        {
            foreach (var entry in m_entries) m_fileValues[(entry.Definition.Section, entry.Definition.Key)] = entry.BoxedValue.ToString();
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigFilePath));
            File.WriteAllLines(ConfigFilePath, m_fileValues.GroupBy(pair => pair.Key.section)
                .SelectMany(section => section.Select(pair => $"{pair.Key.key} = {pair.Value}").Prepend($"[{section.Key}]").Append("")));
        }
    }
}
