/*
 * Checks the fishing indicator and the counting of hand catches through Host. Each test starts a
 * new game with both settings on, casts floats at points and hooks the pike prefab at a chosen
 * level. Indicator checks read the label text, where null means it is hidden. Count checks read
 * the local profile's first stats record.
 */
using System.Collections.Generic;
using Example;
using FishTracker;
using UnityEngine;
using Xunit;

namespace Tests;

public class FishingTests
{
    public FishingTests()
    {
        Shared.Load();
        Host.NewGame();
        FishTrackerPlugin.FishingIndicator.Value = true;
        FishTrackerPlugin.HandCatchCounts.Value = true;
    }

    /// <summary>
    /// Record 0 is the one every count check here reads.
    /// </summary>
    private static PlayerProfile.PlayerStats Stats => Game.instance.GetPlayerProfile().m_playerStats[0];

    /// <summary>
    /// Hooks a pike on the given float at the given level and returns the hooked fish.
    /// </summary>
    private static Fish Hook(FishingFloat cast, int level) => Host.Hook(cast, Host.Pike, level);

    // Job 6: the label follows the local player's float in the water.
    [Fact]
    public void Indicator_SaysWhenToReelIn()
    {
        FishingFloat cast = Host.Cast(Host.Player, 10f, 50f);
        Assert.Equal("Wait for a bite", Host.Indicator(0.1f));
        cast.Nibble(Host.Pike.GetComponent<Fish>());
        Assert.Equal("Bite! Reel in to hook it", Host.Indicator(0.45f));
        Assert.Equal("Wait for a bite", Host.Indicator(0.1f));
        Fish fish = Hook(cast, 1);
        Assert.Equal("Reel in", Host.Indicator(0.1f));
        // Once the fish is fighting, the label changes from Reel in to the wait text; turning the
        // setting off hides it entirely.
        fish.Fight(1f);
        Assert.Equal("Fish is fighting, wait", Host.Indicator(0.1f));
        FishTrackerPlugin.FishingIndicator.Value = false;
        Assert.Null(Host.Indicator(0.1f));
    }

    // Hidden for another player's float and for a float out of the water.
    [Fact]
    public void Indicator_IsHiddenWithoutTheLocalPlayersFloatInWater()
    {
        // Keeps the previous player; after the new game, that player's float is not the local
        // player's.
        Player other = Host.Player;
        Host.NewGame();
        Host.Cast(other, 10f, 50f);
        Assert.Null(Host.Indicator(0.1f));
        // At x = -10 the local float is out of the water, so the label stays hidden.
        Host.Cast(Host.Player, -10f, 50f);
        Assert.Null(Host.Indicator(0.1f));
    }

    // Job 7: a hooked fish picked up by hand counts its stat, Fishing and its level's FishQuality.
    [Fact]
    public void HandCatch_CountsAHookedFish()
    {
        Assert.True(Host.Player.Pickup(Hook(Host.Cast(Host.Player, 10f, 50f), 3).gameObject));
        Assert.Equal(1f, Stats.m_pickableStats["$animal_pike"]);
        Assert.Equal(new Dictionary<PlayerStatType, float> { [PlayerStatType.Fishing] = 1f, [PlayerStatType.FishQuality3] = 1f }, Stats.m_stats);

        // A level-7 fish raises Fishing to 2 but adds no FishQuality entry, so only level 3 is
        // counted under FishQuality3.
        Assert.True(Host.Player.Pickup(Hook(Host.Cast(Host.Player, 10f, 50f), 7).gameObject));
        Assert.Equal(new Dictionary<PlayerStatType, float> { [PlayerStatType.Fishing] = 2f, [PlayerStatType.FishQuality3] = 1f }, Stats.m_stats);
    }

    // A rod catch counts once; a failed pickup, a loose fish, another character or the setting
    // off count nothing.
    [Fact]
    public void HandCatch_CountsNothingExtra()
    {
        FishingFloat cast = Host.Cast(Host.Player, 10f, 50f);
        // A rod catch counts once in both stats, and every check below must leave those counts at
        // 1.
        cast.Catch(Hook(cast, 1));
        Assert.Equal(1f, Stats.m_pickableStats["$animal_pike"]);
        Assert.Equal(1f, Stats.m_stats[PlayerStatType.Fishing]);

        // A fish object without an item fails pickup. A loose copy of the pike, a pickup by
        // another Humanoid and a pickup with the setting off each succeed, yet count nothing.
        Assert.False(Host.Player.Pickup(Host.Hook(Host.Cast(Host.Player, 10f, 50f), new GameObject("NoItem", typeof(Fish)), 1).gameObject));
        Assert.True(Host.Player.Pickup(Object.Instantiate(Host.Pike, Vector3.zero, default)));
        Assert.True(new GameObject("Other").AddComponent<Humanoid>().Pickup(Hook(Host.Cast(Host.Player, 10f, 50f), 1).gameObject));
        FishTrackerPlugin.HandCatchCounts.Value = false;
        Assert.True(Host.Player.Pickup(Hook(Host.Cast(Host.Player, 10f, 50f), 1).gameObject));
        Assert.Equal(1f, Stats.m_pickableStats["$animal_pike"]);
        Assert.Equal(1f, Stats.m_stats[PlayerStatType.Fishing]);
    }
}
