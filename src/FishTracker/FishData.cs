using System.Collections.Generic;
using Prirotra.Shared;
using UnityEngine;

namespace FishTracker;

// Derives the fish, their biomes and their baits from the game's own data instead of a list here:
// every fish Valheim or another mod has in ObjectDB is already there, so mods that add fish
// cost nothing to support.
internal class FishInfo
{
    // Prefab and components as found in ObjectDB.
    public GameObject Prefab;
    public Fish Fish;
    public string ItemName;
    public Heightmap.Biome Biomes;
    public readonly Dictionary<string, float> Baits = new Dictionary<string, float>();
}

internal static class FishData
{
    // ID of the Fisherman achievement.
    internal const string FishermanId = "GrindFish";
    private static List<FishInfo> s_fish;
    private static bool s_biomesLoaded;
    private static float s_nextBiomeTry;
    private static Achievement s_fisherman;

    // Looked up until found, then cached.
    internal static Achievement Fisherman => s_fisherman != null ? s_fisherman : s_fisherman = AchievementStats.Find(FishermanId);

    internal static List<FishInfo> All
    {
        get
        {
            // An empty list is rebuilt on each access, so fish appear once ObjectDB has items.
            if (s_fish == null || s_fish.Count == 0)
            {
                Build();
            }

            // Spawn lists are not there before a world has loaded: retried every 5 seconds until found.
            if (!s_biomesLoaded && Time.time >= s_nextBiomeTry)
            {
                s_nextBiomeTry = Time.time + 5f;
                LoadBiomes();
            }

            return s_fish;
        }
    }

    // Caught means the Fisherman stat for this fish is at least 1.
    internal static bool IsCaught(FishInfo fish)
    {
        // Keyed by the Fish component's m_name, which is what the pickable stats use.
        return AchievementStats.Has(AchievementStats.StatsFor(Fisherman)?.m_pickableStats, fish.Fish.m_name);
    }

    // Fish by item name.
    private static readonly Dictionary<string, FishInfo> s_byItem = new Dictionary<string, FishInfo>();

    // Fish that take each bait, by bait item name.
    private static readonly Dictionary<string, List<FishInfo>> s_byBait = new Dictionary<string, List<FishInfo>>();
    /// <summary>
    /// Shared empty result; callers must not add to it.
    /// </summary>
    private static readonly List<FishInfo> NoFish = new List<FishInfo>();

    internal static FishInfo ByItemName(string itemName)
    {
        // Touching All makes sure the lookups were built before reading them.
        if (All.Count == 0)
        {
            return null;
        }

        s_byItem.TryGetValue(itemName, out FishInfo info);
        return info;
    }

    internal static List<FishInfo> BitersOf(string baitName)
    {
        if (All.Count == 0)
        {
            return NoFish;
        }

        return s_byBait.TryGetValue(baitName, out List<FishInfo> fish) ? fish : NoFish;
    }

    internal static int CaughtCount()
    {
        return AchievementStats.CountDone(AchievementStats.Keys(Fisherman?.m_pickableTriggers), AchievementStats.StatsFor(Fisherman)?.m_pickableStats);
    }

    internal static int TotalCount()
    {
        return AchievementStats.Keys(Fisherman?.m_pickableTriggers).Count;
    }

    private static void Build()
    {
        s_fish = new List<FishInfo>();
        s_byItem.Clear();
        s_byBait.Clear();
        if (ObjectDB.instance == null)
        {
            return;
        }

        foreach (GameObject go in ObjectDB.instance.m_items)
        {
            Fish fish = go != null ? go.GetComponent<Fish>() : null;
            ItemDrop item = go != null ? go.GetComponent<ItemDrop>() : null;
            if (fish == null || item == null)
            {
                continue;
            }

            FishInfo info = new FishInfo { Prefab = go, Fish = fish, ItemName = item.m_itemData.m_shared.m_name };
            foreach (Fish.BaitSetting setting in fish.m_baits)
            {
                if (setting.m_bait != null)
                {
                    // A bait listed twice keeps the last chance.
                    info.Baits[setting.m_bait.m_itemData.m_shared.m_name] = setting.m_chance;
                }
            }

            s_fish.Add(info);
            // Two prefabs with the same item name leave the later one in this map.
            s_byItem[info.ItemName] = info;
            foreach (string bait in info.Baits.Keys)
            {
                if (!s_byBait.TryGetValue(bait, out List<FishInfo> biters))
                {
                    s_byBait[bait] = biters = new List<FishInfo>();
                }

                biters.Add(info);
            }
        }

        // A rebuild makes the new FishInfo objects load their biomes again.
        s_biomesLoaded = false;
    }

    // The biomes of each fish come from the world's spawners; none exist until a world is loaded.
    private static void LoadBiomes()
    {
        SpawnSystemList[] lists = Resources.FindObjectsOfTypeAll<SpawnSystemList>();
        if (lists.Length == 0)
        {
            return;
        }

        // Set before the loop: biomes load once from the first lists found.
        s_biomesLoaded = true;
        foreach (SpawnSystemList list in lists)
        {
            foreach (SpawnSystem.SpawnData spawn in list.m_spawners)
            {
                // Only enabled spawners count.
                if (spawn?.m_prefab == null || !spawn.m_enabled)
                {
                    continue;
                }

                // Matched by prefab name; spawners of non-fish prefabs find nothing.
                FishInfo info = s_fish.Find(f => f.Prefab.name == spawn.m_prefab.name);
                if (info != null)
                {
                    // Biomes from all spawners of the fish are combined.
                    info.Biomes |= spawn.m_biome;
                }
            }
        }
    }
}
