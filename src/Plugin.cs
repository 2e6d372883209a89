/*
 * Loads the plugin under BepInEx for IL2CPP: Load publishes the logger and the settings through
 * static properties, then applies every Harmony patch class in this assembly.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using BepInEx.Unity.IL2CPP;
using HarmonyLib;

namespace CruncherListFix;

[BepInPlugin(PluginInfo.Guid, PluginInfo.Name, PluginInfo.Version)]
public class Plugin : BasePlugin
{
    public static ManualLogSource Log { get; private set; } = null!;
    public static Settings Cfg { get; private set; } = null!;

    public override void Load()
    {
        // Set before patching, so that no patch can run while Log or Cfg is still null.
        Log = base.Log;
        Cfg = new Settings(Config);

        var harmony = new Harmony(PluginInfo.Guid);
        harmony.PatchAll();

        Log.LogInfo($"{PluginInfo.Name} {PluginInfo.Version} loaded.");
    }
}

public class Settings
{
    public readonly ConfigEntry<bool> HotelRoomLogin;
    public readonly ConfigEntry<bool> DebugLogging;

    public Settings(ConfigFile config)
    {
        // Bind adds each entry to the plugin's config file, and the default holds until the file
        // sets a value.
        HotelRoomLogin = config.Bind(
            "Fixes",
            "HotelRoomLogin",
            true,
            "Give you an account on the cruncher in a hotel room for as long as you rent it, like at home.");

        DebugLogging = config.Bind(
            "Debug",
            "DebugLogging",
            false,
            "Log each time a list on your own cruncher is kept whole or your account is added in a hotel room.");
    }
}
