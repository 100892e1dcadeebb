using System.Collections.Generic;
using System.Linq;
using FishTracker;
using TMPro;
using UnityEngine;

namespace Example;

// The host's part: what the mod loader and the game do around the plugin.
public static class Host
{
    public static GameObject Worm;
    public static GameObject Frost;
    public static GameObject Wood;
    public static GameObject Perch;
    public static GameObject Pike;
    public static GameObject Tetra;
    public static Player Player;

    // As the loader does: a GameObject with the plugin added, whose Awake then runs.
    public static GameObject LoadPlugin()
    {
        GameObject loader = new GameObject("BepInEx_Manager");
        loader.AddComponent<FishTrackerPlugin>();
        return loader;
    }

    // The game's data as it loads: words, items, fish, ObjectDB and the Fisherman achievement.
    public static void BuildWorld()
    {
        Localization.instance = new Localization();
        Localization.instance.AddWord("achievement_grindfish", "Fisherman");
        Worm = Item("BaitWorm", "bait_worm", "Worm Fishing Bait");
        Frost = Item("BaitFrost", "bait_frost", "Frost Bait");
        Wood = Item("Wood", "wood", "Wood");
        Perch = Fish("Fish1", "perch", "Perch", (Worm, 1f));
        Pike = Fish("Fish2", "pike", "Pike", (Worm, 0.5f));
        Tetra = Fish("Fish4_cave", "tetra", "Tetra", (Frost, 1f));
        List<GameObject> items = new List<GameObject> { Worm, Frost, Wood, Perch, Pike, Tetra };

        // The world: dry land below x = 0, then a lake 1 m deep, 2 m deep from x = 6 on; the
        // biome changes every 100 m along z.
        ZoneSystem.instance = new ZoneSystem(p => p.x < 0f ? 32f : p.x < 6f ? 29f : 28f);
        WorldGenerator.instance = new WorldGenerator(p => p.z < 100f ? Heightmap.Biome.Meadows
            : p.z < 200f ? Heightmap.Biome.BlackForest : p.z < 300f ? Heightmap.Biome.Mountain : Heightmap.Biome.DeepNorth);
        new GameObject("Spawners").AddComponent<SpawnSystemList>().m_spawners.AddRange(new[]
        {
            Spawn(Perch, Heightmap.Biome.Meadows | Heightmap.Biome.BlackForest, true),
            Spawn(Pike, Heightmap.Biome.BlackForest, true),
            Spawn(Pike, Heightmap.Biome.Meadows, false),
            Spawn(Tetra, Heightmap.Biome.Mountain, true)
        });

        GameObject db = new GameObject("ObjectDB");
        db.SetActive(false);
        db.AddComponent<ObjectDB>().m_items.AddRange(items);
        db.SetActive(true);
        GameObject scene = new GameObject("ZNetScene");
        scene.SetActive(false);
        scene.AddComponent<ZNetScene>().m_prefabs.AddRange(items);
        scene.SetActive(true);

        Achievement fisherman = new Achievement { m_id = "GrindFish", m_name = "$achievement_grindfish" };
        fisherman.m_pickableTriggers.AddRange(items.Select(i => i.GetComponent<Fish>()).Where(f => f != null)
            .Select(f => new Achievement.DictStatRequirement { m_stat = f.m_name }));
        new GameObject("Hud").AddComponent<Hud>();
        Achievements.m_instance = new Achievements();
        Achievements.m_instance.m_achievementLists.Add(new AchievementList { m_achievements = { fisherman } });
        NewGame();
    }

    // A game with a new profile, where the perch is already caught, and a new local player.
    public static void NewGame()
    {
        Game.instance = new Game(new PlayerProfile());
        Game.instance.GetPlayerProfile().IncrementStatPickable("$animal_perch", 1f);
        Player = new GameObject("Player").AddComponent<Player>();
        Player.m_localPlayer = Player;
    }

