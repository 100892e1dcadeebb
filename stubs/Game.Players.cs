// Stand-in for the game's characters, player profile, stats and achievements (global namespace):
// picking up and using items, messages, and the stats that the achievements read.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

public class Humanoid : MonoBehaviour
{
    protected readonly Inventory m_inventory = new Inventory();

    public Inventory GetInventory() => m_inventory;

    // An item goes into the inventory and leaves the world; anything else can't be picked up.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool Pickup(GameObject go)
    {
        ItemDrop item = go.GetComponent<ItemDrop>();
        // No check for a full inventory is made, so every item is taken, unlike the game, which
        // refuses an item that does not fit.
        if (item == null)
        {
            return false;
        }

        m_inventory.AddItem(item.m_itemData);
        (this as Player)?.m_knownMaterial.Add(item.m_itemData.m_shared.m_name);
        Destroy(go);
        return true;
    }

    // The game's own use of an item; for these items it has nothing to do.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UseItem(Inventory inventory, ItemDrop.ItemData item, bool fromInventoryGui)
    {
        Console.WriteLine($"{gameObject.name} uses {item.m_shared.m_name}: nothing happens.");
    }
}

public class Player : Humanoid
{
    public static Player m_localPlayer;
    private static long s_users;

    internal readonly HashSet<string> m_knownMaterial = new HashSet<string>();
    private readonly ZDOID m_zdoid = new ZDOID(++s_users);

    public ZDOID GetZDOID() => m_zdoid;

    public bool IsMaterialKnown(string name) => m_knownMaterial.Contains(name);

    public void Message(MessageHud.MessageType type, string msg) => Console.WriteLine($"[{type}] {msg}");
}

public class MessageHud
{
    public enum MessageType
    {
        Center
    }
}

public class Game
{
    public static Game instance;

    private readonly PlayerProfile m_playerProfile;

    public Game(PlayerProfile profile)
    {
        m_playerProfile = profile;
    }

    public PlayerProfile GetPlayerProfile() => m_playerProfile;

    public void IncrementPlayerStat(PlayerStatType stat, float amount)
    {
        foreach (PlayerProfile.PlayerStats stats in m_playerProfile.m_playerStats)
        {
            stats.m_stats[stat] = stats.m_stats.GetValueOrDefault(stat) + amount;
        }
    }
}

public enum PlayerStatType
{
    Fishing,
    FishQuality1,
    FishQuality2,
    FishQuality3,
    FishQuality4,
    FishQuality5,
    FishQuality6
}

public class PlayerProfile
{
    // One record per difficulty, indexed by its value; every record counts.
    public PlayerStats[] m_playerStats = Enum.GetValues<Achievement.Difficulty>().Select(_ => new PlayerStats()).ToArray();

    public void IncrementStatPickable(string name, float amount)
    {
        foreach (PlayerStats stats in m_playerStats)
        {
            stats.m_pickableStats[name] = stats.m_pickableStats.GetValueOrDefault(name) + amount;
        }
    }

    public class PlayerStats
    {
        public Dictionary<string, float> m_pickableStats = new Dictionary<string, float>();
        public Dictionary<PlayerStatType, float> m_stats = new Dictionary<PlayerStatType, float>();
    }
}

public class Achievements
{
    public static Achievements m_instance;

    public List<AchievementList> m_achievementLists = new List<AchievementList>();
}

public class AchievementList
{
    public List<Achievement> m_achievements = new List<Achievement>();
}

public class Achievement
{
    public string m_id;
    public string m_name;
    public Difficulty m_difficultyRequirement;
    public List<DictStatRequirement> m_pickableTriggers = new List<DictStatRequirement>();

    public enum Difficulty
    {
        Normal,
        Hard
    }

    public class DictStatRequirement
    {
        public string m_stat;
    }

    public class EnemyStatRequirement
    {
        public string m_stat;
    }
}
