// Stand-in for the BepInEx mod loader: the plug-in attribute, the plug-in base class and its config file.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public readonly string GUID;

        public BepInPlugin(string guid, string name, string version) => GUID = guid;
    }

    public class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin() =>
            Config = new ConfigFile(Path.Combine("BepInEx", "config", GetType().GetCustomAttribute<BepInPlugin>().GUID + ".cfg"));

        public ConfigFile Config { get; }
    }
}

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        private readonly string path;

        public ConfigFile(string path) => this.path = path;

        // Reads a line "key = value" of the file, else takes the default.
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            // Unlike BepInEx, this stub ignores the section and description, takes the first
            // matching key from any section, and never writes a missing default back to the file.
            var pair = File.Exists(path)
                ? File.ReadLines(path).Select(line => line.Split('=')).FirstOrDefault(p => p.Length == 2 && p[0].Trim() == key)
                : null;
            return new ConfigEntry<T>
            {
                Value = pair == null ? defaultValue : (T)Convert.ChangeType(pair[1].Trim(), typeof(T), CultureInfo.InvariantCulture)
            };
        }
    }

    public class ConfigEntry<T>
    {
        public T Value { get; set; }
    }
}
