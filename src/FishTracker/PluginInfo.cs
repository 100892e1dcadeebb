/*
 * Exposes the plugin version as a constant equal to FishTrackerPlugin.ModVersion.
 */
namespace FishTracker;

internal static class PluginInfo
{
    public const string Version = FishTrackerPlugin.ModVersion;
}
