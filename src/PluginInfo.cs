/*
 * Gives the plugin's id, name and version; the id also names its Harmony instance.
 */
namespace CruncherListFix;

public static class PluginInfo
{
    public const string Guid = "melvaro.cruncherlistfix";
    public const string Name = "Cruncher List Fix";
    public const string Version = "1.1.0";
}
