// The start: loads the plugin as the mod loader does, sets up a small world of the game and plays
// it, then destroys the plugin as the game does on quitting.
using System;
using System.Collections.Generic;
using System.Linq;
using Example;
using FishTracker;
using HarmonyLib;
using UnityEngine;
using Object = UnityEngine.Object;

// Loading comes first, so the patches are already in place when the world below is built and its
// ObjectDB and ZNetScene wake.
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
// The setting is turned back off after this second pass, so that all later sections run with
// unknown fish shown.
FishTrackerPlugin.HideUnknownFish.Value = true;
ShowTooltips();
FishTrackerPlugin.HideUnknownFish.Value = false;

Console.WriteLine("\n== Chum in ObjectDB (and in ZNetScene's prefabs)");
foreach (Recipe recipe in ObjectDB.instance.m_recipes)
{
    ItemDrop.ItemData.SharedData shared = recipe.m_item.m_itemData.m_shared;
    Console.WriteLine($"{recipe.m_item.gameObject.name} \"{shared.m_name}\" ({shared.m_itemType}, stacks to {shared.m_maxStackSize}): "
        + $"{recipe.m_resources[0].m_amount} x {recipe.m_resources[0].m_resItem.gameObject.name} by hand; in ZNetScene: {ZNetScene.instance.m_prefabs.Contains(recipe.m_item.gameObject)}");
}

Console.WriteLine("\n== Throwing chum");
// Giving the item fails with a null reference if ObjectDB holds no prefab of this name.
ItemDrop.ItemData chum = Host.Give(Host.Player, "Chum_BaitWorm", 3);
void Throw(string where, float x, float z)
{
    // Standing puts the player on the ground at that point, facing +x. At x = -30 the ground is
    // dry land (height 32) for metres ahead. At x = -5 the lake begins 5 m ahead, at x = 0.
    Host.Stand(Host.Player, x, z);
    Console.WriteLine($"-- {where}, holding {Host.Player.GetInventory().CountItems(chum.m_shared.m_name)} {chum.m_shared.m_name}:");
    // Use returns only the fish that did not exist before the call, found by diffing every Fish
    // object before and after.
    foreach (Fish fish in Host.Use(Host.Player, chum))
    {
        Console.WriteLine($"   {fish.gameObject.name} ({fish.GetHoverName()}) level {fish.GetComponent<ItemDrop>().m_itemData.m_quality} at {fish.transform.position}");
    }
}

// The z values 50, 150 and 250 fall in the Meadows, Black Forest and Mountain bands of the host's
// world.
Throw("Facing land", -30f, 50f);
Throw("Facing the lake in the Meadows", -5f, 50f);
Throw("Facing the lake in the Black Forest", -5f, 150f);
Throw("Facing the lake in the Mountains", -5f, 250f);
Console.WriteLine($"-- {Host.Player.GetInventory().CountItems(chum.m_shared.m_name)} left. The chum's tooltip:\n{Host.Tooltip(ObjectDB.instance.GetItemPrefab("Chum_BaitWorm"))}");

Console.WriteLine("\n== Fishing, with HandCatchCounts on");
FishTrackerPlugin.HandCatchCounts.Value = true;
// Index 0 is the record for the Normal difficulty. Missing keys read as 0 through
// GetValueOrDefault.
PlayerProfile.PlayerStats stats = Game.instance.GetPlayerProfile().m_playerStats[0];
string Stats() => $"pike caught {stats.m_pickableStats.GetValueOrDefault("$animal_pike")}, Fishing {stats.m_stats.GetValueOrDefault(PlayerStatType.Fishing)}, "
    + $"FishQuality3 {stats.m_stats.GetValueOrDefault(PlayerStatType.FishQuality3)}";

// The ground at x = 10 is at 28, below the water level of 30, so the float lies on the surface at
// y = 30 and is in the water.
FishingFloat cast = Host.Cast(Host.Player, 10f, 50f);
Console.WriteLine($"Float cast into the lake: {Host.Indicator(0.1f)}");
cast.Nibble(Host.Pike.GetComponent<Fish>());
Console.WriteLine($"A fish nibbles: {Host.Indicator(0.1f)}");
Console.WriteLine($"Half a second later: {Host.Indicator(0.5f)}");
Fish fish = Host.Hook(cast, Host.Pike, 1);
Console.WriteLine($"Hooked, calm: {Host.Indicator(0.1f)}");
// Fight ends at the current time + 1 s. After a 0.1 s step the fish is still escaping; a further 1
// s step brings the total to 1.1 s, past that time, so it is calm again.
fish.Fight(1f);
Console.WriteLine($"Fighting: {Host.Indicator(0.1f)}");
Console.WriteLine($"Calm again: {Host.Indicator(1f)}");
Console.WriteLine($"Before the rod's catch: {Stats()}");
// Catch counts the pike and one Fishing stat, has the owner pick up the fish and destroys the
// float. A fresh cast is therefore needed before the hand catch.
cast.Catch(fish);
Console.WriteLine($"Rod catch, counted once: {Stats()}; indicator: {Host.Indicator(0.1f) ?? "hidden"}");
cast = Host.Cast(Host.Player, 10f, 50f);
Console.WriteLine($"Hand catch of a hooked level 3 pike, picked up: {Host.Player.Pickup(Host.Hook(cast, Host.Pike, 3).gameObject)}; {Stats()}");

// Object.Destroy takes effect at the end of a frame, so the zero-length step lets it go through
// before the remaining patch owners are counted.
Object.Destroy(loader);
Frame.Step(0f);
Console.WriteLine($"\nUnloaded, methods still patched: {Harmony.GetAllPatchedMethods().Count(m => Harmony.GetPatchInfo(m).Owners.Count > 0)}");
