// Stand-in for the BepInEx loader (not served here, not rebuilt): the plug-in attribute, the plug-in base
// class with its config file and log, and a config file that reads and writes `Key = value` under
// [Section] headers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BepInPlugin : Attribute
    {
        public string GUID, Name, Version;
        public BepInPlugin(string guid, string name, string version) { GUID = guid; Name = name; Version = version; }
    }
    public static class Paths
    {
        /// <summary>Where plug-ins' config files go: BepInEx/config under the working folder.</summary>
        public static string ConfigPath = Path.Combine(Environment.CurrentDirectory, "BepInEx", "config");
    }
    public abstract class BaseUnityPlugin : UnityEngine.MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            BepInPlugin info = GetType().GetCustomAttribute<BepInPlugin>();
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, info.GUID + ".cfg"), true);
            Logger = new ManualLogSource(info.Name);
        }
        public ConfigFile Config { get; }
        protected ManualLogSource Logger { get; }
    }
}

namespace BepInEx.Logging
{
    public sealed class ManualLogSource
    {
        readonly string name;
        public ManualLogSource(string name) => this.name = name;
        /// <summary>
        /// Only LogError is imitated, and it prints straight to the console; BepInEx's
        /// ManualLogSource hands messages to its registered log listeners instead.
        /// </summary>
        public void LogError(object data) => Console.WriteLine($"[Error  :{name}] {data}");
    }
}

namespace BepInEx.Configuration
{
    public sealed class ConfigDescription
    {
        public string Description { get; }
        public AcceptableValueBase AcceptableValues { get; }
        public ConfigDescription(string description, AcceptableValueBase acceptableValues = null) { Description = description; AcceptableValues = acceptableValues; }
    }
    public abstract class AcceptableValueBase { internal abstract object Clamp(object value); }
    public sealed class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
    {
        public T MinValue { get; }
        public T MaxValue { get; }
        public AcceptableValueRange(T minValue, T maxValue) { MinValue = minValue; MaxValue = maxValue; }
        internal override object Clamp(object value) => MaxValue.CompareTo(value) < 0 ? MaxValue : MinValue.CompareTo(value) > 0 ? MinValue : value;
    }
    public abstract class ConfigEntryBase
    {
        internal string Section, Key;
        internal ConfigDescription Description;
        internal abstract string Text { get; }
    }
    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        internal ConfigFile File;
        T value;
        /// <summary>Kept within the entry's acceptable range; saves the file on a change when SaveOnConfigSet.</summary>
        public T Value
        {
            get => value;
            set
            {
                T kept = Description.AcceptableValues == null ? value : (T)Description.AcceptableValues.Clamp(value);
                if (Equals(this.value, kept)) return;
                this.value = kept;
                if (File.SaveOnConfigSet) File.Save();
            }
        }
        internal override string Text => Convert.ToString(value, CultureInfo.InvariantCulture);
    }
    public sealed class ConfigFile
    {
        readonly string path;
        readonly Dictionary<string, string> saved = new();
        readonly List<ConfigEntryBase> entries = new();
        public bool SaveOnConfigSet { get; set; } = true;
        public ConfigFile(string path, bool saveOnInit)
        {
            this.path = path;
            // saveOnInit is ignored in this stub, so a missing file stays missing until the first
            // save; BepInEx's ConfigFile writes a new file at once when saveOnInit is true.
            if (!File.Exists(path)) return;
            string section = "";
            foreach (string line in File.ReadAllLines(path).Select(l => l.Trim()))
            {
                if (line.StartsWith("[") && line.EndsWith("]")) section = line.Substring(1, line.Length - 2);
                else if (!line.StartsWith("#") && line.Contains("=")) saved[section + "." + line.Substring(0, line.IndexOf('=')).Trim()] = line.Substring(line.IndexOf('=') + 1).Trim();
            }
        }
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) => Bind(section, key, defaultValue, new ConfigDescription(description));
        /// <summary>The entry already bound under section and key, else a new one holding the file's value or defaultValue.</summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription description)
        {
            if (entries.FirstOrDefault(e => e.Section == section && e.Key == key) is ConfigEntry<T> bound) return bound;
            ConfigEntry<T> entry = new() { File = this, Section = section, Key = key, Description = description };
            bool save = SaveOnConfigSet; SaveOnConfigSet = false;
            entry.Value = saved.TryGetValue(section + "." + key, out string text) ? (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture) : defaultValue;
            SaveOnConfigSet = save;
            entries.Add(entry);
            return entry;
        }
        /// <summary>Writes every entry under its [Section] with its description.</summary>
        public void Save()
        {
            // Each entry gets only its description line here, while BepInEx also writes comments
            // with the setting's type and default value.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, entries.GroupBy(e => e.Section).SelectMany(g =>
                new[] { $"[{g.Key}]", "" }.Concat(g.SelectMany(e => new[] { "## " + e.Description.Description, $"{e.Key} = {e.Text}", "" }))));
        }
    }
}
