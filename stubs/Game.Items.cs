// Stand-in for the game's items and their databases (global namespace): item prefabs and their
// data, ObjectDB with its recipes, ZNetScene's prefab list, inventories and localization.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using UnityEngine;

public class ItemDrop : MonoBehaviour
{
    public ItemData m_itemData = new ItemData();

    public void SetQuality(int quality) => m_itemData.m_quality = quality;

    [Serializable]
    public class ItemData
    {
        // Shared by the prefab and every item made from it.
        public SharedData m_shared = new SharedData();
        public int m_stack = 1;
        public int m_quality = 1;

        // The game's own tooltip text: here the item's localized description. NoInlining keeps
        // the patches in force on the stand-ins' small methods, as on the game's larger ones.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetTooltip(ItemData item, int qualityLevel, bool crafting, float worldLevel, int stackOverride, bool compact)
        {
            return Localization.instance.Localize(item.m_shared.m_description);
        }

        public enum ItemType
        {
            None,
            Material
        }

        [Serializable]
        public class SharedData
        {
            public string m_name = "";
            public string m_description = "";
            public ItemType m_itemType;
            public string m_ammoType = "";
            public int m_maxStackSize = 1;
        }
    }
}

public class ObjectDB : MonoBehaviour
{
    public static ObjectDB instance;

    public List<GameObject> m_items = new List<GameObject>();
    public List<Recipe> m_recipes = new List<Recipe>();
    private readonly Dictionary<string, GameObject> m_itemByName = new Dictionary<string, GameObject>();

    private void Awake()
    {
        instance = this;
        UpdateRegisters();
    }

    // Takes the other database's items and recipes in place of its own.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CopyOtherDB(ObjectDB other)
    {
        m_items = new List<GameObject>(other.m_items);
        m_recipes = new List<Recipe>(other.m_recipes);
        UpdateRegisters();
    }

    public GameObject GetItemPrefab(string name) => m_itemByName.TryGetValue(name, out GameObject item) ? item : null;

    private void UpdateRegisters()
    {
        m_itemByName.Clear();
        foreach (GameObject item in m_items)
        {
            m_itemByName[item.name] = item;
        }
    }
}

public class Recipe : ScriptableObject
{
    public ItemDrop m_item;
    public int m_amount = 1;
    public bool m_enabled = true;
    public int m_minStationLevel = 1;
    public Piece.Requirement[] m_resources = new Piece.Requirement[0];
}

public class Piece : MonoBehaviour
{
    [Serializable]
    public class Requirement
    {
        public ItemDrop m_resItem;
        public int m_amount = 1;
        public bool m_recover = true;
    }
}

public class ZNetScene : MonoBehaviour
{
    public static ZNetScene instance;

    // The prefabs that can be spawned over the network.
    public List<GameObject> m_prefabs = new List<GameObject>();

    private void Awake()
    {
        instance = this;
    }
}

public class Inventory
{
    private readonly List<ItemDrop.ItemData> m_inventory = new List<ItemDrop.ItemData>();

    public void AddItem(ItemDrop.ItemData item) => m_inventory.Add(item);

    // One off the stack; an empty stack leaves the inventory.
    public void RemoveOneItem(ItemDrop.ItemData item)
    {
        if (--item.m_stack <= 0)
        {
            m_inventory.Remove(item);
        }
    }

    public int CountItems(string name) => m_inventory.Where(i => i.m_shared.m_name == name).Sum(i => i.m_stack);
}

public class Localization
{
    public static Localization instance;

    private readonly Dictionary<string, string> m_translations = new Dictionary<string, string>();

    public void AddWord(string key, string text) => m_translations[key] = text;

    // Each $token that the table knows is replaced; unknown tokens stay as written.
    public string Localize(string text)
    {
        return Regex.Replace(text, @"\$(\w+)", m => m_translations.TryGetValue(m.Groups[1].Value, out string word) ? word : m.Value);
    }
}
