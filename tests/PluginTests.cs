using System.IO;
using Example;
using FishTracker;
using HarmonyLib;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests;

public class PluginTests
{
    private static bool IsPatched() => Harmony.GetPatchInfo(AccessTools.Method(typeof(Hud), "Update"))?.Owners.Contains(FishTrackerPlugin.ModGuid) == true;

    // Job 1: destroying the plugin removes its patches; loading it again reads the edited config
    // file, keeping values inside their range, and patches the game again.
    [Fact]
    public void LoadingBindsTheConfigFileAndPatches_DestroyingUnpatches()
    {
        Shared.Load();
        Assert.True(IsPatched());
        Assert.Contains("BaitPerChum = 5", File.ReadAllText(Shared.ConfigPath));

        Object.Destroy(Shared.Loader);
        Frame.Step(0f);
        Assert.False(IsPatched());

        File.WriteAllText(Shared.ConfigPath, File.ReadAllText(Shared.ConfigPath)
            .Replace("FishPerChum = 3", "FishPerChum = 7").Replace("MaxLevel = 4", "MaxLevel = 9"));
        Shared.Loader = Host.LoadPlugin();
        Assert.True(IsPatched());
        Assert.Equal(7, FishTrackerPlugin.FishPerChum.Value);
        Assert.Equal(5, FishTrackerPlugin.MaxLevel.Value);
        FishTrackerPlugin.FishPerChum.Value = 3;
        FishTrackerPlugin.MaxLevel.Value = 4;
    }
}
