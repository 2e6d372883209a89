// Stand-in for BepInEx 6 (IL2CPP), the loader: the plugin attribute, BasePlugin, and the log
// source and config file that it hands a plugin.
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;

namespace BepInEx
{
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
            var info = GetType().GetCustomAttribute<BepInPlugin>()!;
            Log = new ManualLogSource(info.Name);
            Config = new ConfigFile($"BepInEx/config/{info.GUID}.cfg");
        }

        public abstract void Load();
    }
}

namespace BepInEx.Configuration
{
    public class ConfigEntry<T> { public T Value = default!; }

    public class ConfigFile
    {
        private readonly Dictionary<(string, string), string> _values = new();

        // "key = value" lines under "[section]" lines; no file holds no values.
        public ConfigFile(string path)
        {
            var section = "";
            foreach (var line in File.Exists(path) ? File.ReadAllLines(path) : Array.Empty<string>())
                if (line.StartsWith('[')) section = line.Trim('[', ']');
                else if (line.Split('=') is { Length: 2 } pair) _values[(section, pair[0].Trim())] = pair[1].Trim();
        }

        /// <summary>
        /// Bind here neither writes the default to the file nor reuses entries, unlike BepInEx,
        /// which does both.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) => new()
        {
            Value = _values.TryGetValue((section, key), out var text) ? (T)Convert.ChangeType(text, typeof(T)) : defaultValue
        };
    }
}

namespace BepInEx.Logging
{
    public record ManualLogSource(string SourceName)
    {
        public void LogInfo(object data) => Console.WriteLine($"[Info   :{SourceName}] {data}");

        public void LogWarning(object data) => Console.WriteLine($"[Warning:{SourceName}] {data}");
    }
}
