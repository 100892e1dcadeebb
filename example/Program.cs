// The start: loads the plugin as the mod loader does, sets up a small world of the game and plays
// it, then destroys the plugin as the game does on quitting.
using System;
using System.Linq;
using Example;
using FishTracker;
using HarmonyLib;
using UnityEngine;
using Object = UnityEngine.Object;

GameObject loader = Host.LoadPlugin();
FishTrackerPlugin plugin = loader.GetComponent<FishTrackerPlugin>();
Console.WriteLine($"{FishTrackerPlugin.ModName} {FishTrackerPlugin.ModVersion} loaded, config file: {plugin.Config.ConfigFilePath}");
Console.WriteLine("Patched: " + string.Join(", ", Harmony.GetAllPatchedMethods().Select(m => m.DeclaringType.Name + "." + m.Name)));
Host.BuildWorld();

Console.WriteLine("\n== Tooltips (the perch is caught)");
void ShowTooltips()
{
    foreach (GameObject item in new[] { Host.Perch, Host.Pike, Host.Worm, Host.Wood })
    {
        Console.WriteLine($"-- {item.name}:\n{Host.Tooltip(item)}");
    }
}

ShowTooltips();
Console.WriteLine("\n== Tooltips with HideUnknownFish on");
FishTrackerPlugin.HideUnknownFish.Value = true;
ShowTooltips();
FishTrackerPlugin.HideUnknownFish.Value = false;

Object.Destroy(loader);
Console.WriteLine($"\nUnloaded, methods still patched: {Harmony.GetAllPatchedMethods().Count(m => Harmony.GetPatchInfo(m).Owners.Count > 0)}");
