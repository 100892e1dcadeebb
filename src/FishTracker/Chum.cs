/*
 * Builds a chum item and a crafting recipe for each distinct fishing bait found on fish prefabs,
 * and adds them to the ObjectDB and ZNetScene lists through Harmony patches. CreateChums fills
 * s_chums, s_baitOf and s_recipes from whichever prefab list reaches it first with bait in it.
 * After that, every patch only copies those results into the game's lists. UseItem maps a used
 * chum back to its bait through s_baitOf. TrySpawnFish then chooses fish from FishData by bait and
 * biome, weights each pick in Pick and rolls its level in RollLevel. A chum is used up only when
 * fish actually spawned.
 */
using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;

namespace FishTracker;

// Fishing bait you throw into the water: using chum spawns the fish that take this bait in the
// water in front of you. Chum items are built here at runtime from the bait of every fish, so
// any other mod's fishing bait gets a chum version too.
[HarmonyPatch]
internal static class Chum
{
    // Prefix of every chum prefab name.
    private const string PrefabPrefix = "Chum_";

    /// <summary>
    /// LivesIn compares this against a fish's prefab name to let that one fish count in the Deep
    /// North when TetraInDeepNorth is on.
    /// </summary>
    private const string TetraPrefab = "Fish4_cave";

    /// <summary>
    /// Maps each chum prefab to the bait prefab it was cloned from; its keys are the prefabs added
    /// to ObjectDB and ZNetScene.
    /// </summary>
    private static readonly Dictionary<GameObject, GameObject> s_chums = new Dictionary<GameObject, GameObject>();
    /// <summary>
    /// Keyed by the chum's display name, because UseItem looks items up by m_shared.m_name; a later
    /// bait that yields the same chum name replaces the earlier entry.
    /// </summary>
    private static readonly Dictionary<string, string> s_baitOf = new Dictionary<string, string>();
    private static readonly List<Recipe> s_recipes = new List<Recipe>();
    /// <summary>
    /// Stays null until chums exist, which is the guard CreateChums checks; once set, it is the
    /// inactive parent of every chum clone and is kept across scene loads.
    /// </summary>
    private static GameObject s_holder;

    // The bait a chum item is made from, or null when this is not a chum.
    internal static string BaitOf(string chumName)
    {
        return s_baitOf.TryGetValue(chumName, out string bait) ? bait : null;
    }

    // Chum items and recipes go into ObjectDB as it wakes up.
    [HarmonyPrefix]
    [HarmonyPatch(typeof(ObjectDB), "Awake")]
    private static void ObjectDBAwake(ObjectDB __instance)
    {
        AddToObjectDB(__instance);
    }

    // CopyOtherDB replaces the item list, so the chum is added again and the registers rebuilt.
    [HarmonyPostfix]
    [HarmonyPatch(typeof(ObjectDB), nameof(ObjectDB.CopyOtherDB))]
    private static void ObjectDBCopy(ObjectDB __instance)
    {
        if (AddToObjectDB(__instance))
        {
            // UpdateRegisters is not public, so it is reached by reflection; it runs only when a
            // chum was newly appended, so the db's lookups include it.
            AccessTools.Method(typeof(ObjectDB), "UpdateRegisters").Invoke(__instance, null);
        }
    }

    // Chum prefabs must be in ZNetScene's list to be spawned over the network.
    [HarmonyPrefix]
    [HarmonyPatch(typeof(ZNetScene), "Awake")]
    private static void ZNetSceneAwake(ZNetScene __instance)
    {
        if (!FishTrackerPlugin.ChumEnabled.Value)
        {
            return;
        }

        // The scene's prefab list can be the first list CreateChums sees, before ObjectDB has
        // awoken.
        CreateChums(__instance.m_prefabs);
        // The Contains check keeps repeated Awake calls from adding a chum twice.
        foreach (GameObject chum in s_chums.Keys)
        {
            if (!__instance.m_prefabs.Contains(chum))
            {
                __instance.m_prefabs.Add(chum);
            }
        }
    }

    private static bool AddToObjectDB(ObjectDB db)
    {
        // Returning false here also makes ObjectDBCopy skip the register rebuild.
        if (!FishTrackerPlugin.ChumEnabled.Value || db.m_items == null || db.m_items.Count == 0)
        {
            return false;
        }

        CreateChums(db.m_items);
        bool added = false;
        foreach (GameObject chum in s_chums.Keys)
        {
            if (!db.m_items.Contains(chum))
            {
                db.m_items.Add(chum);
                added = true;
            }
        }

        // Recipes are added even when no item was new; they do not affect the return value.
        foreach (Recipe recipe in s_recipes)
        {
            if (!db.m_recipes.Contains(recipe))
            {
                db.m_recipes.Add(recipe);
            }
        }

        return added;
    }