    // The tooltip as the game asks for it.
    public static string Tooltip(GameObject item)
    {
        return ItemDrop.ItemData.GetTooltip(item.GetComponent<ItemDrop>().m_itemData, 1, false, 0f, -1, false);
    }

    // Puts a stack of an ObjectDB item into the inventory.
    public static ItemDrop.ItemData Give(Humanoid to, string prefab, int stack)
    {
        ItemDrop.ItemData item = new ItemDrop.ItemData { m_shared = ObjectDB.instance.GetItemPrefab(prefab).GetComponent<ItemDrop>().m_itemData.m_shared, m_stack = stack };
        to.GetInventory().AddItem(item);
        return item;
    }

    // Stands on the ground at x, z, facing along +x.
    public static void Stand(Humanoid who, float x, float z)
    {
        who.transform.position = new Vector3(x, ZoneSystem.instance.GetGroundHeight(new Vector3(x, 0f, z)), z);
        who.transform.forward = new Vector3(1f, 0f, 0f);
    }

    // Uses the item as the game's inventory does, giving the fish that this spawned.
    public static List<Fish> Use(Humanoid user, ItemDrop.ItemData item)
    {
        Fish[] before = Resources.FindObjectsOfTypeAll<Fish>();
        user.UseItem(user.GetInventory(), item, true);
        return Resources.FindObjectsOfTypeAll<Fish>().Except(before).ToList();
    }

    // The owner's rod casts a float that lands at x, z: on the water, or on higher ground.
    public static FishingFloat Cast(Player owner, float x, float z)
    {
        FishingFloat cast = new GameObject("FishingFloat", typeof(ZNetView), typeof(FishingFloat)).GetComponent<FishingFloat>();
        float ground = ZoneSystem.instance.GetGroundHeight(new Vector3(x, 0f, z));
        cast.Setup(owner, new Vector3(x, Mathf.Max(ground, ZoneSystem.instance.m_waterLevel), z));
        return cast;
    }

    // A fish of that prefab and level, hooked on the float.
    public static Fish Hook(FishingFloat cast, GameObject prefab, int level)
    {
        Fish fish = Object.Instantiate(prefab, cast.transform.position, Quaternion.Euler(0f, 0f, 0f)).GetComponent<Fish>();
        fish.GetComponent<ItemDrop>()?.SetQuality(level);
        cast.Hook(fish);
        return fish;
    }

    // A frame, then the fishing indicator's text, or null while it is hidden.
    public static string Indicator(float seconds)
    {
        Frame.Step(seconds);
        TMP_Text label = Resources.FindObjectsOfTypeAll<TMP_Text>().Single(t => t.gameObject.name == "FishTracker_FishingIndicator");
        return label.gameObject.activeSelf ? label.text : null;
    }

    private static SpawnSystem.SpawnData Spawn(GameObject prefab, Heightmap.Biome biome, bool enabled)
    {
        return new SpawnSystem.SpawnData { m_prefab = prefab, m_biome = biome, m_enabled = enabled };
    }

    private static GameObject Item(string prefab, string token, string text)
    {
        Localization.instance.AddWord("item_" + token, text);
        GameObject go = new GameObject(prefab);
        ItemDrop.ItemData.SharedData shared = go.AddComponent<ItemDrop>().m_itemData.m_shared;
        shared.m_name = "$item_" + token;
        shared.m_description = "A " + text + ".";
        return go;
    }

    private static GameObject Fish(string prefab, string token, string text, params (GameObject bait, float chance)[] baits)
    {
        GameObject go = Item(prefab, token, text);
        Fish fish = go.AddComponent<Fish>();
        fish.m_name = "$animal_" + token;
        Localization.instance.AddWord("animal_" + token, text);
        fish.m_baits.AddRange(baits.Select(b => new Fish.BaitSetting { m_bait = b.bait.GetComponent<ItemDrop>(), m_chance = b.chance }));
        return go;
    }
}
