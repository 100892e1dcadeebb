/*
 * Creates a text label just under the HUD crosshair when the Hud awakes, then refreshes it after
 * every Hud update from the local player's fishing float. The label is hidden when the setting is
 * off or no float of the player's is in water. It shows red while a hooked fish escapes, green
 * when a hooked fish is calm or within HookWindow of a nibble, and grey otherwise. Private
 * FishingFloat fields are read through Harmony field references built once.
 */
using HarmonyLib;
using TMPro;
using UnityEngine;

namespace FishTracker;

// Says under the crosshair when a fish bites and the line can be reeled in, when a hooked fish
// has calmed down (reeling it in is safe), and when it is fighting instead (reeling in then
// costs double stamina).
[HarmonyPatch]
internal static class FishingIndicator
{
    // Seconds after a nibble during which the bite is shown.
    private const float HookWindow = 0.5f;

    /// <summary>
    /// Null until HudAwake runs, so HudUpdate returns early before then.
    /// </summary>
    private static TMP_Text s_label;

    private static readonly Color WaitColor = new Color(0.85f, 0.85f, 0.85f, 0.8f);

    private static readonly Color PullColor = new Color(0.4f, 1f, 0.4f, 1f);

    private static readonly Color HoldColor = new Color(1f, 0.35f, 0.3f, 1f);

    /// <summary>
    /// The accessors are built once here rather than looked up on each frame.
    /// </summary>
    private static readonly AccessTools.FieldRef<FishingFloat, Fish> s_nibbler = AccessTools.FieldRefAccess<FishingFloat, Fish>("m_nibbler");

    private static readonly AccessTools.FieldRef<FishingFloat, float> s_nibbleTime = AccessTools.FieldRefAccess<FishingFloat, float>("m_nibbleTime");

    private static readonly AccessTools.FieldRef<FishingFloat, ZNetView> s_floatView = AccessTools.FieldRefAccess<FishingFloat, ZNetView>("m_nview");

    [HarmonyPostfix]
    [HarmonyPatch(typeof(Hud), "Awake")]
    private static void HudAwake(Hud __instance)
    {
        // Just under the crosshair.
        RectTransform crosshair = __instance.m_crosshair.rectTransform;
        GameObject go = new GameObject("FishTracker_FishingIndicator", typeof(RectTransform), typeof(TextMeshProUGUI));
        RectTransform rect = (RectTransform)go.transform;
        // worldPositionStays is false, so the anchors and position below apply as local layout
        // values.
        rect.SetParent(crosshair.parent, false);
        rect.anchorMin = crosshair.anchorMin;
        rect.anchorMax = crosshair.anchorMax;
        // The top-centre pivot hangs the text downward from a point 40 px below the crosshair.
        rect.pivot = new Vector2(0.5f, 1f);
        rect.sizeDelta = new Vector2(400f, 40f);
        rect.anchoredPosition = crosshair.anchoredPosition + new Vector2(0f, -40f);

        s_label = go.GetComponent<TextMeshProUGUI>();
        // Takes the hover-name text's font and material, so the label matches the HUD style.
        s_label.font = __instance.m_hoverName.font;
        s_label.fontSharedMaterial = __instance.m_hoverName.fontSharedMaterial;
        s_label.fontSize = 26f;
        s_label.fontStyle = FontStyles.Bold;
        s_label.alignment = TextAlignmentOptions.Top;
        // raycastTarget is off so the label never catches UI pointer events.
        s_label.raycastTarget = false;
        go.SetActive(false);
    }

    [HarmonyPostfix]
    [HarmonyPatch(typeof(Hud), "Update")]
    private static void HudUpdate()
    {
        if (s_label == null)
        {
            return;
        }

        // With the setting off, floating is null and the label hides on the next branch.
        FishingFloat floating = FishTrackerPlugin.FishingIndicator.Value ? FindLocalFloat() : null;
        if (floating == null || !floating.IsInWater())
        {
            s_label.gameObject.SetActive(false);
            return;
        }

        // A non-null catch means a fish is hooked, which takes priority over nibble checks.
        Fish caught = floating.GetCatch();
        if (caught != null)
        {
            if (caught.IsEscaping())
            {
                Show("Fish is fighting, wait", HoldColor);
            }
            else
            {
                Show("Reel in", PullColor);
            }

            return;
        }

        Fish nibbler = s_nibbler.Invoke(floating);
        // Example: a nibble at time 10.0 shows "Bite!" while Time.time is below 10.5.
        if (nibbler != null && Time.time - s_nibbleTime.Invoke(floating) < HookWindow)
        {
            Show("Bite! Reel in to hook it", PullColor);
        }
        else
        {
            Show("Wait for a bite", WaitColor);
        }
    }

    private static void Show(string text, Color color)
    {
        s_label.text = text;
        s_label.color = color;
        s_label.gameObject.SetActive(true);
    }

    // The float whose rod owner is the local player.
    private static FishingFloat FindLocalFloat()
    {
        Player player = Player.m_localPlayer;
        if (player == null)
        {
            return null;
        }

        // The UserID of the player's ZDOID is compared with the rod owner stored on each float's
        // ZDO, which reads 0 when unset.
        long userId = player.GetZDOID().UserID;
        foreach (FishingFloat floating in FishingFloat.GetAllInstances())
        {
            ZNetView view = s_floatView.Invoke(floating);
            // IsValid is checked first, so GetZDO is only called on a live network view.
            if (view != null && view.IsValid() && view.GetZDO().GetLong(ZDOVars.s_rodOwner, 0L) == userId)
            {
                return floating;
            }
        }

        return null;
    }
}