    // Made once, from the bait of every fish in the first prefab list seen.
    private static void CreateChums(List<GameObject> prefabs)
    {
        // Once chums exist, later calls reuse them, so BaitPerChum and the bait set are fixed from
        // then on.
        if (s_holder != null)
        {
            return;
        }

        List<GameObject> baitItems = new List<GameObject>();
        foreach (GameObject prefab in prefabs)
        {
            Fish fish = prefab != null ? prefab.GetComponent<Fish>() : null;
            if (fish == null)
            {
                continue;
            }

            foreach (Fish.BaitSetting setting in fish.m_baits)
            {
                // Fish sharing a bait add it only once, so each bait prefab yields exactly one
                // chum.
                if (setting.m_bait != null && !baitItems.Contains(setting.m_bait.gameObject))
                {
                    baitItems.Add(setting.m_bait.gameObject);
                }
            }
        }

        // With no bait found, s_holder stays null and the next call scans again.
        if (baitItems.Count == 0)
        {
            return;
        }

        s_holder = new GameObject("FishTracker_Chum");
        // Deactivated before any cloning, so the clones, parented to it, are inactive in the
        // hierarchy and stay out of the world.
        s_holder.SetActive(false);
        Object.DontDestroyOnLoad(s_holder);

        foreach (GameObject baitItem in baitItems)
        {
            GameObject chum = Object.Instantiate(baitItem, s_holder.transform);
            // A bait prefab named X becomes Chum_X, and its recipe Recipe_Chum_X.
            chum.name = PrefabPrefix + baitItem.name;

            ItemDrop.ItemData.SharedData baitShared = baitItem.GetComponent<ItemDrop>().m_itemData.m_shared;
            ItemDrop.ItemData.SharedData shared = chum.GetComponent<ItemDrop>().m_itemData.m_shared;
            shared.m_name = ChumName(baitShared.m_name);
            shared.m_description = "Bait, mashed up and ready to throw into the water. Use it while facing the water and the fish that take this bait come to you.";

            // Made a plain material with no ammo type, stacking to 20.
            shared.m_itemType = ItemDrop.ItemData.ItemType.Material;
            shared.m_ammoType = "";
            shared.m_maxStackSize = 20;

            s_chums[chum] = baitItem;
            // The stored bait name is the bait's shared name before localization, the same key
            // FishData.Build uses in FishInfo.Baits.
            s_baitOf[shared.m_name] = baitShared.m_name;

            Recipe recipe = ScriptableObject.CreateInstance<Recipe>();
            recipe.name = "Recipe_" + chum.name;
            recipe.m_item = chum.GetComponent<ItemDrop>();
            recipe.m_amount = 1;
            recipe.m_enabled = true;
            recipe.m_minStationLevel = 1;
            recipe.m_resources = new[]
            {
                new Piece.Requirement
                {
                    // BaitPerChum is read only here, when the recipe is built, which is why the
                    // setting needs a restart.
                    m_resItem = baitItem.GetComponent<ItemDrop>(),
                    m_amount = FishTrackerPlugin.BaitPerChum.Value,
                    m_recover = true
                }
            };
            s_recipes.Add(recipe);
        }

        FishTrackerPlugin.Log.LogInfo($"Added {s_chums.Count} kinds of chum.");
    }

    private static string ChumName(string baitName)
    {
        // Without a Localization instance, the raw name is used as it is.
        string localized = Localization.instance != null ? Localization.instance.Localize(baitName) : baitName;
        if (localized.StartsWith("$"))
        {
            // A name still starting with "$" is an unresolved token, so the chum falls back to
            // plain "Chum".
            return "Chum";
        }

        // For example, "Lake Fishing Bait" becomes "Lake Chum", and "Grub" becomes "Grub Chum".
        return localized.Contains("Fishing Bait") ? localized.Replace("Fishing Bait", "Chum") : localized + " Chum";
    }

    [HarmonyPrefix]
    [HarmonyPatch(typeof(Humanoid), nameof(Humanoid.UseItem))]
    private static bool UseItem(Humanoid __instance, Inventory inventory, ItemDrop.ItemData item)
    {
        // Any item not registered in s_baitOf goes on to the game's own UseItem.
        if (item?.m_shared == null || !s_baitOf.TryGetValue(item.m_shared.m_name, out string bait))
        {
            return true;
        }

        if (__instance != Player.m_localPlayer)
        {
            return true;
        }

        Player player = Player.m_localPlayer;
        if (inventory == null)
        {
            // A null inventory falls back to the player's own.
            inventory = player.GetInventory();
        }

        if (TrySpawnFish(player, bait))
        {
            // One chum is removed only when fish were spawned; a failed throw keeps it.
            inventory.RemoveOneItem(item);
        }

        // Returning false skips the game's UseItem for every chum use, whether or not fish came.
        return false;
    }

