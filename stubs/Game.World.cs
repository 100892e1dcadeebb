// Stand-in for the game's world (global namespace): terrain, water and biomes as the host gives
// them, the spawn lists, network objects, fishing floats and fish, and the HUD.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WorldGenerator
{
    public static WorldGenerator instance;

    private readonly Func<Vector3, Heightmap.Biome> m_biomeAt;

    public WorldGenerator(Func<Vector3, Heightmap.Biome> biomeAt)
    {
        m_biomeAt = biomeAt;
    }

    public Heightmap.Biome GetBiome(Vector3 point) => m_biomeAt(point);
}

public class ZoneSystem
{
    public static ZoneSystem instance;

    public float m_waterLevel = 30f;
    private readonly Func<Vector3, float> m_groundAt;

    public ZoneSystem(Func<Vector3, float> groundAt)
    {
        m_groundAt = groundAt;
    }

    public float GetGroundHeight(Vector3 point) => m_groundAt(point);
}

public class Heightmap
{
    [Flags]
    public enum Biome
    {
        None = 0,
        Meadows = 1,
        BlackForest = 2,
        Mountain = 4,
        DeepNorth = 8
    }
}

public enum LiquidType
{
    Water
}

public static class Floating
{
    // The water's surface height at a point.
    public static float GetLiquidLevel(Vector3 point, float waveFactor, LiquidType type) => ZoneSystem.instance.m_waterLevel;
}

public class SpawnSystemList : MonoBehaviour
{
    public List<SpawnSystem.SpawnData> m_spawners = new List<SpawnSystem.SpawnData>();
}

public class SpawnSystem
{
    public class SpawnData
    {
        public GameObject m_prefab;
        public bool m_enabled = true;
        public Heightmap.Biome m_biome;
    }
}

public class ZNetView : MonoBehaviour
{
    private readonly ZDO m_zdo = new ZDO();

    public bool IsValid() => m_zdo != null;

    public ZDO GetZDO() => m_zdo;
}

public class ZDO
{
    private readonly Dictionary<int, long> m_longs = new Dictionary<int, long>();

    public void Set(int hash, long value) => m_longs[hash] = value;

    public long GetLong(int hash, long defaultValue) => m_longs.TryGetValue(hash, out long value) ? value : defaultValue;
}

public readonly struct ZDOID
{
    public ZDOID(long userID)
    {
        UserID = userID;
    }

    public long UserID { get; }
}

public static class ZDOVars
{
    // Key of the rod owner's user ID in a float's ZDO.
    public static readonly int s_rodOwner = 1;
}

// A rod's float: cast by its owner, nibbled, then holding the hooked fish until the rod lands it.
public class FishingFloat : MonoBehaviour
{
    private static readonly List<FishingFloat> s_instances = new List<FishingFloat>();

    private ZNetView m_nview;
    private Fish m_nibbler;
    private float m_nibbleTime;
    private Fish m_catch;
    private Humanoid m_owner;

    public static List<FishingFloat> GetAllInstances() => s_instances;

    public static FishingFloat FindFloat(Fish fish) => s_instances.Find(f => f.m_catch == fish);

    // The cast: the float holds its owner's user ID and lies where it landed.
    public void Setup(Player owner, Vector3 point)
    {
        m_owner = owner;
        m_nview.GetZDO().Set(ZDOVars.s_rodOwner, owner.GetZDOID().UserID);
        transform.position = point;
    }

    public bool IsInWater() => transform.position.y <= Floating.GetLiquidLevel(transform.position, 1f, LiquidType.Water);

    public void Nibble(Fish fish)
    {
        m_nibbler = fish;
        m_nibbleTime = Time.time;
    }

    public void Hook(Fish fish)
    {
        m_nibbler = null;
        m_catch = fish;
    }

    public Fish GetCatch() => m_catch;

    // The rod lands the fish: the game counts it as caught and the owner picks it up.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Catch(Fish fish)
    {
        Game.instance.GetPlayerProfile().IncrementStatPickable(fish.GetHoverName(), 1f);
        Game.instance.IncrementPlayerStat(PlayerStatType.Fishing, 1f);
        m_owner.Pickup(fish.gameObject);
        Destroy(gameObject);
    }

    private void Awake()
    {
        m_nview = GetComponent<ZNetView>();
        s_instances.Add(this);
    }

    private void OnDestroy() => s_instances.Remove(this);
}

public class Fish : MonoBehaviour
{
    public string m_name = "";
    public List<BaitSetting> m_baits = new List<BaitSetting>();
    private float m_fightUntil;

    public string GetHoverName() => m_name;

    // A hooked fish fights for a while, then calms down.
    public void Fight(float seconds) => m_fightUntil = Time.time + seconds;

    public bool IsEscaping() => Time.time < m_fightUntil;

    [Serializable]
    public class BaitSetting
    {
        public ItemDrop m_bait;
        public float m_chance;
    }
}

public class Hud : MonoBehaviour
{
    public Image m_crosshair;
    public TMP_Text m_hoverName;

    private void Awake()
    {
        m_crosshair = new GameObject("crosshair", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        m_crosshair.transform.SetParent(transform, false);
        m_hoverName = new GameObject("hover_name", typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TMP_Text>();
        m_hoverName.transform.SetParent(transform, false);
    }

    // The game's per-frame HUD work; the stand-in draws nothing.
    private void Update()
    {
    }
}
