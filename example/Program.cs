// The start: loads the plugin as the mod loader does, then destroys it as the game does on
// quitting.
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

Object.Destroy(loader);
Console.WriteLine($"Unloaded, methods still patched: {Harmony.GetAllPatchedMethods().Count(m => Harmony.GetPatchInfo(m).Owners.Count > 0)}");
