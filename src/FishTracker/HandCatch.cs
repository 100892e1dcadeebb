using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;

namespace FishTracker;

// Catching a fish on a fishing rod already counts for the achievements and the stats. With this
// opt-in setting, picking up a hooked fish by hand counts too.
[HarmonyPatch]
internal static class HandCatch
{
    private static readonly HashSet<GameObject> s_rodCatches = new HashSet<GameObject>();

    // A rod catch ends in a pickup too, which must not count as a hand catch.
    [HarmonyPrefix]
    [HarmonyPatch(typeof(FishingFloat), "Catch")]
    private static void RodCatch(Fish fish)
    {
        // Drops entries whose fish were destroyed, so the set does not grow.
        s_rodCatches.RemoveWhere(go => go == null);
        if (fish != null)
        {
            s_rodCatches.Add(fish.gameObject);
        }
    }

    // The hooked fish is passed on to the postfix, which counts it if the pickup succeeded.
    [HarmonyPrefix]
    [HarmonyPatch(typeof(Humanoid), nameof(Humanoid.Pickup))]
    private static void PickupPrefix(Humanoid __instance, GameObject go, out Fish __state)
    {
        __state = null;
        if (!FishTrackerPlugin.HandCatchCounts.Value || go == null || __instance != Player.m_localPlayer)
        {
            return;
        }

        // A rod catch is removed on its pickup and never counted twice.
        if (s_rodCatches.Remove(go))
        {
            return;
        }

        Fish fish = go.GetComponent<Fish>();
        // Only a fish that still has a float attached counts as hooked.
        if (fish != null && FishingFloat.FindFloat(fish) != null)
        {
            __state = fish;
        }
    }

    [HarmonyPostfix]
    [HarmonyPatch(typeof(Humanoid), nameof(Humanoid.Pickup))]
    private static void PickupPostfix(bool __result, Fish __state)
    {
        // Counted only when the pickup returned true.
        if (!__result || __state == null || Game.instance == null)
        {
            return;
        }

        Game.instance.GetPlayerProfile().IncrementStatPickable(__state.GetHoverName(), 1f);
        Game.instance.IncrementPlayerStat(PlayerStatType.Fishing, 1f);

        // The level the fish has, so the fish level achievements count a hand catch too.
        ItemDrop item = __state.GetComponent<ItemDrop>();
        // Levels above FishQualityMax have no stat and are skipped.
        if (item != null && item.m_itemData.m_quality <= FishQualityMax)
        {
            Game.instance.IncrementPlayerStat(FishQuality(item.m_itemData.m_quality), 1f);
        }
    }

    // Valheim has a fish quality stat for every level up to this.
    private const int FishQualityMax = 6;

    private static PlayerStatType FishQuality(int level)
    {
        // Relies on FishQuality1 to FishQuality6 being consecutive enum values; level 3 gives
        // FishQuality3.
        return PlayerStatType.FishQuality1 + (level - 1);
    }
}