    private static bool TrySpawnFish(Player player, string bait)
    {
        if (!FindWater(player, out Vector3 point, out float waterLevel))
        {
            player.Message(MessageHud.MessageType.Center, "Face deeper water to throw the chum in.");
            return false;
        }

        // The biome is taken at the water point found, not where the player stands.
        Heightmap.Biome biome = WorldGenerator.instance.GetBiome(point);
        List<FishInfo> candidates = new List<FishInfo>();
        foreach (FishInfo fish in FishData.All)
        {
            if (!fish.Baits.ContainsKey(bait) || !LivesIn(fish, biome))
            {
                continue;
            }

            candidates.Add(fish);
        }

        // This also happens before FishData has loaded biomes, while every fish's Biomes is still
        // zero.
        if (candidates.Count == 0)
        {
            player.Message(MessageHud.MessageType.Center, "No fish here take this chum. Try another biome.");
            return false;
        }

        // Each pass picks on its own, so the same fish can come more than once.
        for (int i = 0; i < FishTrackerPlugin.FishPerChum.Value; i++)
        {
            FishInfo fish = Pick(candidates, bait);
            Vector2 spot = Random.insideUnitCircle * 3f;

            // A metre under the surface, scattered within 3 m of the point found.
            Vector3 pos = new Vector3(point.x + spot.x, waterLevel - 1f, point.z + spot.y);
            GameObject spawned = Object.Instantiate(fish.Prefab, pos, Quaternion.Euler(0f, Random.Range(0f, 360f), 0f));

            int level = RollLevel();
            if (level > 1)
            {
                // Only raised above level 1, and only when the spawned fish has an ItemDrop.
                spawned.GetComponent<ItemDrop>()?.SetQuality(level);
            }
        }

        player.Message(MessageHud.MessageType.Center, "The water stirs...");
        return true;
    }

    private static bool LivesIn(FishInfo fish, Heightmap.Biome biome)
    {
        // A flag test: a fish with Biomes Meadows|Swamp matches either biome.
        return (fish.Biomes & biome) != 0
               || (biome == Heightmap.Biome.DeepNorth && FishTrackerPlugin.TetraInDeepNorth.Value
                   && fish.Prefab.name == TetraPrefab);
    }

    private static bool FindWater(Player player, out Vector3 point, out float waterLevel)
    {
        Vector3 forward = player.transform.forward;
        // Flattened so that looking up or down does not shorten the probe distance.
        forward.y = 0f;
        forward.Normalize();

        // Looks 4 to 14 m ahead, every 2 m.
        for (float distance = 4f; distance <= 14f; distance += 2f)
        {
            point = player.transform.position + forward * distance;
            // Probes at 4, 6, 8, 10, 12 and 14 m; the first spot with at least 2 m from ground to
            // surface wins.
            waterLevel = Floating.GetLiquidLevel(point, 1f, LiquidType.Water);
            float ground = ZoneSystem.instance.GetGroundHeight(point);

            // At least 2 m of water.
            if (waterLevel - ground >= 2f)
            {
                return true;
            }
        }

        // Out parameters must be set even when no water is found.
        point = Vector3.zero;
        waterLevel = 0f;
        return false;
    }

    // Weighted by the bait's chance; fish you never caught are more likely to show up.
    private static FishInfo Pick(List<FishInfo> candidates, string bait)
    {
        float total = 0f;
        float[] weights = new float[candidates.Count];
        for (int i = 0; i < candidates.Count; i++)
        {
            // The floor of 0.05 keeps a bait chance of 0 from ruling a fish out.
            float weight = Mathf.Max(0.05f, candidates[i].Baits[bait]);
            if (!FishData.IsCaught(candidates[i]))
            {
                weight *= FishTrackerPlugin.UncaughtWeight.Value;
            }

            weights[i] = weight;
            total += weight;
        }

        // Example: weights 0.5 and 0.15, total 0.65; a roll of 0.6 leaves 0.1 after the first,
        // then -0.05, so the second fish is picked.
        float roll = Random.Range(0f, total);
        for (int i = 0; i < candidates.Count; i++)
        {
            roll -= weights[i];
            if (roll <= 0f)
            {
                return candidates[i];
            }
        }

        // Reached only if rounding leaves the roll just above zero after the last subtraction.
        return candidates[candidates.Count - 1];
    }

    // Starts at level 1 and gains a level per successful roll, up to MaxLevel.
    private static int RollLevel()
    {
        int level = 1;
        // With chance 0.25 and MaxLevel 4, level 2 or more comes 25% of the time and level 4 about
        // 1.6% (0.25³); chance 0 always gives 1, and chance 1 always gives MaxLevel.
        while (level < FishTrackerPlugin.MaxLevel.Value && Random.value < FishTrackerPlugin.LevelUpChance.Value)
        {
            level++;
        }

        return level;
    }
}
