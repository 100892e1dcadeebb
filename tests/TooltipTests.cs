using Example;
using FishTracker;
using Xunit;

namespace Tests;

public class TooltipTests
{
    public TooltipTests()
    {
        Shared.Load();
        Host.NewGame();
        FishTrackerPlugin.TooltipHints.Value = true;
        FishTrackerPlugin.HideUnknownFish.Value = false;
    }

    // Job 2: an uncaught fish gets the hint, a caught one does not; both show Fisherman's progress.
    [Fact]
    public void FishTooltip_HintsUncaughtFishAndShowsFishermanProgress()
    {
        string pike = Host.Tooltip(Host.Pike);
        string perch = Host.Tooltip(Host.Perch);

        Assert.StartsWith("A Pike.", pike);
        Assert.Contains("You haven't caught this fish yet.", pike);
        Assert.Contains("Fisherman: 1 / 3", pike);
        Assert.DoesNotContain("You haven't caught", perch);
        Assert.Contains("Fisherman: 1 / 3", perch);

        FishTrackerPlugin.TooltipHints.Value = false;
        Assert.Equal("A Pike.", Host.Tooltip(Host.Pike));
    }

    // Job 3: the fish that take a bait, caught ones plain and the others coloured; other items
    // stay unchanged.
    [Fact]
    public void BaitTooltip_ListsTheFishThatBite()
    {
        Assert.Equal("A Worm Fishing Bait.\n\nFish that bite:\n  Perch\n  <color=#ffb347>Pike (not caught yet)</color>", Host.Tooltip(Host.Worm));
        Assert.EndsWith("Fish that bite:\n  <color=#ffb347>Tetra (not caught yet)</color>", Host.Tooltip(Host.Frost));
        Assert.Equal("A Wood.", Host.Tooltip(Host.Wood));
    }

    // HideUnknownFish hides only a fish neither caught nor known as a material.
    [Fact]
    public void HideUnknownFish_ShowsCaughtOrKnownFishByName()
    {
        FishTrackerPlugin.HideUnknownFish.Value = true;
        Assert.EndsWith("\n  Perch\n  <color=#ffb347>??? (not caught yet)</color>", Host.Tooltip(Host.Worm));

        Host.Player.Pickup(UnityEngine.Object.Instantiate(Host.Pike, UnityEngine.Vector3.zero, default));
        Assert.EndsWith("\n  Perch\n  <color=#ffb347>Pike (not caught yet)</color>", Host.Tooltip(Host.Worm));
    }

    // Progress counts the achievement's own triggers at 1 or more, in the record of its difficulty.
    [Fact]
    public void FishermanProgress_CountsTriggersDoneInTheRecordOfItsDifficulty()
    {
        Achievement fisherman = Achievements.m_instance.m_achievementLists[0].m_achievements[0];
        PlayerProfile.PlayerStats[] records = Game.instance.GetPlayerProfile().m_playerStats;
        records[0].m_pickableStats["$animal_pike"] = 0.5f;
        records[0].m_pickableStats["$item_wood"] = 3f;
        records[(int)Achievement.Difficulty.Hard].m_pickableStats["$animal_pike"] = 1f;
        Assert.Contains("Fisherman: 1 / 3", Host.Tooltip(Host.Perch));
        Assert.Contains("You haven't caught", Host.Tooltip(Host.Pike));

        fisherman.m_difficultyRequirement = Achievement.Difficulty.Hard;
        try
        {
            Assert.Contains("Fisherman: 2 / 3", Host.Tooltip(Host.Pike));
            Assert.DoesNotContain("You haven't caught", Host.Tooltip(Host.Pike));
        }
        finally
        {
            fisherman.m_difficultyRequirement = Achievement.Difficulty.Normal;
        }
    }
}
