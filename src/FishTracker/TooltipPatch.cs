/*
 * Harmony postfix on the six-parameter GetTooltip overload that appends fishing hints after the
 * game has built the tooltip. Fish items get a not-caught notice plus a caught/total line. Any
 * other item is mapped to bait through Chum.BaitOf, and the fish that bite on it are listed.
 */
using System.Collections.Generic;
using System.Text;
using HarmonyLib;

namespace FishTracker;

[HarmonyPatch(typeof(ItemDrop.ItemData), nameof(ItemDrop.ItemData.GetTooltip),
    new [] { typeof(ItemDrop.ItemData), typeof(int), typeof(bool), typeof(float), typeof(int), typeof(bool) })]
internal static class TooltipPatch
{
    private const string HintColor = "#ffb347";
    private const string ProgressColor = "#a0a0a0";

    private static void Postfix(ItemDrop.ItemData item, ref string __result)
    {
        // Leaves the tooltip untouched when hints are off or the game or ObjectDB isn't loaded
        // yet.
        if (!FishTrackerPlugin.TooltipHints.Value
            || item?.m_shared == null || Game.instance == null || ObjectDB.instance == null)
        {
            return;
        }

        string name = item.m_shared.m_name;

        FishInfo fish = FishData.ByItemName(name);
        if (fish != null)
        {
            var sb = new StringBuilder(__result);
            if (!FishData.IsCaught(fish))
            {
                sb.Append($"\n\n<color={HintColor}>You haven't caught this fish yet.</color>");
            }
            // The progress line appears only when FishData.Fisherman is set, using its localized
            // name as the label.
            if (FishData.Fisherman != null)
            {
                sb.Append($"\n<color={ProgressColor}>{Localization.instance.Localize(FishData.Fisherman.m_name)}: " +
                    $"{FishData.CaughtCount()} / {FishData.TotalCount()}</color>");
            }
            __result = sb.ToString();
            return;
        }

        // Otherwise, treat it as bait and show which fish bite on it.
        string bait = Chum.BaitOf(name) ?? name;
        List<FishInfo> biters = FishData.BitersOf(bait);
        // An empty list means the item is neither fish nor bait, so the tooltip is left unchanged.
        if (biters.Count == 0)
        {
            return;
        }

        var bb = new StringBuilder(__result);
        bb.Append("\n\nFish that bite:");
        Player player = Player.m_localPlayer;
        foreach (FishInfo biter in biters)
        {
            bool caught = FishData.IsCaught(biter);
            // The real name is shown if the fish is caught, its material is known, or
            // HideUnknownFish is off. For example, an uncaught, unknown fish with hiding on shows
            // "??? (not caught yet)".
            string fishName = caught || (player != null && player.IsMaterialKnown(biter.ItemName))
                || !FishTrackerPlugin.HideUnknownFish.Value
                    ? Localization.instance.Localize(biter.Fish.m_name) : "???";
            bb.Append(caught ? $"\n  {fishName}" : $"\n  <color={HintColor}>{fishName} (not caught yet)</color>");
        }
        __result = bb.ToString();
    }
}
