// Stand-in for BepInEx.Configuration: ConfigFile (Bind, TryGetEntry), ConfigEntry<T> raising
// SettingChanged on a real change of value, ConfigDescription and KeyboardShortcut.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BepInEx.Configuration
{
    public class ConfigDescription
    {
        public ConfigDescription(string description) { Description = description; }

        public string Description { get; }
    }

    public abstract class ConfigEntryBase
    {
        public string Section { get; internal set; }
        public string Key { get; internal set; }
        public object DefaultValue { get; internal set; }
        public abstract object BoxedValue { get; }
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        private T value;

        public event EventHandler SettingChanged;

        public T Value
        {
            get { return value; }
            // Unlike BepInEx, the new value is not clamped to an acceptable range or saved to a
            // file, and only this entry's SettingChanged fires.
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value)) return;
                this.value = value;
                SettingChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public override object BoxedValue { get { return value; } }

        internal ConfigEntry(T defaultValue) { value = defaultValue; DefaultValue = defaultValue; }
    }

    /// <summary>
    /// Unlike BepInEx's ConfigFile, this one has no file path, so bound entries start at their
    /// defaults and are never read from or written to disk.
    /// </summary>
    public class ConfigFile
    {
        private readonly Dictionary<(string, string), ConfigEntryBase> entries = new Dictionary<(string, string), ConfigEntryBase>();

        public ICollection<ConfigEntryBase> Values { get { return entries.Values; } }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            return Bind(section, key, defaultValue, new ConfigDescription(description));
        }

        /// <summary>A second bind of the same section and key returns the first entry.</summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription = null)
        {
            if (entries.TryGetValue((section, key), out ConfigEntryBase existing)) return (ConfigEntry<T>)existing;
            var entry = new ConfigEntry<T>(defaultValue) { Section = section, Key = key };
            entries[(section, key)] = entry;
            return entry;
        }

        /// <summary>False when the entry is missing or holds another type.</summary>
        public bool TryGetEntry<T>(string section, string key, out ConfigEntry<T> entry)
        {
            entries.TryGetValue((section, key), out ConfigEntryBase found);
            entry = found as ConfigEntry<T>;
            return entry != null;
        }
    }

    public struct KeyboardShortcut
    {
        public KeyboardShortcut(KeyCode mainKey, params KeyCode[] modifiers)
        {
            MainKey = mainKey;
            Modifiers = modifiers;
        }

        public KeyCode MainKey { get; }
        public IEnumerable<KeyCode> Modifiers { get; }

        /// <summary>True while the main key and every modifier are held.</summary>
        public bool IsPressed()
        {
            return MainKey != KeyCode.None && Input.GetKey(MainKey) && (Modifiers ?? Enumerable.Empty<KeyCode>()).All(Input.GetKey);
        }
    }
}
