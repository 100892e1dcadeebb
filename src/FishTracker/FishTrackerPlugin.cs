/*
 * BepInEx entry point: Awake binds every setting into static fields that the patch classes read
 * directly, then applies every Harmony patch in the assembly. Binding comes before patching, so
 * these fields are set before any patched game method can read them. OnDestroy removes the patches
 * again.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;

namespace FishTracker;

[BepInPlugin(ModGuid, ModName, ModVersion)]
public class FishTrackerPlugin : BaseUnityPlugin
{
    public const string ModGuid = "com.prirotra.fishtracker";
    public const string ModName = "FishTracker";
    public const string ModVersion = "1.1.0";

    /// <summary>
    /// Set in Awake and used by Chum to log how many chum kinds were added.
    /// </summary>
    internal static ManualLogSource Log;

    // Tooltips
    internal static ConfigEntry<bool> TooltipHints;
    internal static ConfigEntry<bool> HideUnknownFish;

    // Chum
    internal static ConfigEntry<bool> ChumEnabled;
    internal static ConfigEntry<int> BaitPerChum;
    internal static ConfigEntry<int> FishPerChum;
    internal static ConfigEntry<float> UncaughtWeight;
    internal static ConfigEntry<float> LevelUpChance;
    internal static ConfigEntry<int> MaxLevel;
    internal static ConfigEntry<bool> TetraInDeepNorth;

    // Fishing
    internal static ConfigEntry<bool> FishingIndicator;

    internal static ConfigEntry<bool> HandCatchCounts;

    private Harmony _harmony;

    private void Awake()
    {
        Log = Logger;

        // Bind returns the value saved in the config file when there is one, or else this default.
        TooltipHints = Config.Bind("1 - Tooltips", "TooltipHints", true,
            "Fish tooltips say when you haven't caught the fish yet; bait tooltips list the fish that bite on it.");
        HideUnknownFish = Config.Bind("1 - Tooltips", "HideUnknownFish", false,
            "Bait tooltips show '???' for fish you have never had, instead of their name.");

        ChumEnabled = Config.Bind("2 - Chum", "Enabled", true,
            "Add chum, crafted by hand from fishing bait. Needs a restart. Chum disappears from inventories and chests when this is off or the mod is removed.");
        // Chum reads this only once, when it builds its recipes, which is why a restart is needed.
        BaitPerChum = Config.Bind("2 - Chum", "BaitPerChum", 5,
            new ConfigDescription("Bait needed for one chum. Needs a restart.", new AcceptableValueRange<int>(1, 50)));
        // AcceptableValueRange keeps values inside the range given here; Chum loops this many
        // times for each throw.
        FishPerChum = Config.Bind("2 - Chum", "FishPerChum", 3,
            new ConfigDescription("Fish that show up for one chum.", new AcceptableValueRange<int>(1, 10)));
        // Chum multiplies a fish's pick weight by this when the Fisherman stat shows it uncaught.
        UncaughtWeight = Config.Bind("2 - Chum", "UncaughtWeight", 3f,
            new ConfigDescription("Fish you haven't caught yet are this many times more likely to show up.",
                new AcceptableValueRange<float>(1f, 20f)));
        LevelUpChance = Config.Bind("2 - Chum", "LevelUpChance", 0.25f,
            new ConfigDescription("Chance for a chum fish to gain a star, rolled again for each star.",
                new AcceptableValueRange<float>(0f, 1f)));
        // Chum's RollLevel never goes past this; HandCatch counts fish quality stats only up to
        // level 6.
        MaxLevel = Config.Bind("2 - Chum", "MaxLevel", 4,
            new ConfigDescription("Highest fish level from chum. Level 4 (3 stars) is what A Catch Worthy of Njord needs.",
                new AcceptableValueRange<int>(1, 5)));
        TetraInDeepNorth = Config.Bind("2 - Chum", "TetraInDeepNorth", false,
            "Chum can also bring Tetra (a Mountain fish) in the Deep North, where the snowy peaks count as Deep North instead of Mountain.");

        FishingIndicator = Config.Bind("3 - Fishing", "Indicator", true,
            "Show under the crosshair when to reel in (block) while fishing: when a fish bites, and while a hooked fish is calm. Says to wait while a hooked fish fights, when reeling costs double stamina.");
        HandCatchCounts = Config.Bind("3 - Fishing", "HandCatchCounts", false,
            "Picking up a fish by hand while it is hooked on a fishing line counts as catching it, like reeling it in: for The Fisherman, A Catch Worthy of Njord and the fish caught stats.");

        // The Harmony ID is ModGuid, so UnpatchSelf in OnDestroy removes only the patches made
        // under this ID.
        _harmony = new Harmony(ModGuid);
        // Applies every class marked [HarmonyPatch] in this assembly: Chum, FishingIndicator and
        // HandCatch.
        _harmony.PatchAll(typeof(FishTrackerPlugin).Assembly);
    }

    private void OnDestroy()
    {
        _harmony?.UnpatchSelf();
    }
}
