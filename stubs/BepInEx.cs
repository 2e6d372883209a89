// Stand-in for BepInEx 6 (IL2CPP), the loader that hosts the plugin: its plugin attribute,
// BasePlugin with the log source and config file the loader hands a plugin, and both of those.
using System.Globalization;
using BepInEx.Configuration;
using BepInEx.Logging;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string GUID, Name;

        public BepInPlugin(string guid, string name, string version) => (GUID, Name) = (guid, name);
    }
}

namespace BepInEx.Unity.IL2CPP
{
    public abstract class BasePlugin
    {
        public ManualLogSource Log { get; }
        public ConfigFile Config { get; }

        // The loader's part: a log source named after the plugin, and BepInEx/config/GUID.cfg.
        protected BasePlugin()
        {
            var info = (BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin))!;
            Log = new ManualLogSource(info.Name);
            Config = new ConfigFile(Path.Combine("BepInEx", "config", info.GUID + ".cfg"));
        }

        public abstract void Load();
    }
}

namespace BepInEx.Configuration
{
    public class ConfigEntry<T>
    {
        public T Value { get; set; } = default!;
    }

    public class ConfigFile
    {
        private readonly Dictionary<string, string> _values = new();

        // "key = value" lines under "[section]" headers; no file holds no values.
        public ConfigFile(string path)
        {
            if (!File.Exists(path)) return;

            var section = "";
            foreach (var raw in File.ReadAllLines(path))
            {
                var line = raw.Trim();
                if (line.StartsWith('[') && line.EndsWith(']')) section = line[1..^1].Trim();
                else if (!line.StartsWith('#') && line.IndexOf('=') is var i and > 0)
                    _values[$"{section}/{line[..i].Trim()}"] = line[(i + 1)..].Trim();
            }
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            var entry = new ConfigEntry<T> { Value = defaultValue };
            if (_values.TryGetValue($"{section}/{key}", out var text))
                entry.Value = (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
            return entry;
        }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        private readonly string _name;

        public ManualLogSource(string name) => _name = name;

        public void LogInfo(object data) => Console.WriteLine($"[Info   :{_name}] {data}");

        public void LogWarning(object data) => Console.WriteLine($"[Warning:{_name}] {data}");
    }
}
