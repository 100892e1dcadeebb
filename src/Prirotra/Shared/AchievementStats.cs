/*
 * Static helpers over the game's achievement data and player-profile stats. Find locates an
 * achievement by its ID, and StatsFor picks the profile stat block matching its difficulty. Keys
 * turns requirement lists into cached sets of stat names, and Has and CountDone test those names
 * against a stat dictionary. FishData combines them to tell which fish count as caught.
 */
using System.Collections.Generic;

namespace Prirotra.Shared;

// Reads achievement requirements and player stats.
internal static class AchievementStats
{
    // The achievement with this unique ID, or null.
    internal static Achievement Find(string id)
    {
        // Before the achievements manager exists this returns null, and FishData's Fisherman
        // property tries again on its next read.
        if (Achievements.m_instance == null)
        {
            return null;
        }

        foreach (AchievementList list in Achievements.m_instance.m_achievementLists)
        {
            foreach (Achievement achievement in list.m_achievements)
            {
                // The first achievement with a matching ID is returned.
                if (achievement != null && achievement.m_id == id)
                {
                    return achievement;
                }
            }
        }

        return null;
    }

    // The stats of the current player profile that go with this achievement's difficulty.
    internal static PlayerProfile.PlayerStats StatsFor(Achievement achievement)
    {
        PlayerProfile profile = Game.instance?.GetPlayerProfile();
        if (profile == null || achievement == null)
        {
            return null;
        }

        // The difficulty requirement is used as an index into the profile's stat blocks.
        return profile.m_playerStats[(int)achievement.m_difficultyRequirement];
    }

    // IDs of every requirement in the list. Cached per list, rebuilt when its count changes.
    internal static HashSet<string> Keys(List<Achievement.DictStatRequirement> triggers)
    {
        if (triggers == null)
        {
            // A null list gives a fresh empty set, so counts built on it are 0.
            return new HashSet<string>();
        }

        // Cached by list reference; only a change in the list's count triggers a rebuild.
        if (s_keys.TryGetValue(triggers, out KeyValuePair<int, HashSet<string>> cached)
            && cached.Key == triggers.Count)
        {
            return cached.Value;
        }

        HashSet<string> keys = new HashSet<string>();
        foreach (Achievement.DictStatRequirement d in triggers)
        {
            // The set drops duplicate stat names, so its count can be below the list's.
            keys.Add(d.m_stat);
        }

        s_keys[triggers] = new KeyValuePair<int, HashSet<string>>(triggers.Count, keys);
        return keys;
    }

    /// <summary>
    /// Same as above for enemy requirements, sharing s_keys since the cache key is the list object
    /// itself.
    /// </summary>
    internal static HashSet<string> Keys(List<Achievement.EnemyStatRequirement> triggers)
    {
        if (triggers == null)
        {
            return new HashSet<string>();
        }

        if (s_keys.TryGetValue(triggers, out KeyValuePair<int, HashSet<string>> cached)
            && cached.Key == triggers.Count)
        {
            return cached.Value;
        }

        HashSet<string> keys = new HashSet<string>();
        foreach (Achievement.EnemyStatRequirement e in triggers)
        {
            keys.Add(e.m_stat);
        }

        s_keys[triggers] = new KeyValuePair<int, HashSet<string>>(triggers.Count, keys);
        return keys;
    }

    // A requirement counts as done from 1.
    internal static bool Has(Dictionary<string, float> stats, string key)
    {
        // A value of 0.5 is not done; 1 or more is, and a missing key or null dictionary is not.
        return stats != null && stats.TryGetValue(key, out float count) && count >= 1f;
    }

    internal static int CountDone(HashSet<string> keys, Dictionary<string, float> stats)
    {
        int done = 0;
        foreach (string key in keys)
        {
            if (Has(stats, key))
            {
                done++;
            }
        }

        return done;
    }

    /// <summary>
    /// Maps each requirement list instance to its count at build time and the set of names built
    /// from it.
    /// </summary>
    private static readonly Dictionary<object, KeyValuePair<int, HashSet<string>>> s_keys
        = new Dictionary<object, KeyValuePair<int, HashSet<string>>>();
}
