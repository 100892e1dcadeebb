/*
 * Checks the chum feature through the Host harness. Each test's constructor loads the shared
 * plugin once, starts a new game and sets the chum settings to fixed values: 3 fish per chum,
 * uncaught weight 3, level-up chance 0.25, max level 4 and no tetra in the deep north. With those
 * values reset before every test, a test can change them without affecting the next one. Throw
 * gives the player chum, stands them at a point, uses one and captures what was printed. NewDB
 * builds extra ObjectDB objects to check that chum items appear both on Awake and through
 * CopyOtherDB.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using FishTracker;
using UnityEngine;
using Xunit;

namespace Tests;

public class ChumTests
{
    public ChumTests()
    {
        Shared.Load();
        Host.NewGame();
        FishTrackerPlugin.ChumEnabled.Value = true;
        FishTrackerPlugin.FishPerChum.Value = 3;
        FishTrackerPlugin.UncaughtWeight.Value = 3f;
        FishTrackerPlugin.LevelUpChance.Value = 0.25f;
        FishTrackerPlugin.MaxLevel.Value = 4;
        FishTrackerPlugin.TetraInDeepNorth.Value = false;
    }

    /// <summary>
    /// Builds an ObjectDB holding only the worm and perch prefabs. The object starts inactive, so
    /// AddComponent does not wake the database before m_items is filled. Activating with awake true
    /// then runs Awake, while false leaves it unawakened.
    /// </summary>
    private static ObjectDB NewDB(bool awake)
    {
        GameObject go = new GameObject("ObjectDB");
        go.SetActive(false);
        ObjectDB db = go.AddComponent<ObjectDB>();
        db.m_items.AddRange(new[] { Host.Worm, Host.Perch });
        // Read before SetActive, so the value restored below is the one from before this
        // database's Awake.
        ObjectDB world = ObjectDB.instance;
        go.SetActive(awake);
        // The world's database stays the one the game uses.
        ObjectDB.instance = world;
        return db;
    }

    /// <summary>
    /// Returns the fish spawned and puts the printed text in said. The assert enforces that a throw
    /// uses exactly one chum when it spawns any fish and none otherwise: a stack of 2 ends at 1 or
    /// stays at 2.
    /// </summary>
    private static List<Fish> Throw(string bait, float x, float z, out string said, int stack = 1)
    {
        ItemDrop.ItemData chum = Host.Give(Host.Player, "Chum_" + bait, stack);
        Host.Stand(Host.Player, x, z);
        List<Fish> fish = null;
        said = Shared.Said(() => fish = Host.Use(Host.Player, chum));
        Assert.Equal(fish.Count > 0 ? stack - 1 : stack, chum.m_stack);
        return fish;
    }

    // Job 4: a chum item for each bait, with its hand recipe, in ObjectDB after Awake and after
    // CopyOtherDB, and in ZNetScene's prefabs.
    [Fact]
    public void ChumItems_AreInObjectDBAndZNetScene()
    {
        ItemDrop chum = ObjectDB.instance.GetItemPrefab("Chum_BaitWorm").GetComponent<ItemDrop>();
        ItemDrop.ItemData.SharedData shared = chum.m_itemData.m_shared;
        Assert.Equal(("Worm Chum", ItemDrop.ItemData.ItemType.Material, 20), (shared.m_name, shared.m_itemType, shared.m_maxStackSize));
        Assert.Equal("Frost Bait Chum", ObjectDB.instance.GetItemPrefab("Chum_BaitFrost").GetComponent<ItemDrop>().m_itemData.m_shared.m_name);
        Assert.Equal("$item_bait_worm", Host.Worm.GetComponent<ItemDrop>().m_itemData.m_shared.m_name);
        // Single also fails if the worm chum has more than one recipe or its recipe has more than
        // one resource; the one resource must be five worms.
        Piece.Requirement needs = ObjectDB.instance.m_recipes.Single(r => r.m_item == chum).m_resources.Single();
        Assert.Equal((Host.Worm.GetComponent<ItemDrop>(), 5), (needs.m_resItem, needs.m_amount));
        Assert.Contains(chum.gameObject, ZNetScene.instance.m_prefabs);

        // Two fresh, unawakened databases. The copy must gain the very same chum prefab object
        // from CopyOtherDB, not a new one.
        ObjectDB copy = NewDB(false);
        copy.CopyOtherDB(NewDB(false));
        Assert.Same(chum.gameObject, copy.GetItemPrefab("Chum_BaitWorm"));
    }

    [Fact]
    public void ChumDisabled_AddsNoChum()
    {
        FishTrackerPlugin.ChumEnabled.Value = false;
        // With the setting off before Awake, the newly woken database gets no item whose name
        // starts with Chum_.
        Assert.DoesNotContain(NewDB(true).m_items, i => i.name.StartsWith("Chum_"));
    }

    // Job 5: facing deep water, FishPerChum fish that take the bait and live in that biome; no
    // deep water, or no such fish there, keeps the chum.
    [Fact]
    public void ThrowingChum_SpawnsFishOfTheBaitAndBiomeInTheWater()
    {
        List<Fish> fish = Throw("BaitWorm", -5f, 50f, out string said, 2);
        Assert.Contains("The water stirs...", said);
        Assert.Equal(3, fish.Count);
        Assert.All(fish, f => Assert.Equal(("$animal_perch", 29f), (f.m_name, f.transform.position.y)));
        // Levels stay between 1 and MaxLevel, 4 here.
        Assert.All(fish, f => Assert.InRange(f.GetComponent<ItemDrop>().m_itemData.m_quality, 1, 4));

        // Both failed throws keep their single chum: x = -30 finds no deep water, and at z = 250
        // no worm-taking fish live.
        Assert.Empty(Throw("BaitWorm", -30f, 50f, out said));
        Assert.Contains("Face deeper water to throw the chum in.", said);
        Assert.Empty(Throw("BaitWorm", -5f, 250f, out said));
        Assert.Contains("No fish here take this chum.", said);
    }

    // Water counts 4 to 14 m ahead and from 2 m deep: from x = -9 the deep water at x = 6 is
    // 15 m away.
    [Fact]
    public void Water_IsFoundUpTo14MetresAheadAndFrom2MetresDeep()
    {
        Assert.Empty(Throw("BaitWorm", -9f, 50f, out _));
        // From x = -8 the deep water is 14 m away, just within reach, and the fish land between x
        // = 3 and 9.
        Assert.All(Throw("BaitWorm", -8f, 50f, out _), f => Assert.InRange(f.transform.position.x, 3f, 9f));
    }

    [Fact]
    public void TetraInDeepNorth_LetsTheCaveFishComeThere()
    {
        // Frost chum at z = 350 finds no fish until the setting admits the tetra; after that,
        // every fish is a tetra.
        Assert.Empty(Throw("BaitFrost", -5f, 350f, out _));
        FishTrackerPlugin.TetraInDeepNorth.Value = true;
        Assert.All(Throw("BaitFrost", -5f, 350f, out _), f => Assert.Equal("$animal_tetra", f.m_name));
    }

    // In the Black Forest the caught perch (chance 1) and the pike (0.5, never caught) take worms.
    [Fact]
    public void NeverCaughtFish_AreUncaughtWeightTimesLikelier()
    {
        // Three throws of ten give thirty fish, each throw using one of a stack of 3. The weights
        // are perch 1 and pike 0.5 × 20 = 10, so a pike has chance 10/11, about 27 of 30 expected.
        // The range 21 to 30 leaves room for chance.
        FishTrackerPlugin.FishPerChum.Value = 10;
        FishTrackerPlugin.UncaughtWeight.Value = 20f;
        List<Fish> fish = Throw("BaitWorm", -5f, 150f, out _, 3);
        fish.AddRange(Throw("BaitWorm", -5f, 150f, out _, 3));
        fish.AddRange(Throw("BaitWorm", -5f, 150f, out _, 3));
        Assert.InRange(fish.Count(f => f.m_name == "$animal_pike"), 21, 30);
    }

    [Fact]
    public void Levels_RiseByLevelUpChanceUpToMaxLevel()
    {
        // With LevelUpChance 1 every rise succeeds, so each fish stops at MaxLevel 3. With 0, each
        // fish stays at level 1.
        FishTrackerPlugin.LevelUpChance.Value = 1f;
        FishTrackerPlugin.MaxLevel.Value = 3;
        Assert.All(Throw("BaitWorm", -5f, 50f, out _), f => Assert.Equal(3, f.GetComponent<ItemDrop>().m_itemData.m_quality));
        FishTrackerPlugin.LevelUpChance.Value = 0f;
        Assert.All(Throw("BaitWorm", -5f, 50f, out _), f => Assert.Equal(1, f.GetComponent<ItemDrop>().m_itemData.m_quality));
    }

    [Fact]
    public void AnotherCharactersChum_IsLeftToTheGame()
    {
        // A Humanoid that is not the player: its chum use is printed as a plain use, spawns
        // nothing and keeps the stack at 1.
        Humanoid other = new GameObject("Other").AddComponent<Humanoid>();
        ItemDrop.ItemData chum = Host.Give(other, "Chum_BaitWorm", 1);
        Host.Stand(other, -5f, 50f);
        Assert.Contains("Other uses Worm Chum: nothing happens.", Shared.Said(() => Assert.Empty(Host.Use(other, chum))));
        Assert.Equal(1, chum.m_stack);
    }
}
