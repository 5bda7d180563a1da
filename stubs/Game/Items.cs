// Stand-in for the game's items, recipes and inventories: ItemDrop with its ItemData and
// SharedData, Piece with its Requirement, Recipe, ObjectDB and Inventory (counting by item
// name, stacking, empty slots, adding and removing items).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ItemDrop : MonoBehaviour
{
    public ItemData m_itemData = new ItemData();

    public class ItemData
    {
        public SharedData m_shared = new SharedData();
        public int m_stack = 1;
        public int m_quality = 1;
        public float m_durability = 100f;

        public float GetMaxDurability() { return m_shared.m_maxDurability; }

        public ItemData Clone() { return (ItemData)MemberwiseClone(); }
    }

    public class SharedData
    {
        public string m_name = "";
        public int m_maxStackSize = 1;
        public int m_maxQuality = 1;
        public bool m_useDurability;
        public float m_maxDurability = 100f;
    }
}

public class Piece : MonoBehaviour
{
    /// <summary>Kept in the network object's data under "creator", as the plug-in reads it.</summary>
    public void SetCreator(long uid)
    {
        GetComponentInParent<ZNetView>().GetZDO().Set("creator".GetStableHashCode(), uid);
    }

    public long GetCreator()
    {
        ZNetView nview = GetComponentInParent<ZNetView>();
        return nview == null ? 0L : nview.GetZDO().GetLong("creator".GetStableHashCode(), 0L);
    }

    public bool IsPlacedByPlayer() { return GetCreator() != 0L; }

    public class Requirement
    {
        public ItemDrop m_resItem;
        public int m_amount = 1;
        public int m_amountPerLevel = 1;

        /// <summary>The cost at a quality level: m_amount to craft (level 1), m_amountPerLevel a level to upgrade.</summary>
        public int GetAmount(int qualityLevel)
        {
            return qualityLevel <= 1 ? m_amount : (qualityLevel - 1) * m_amountPerLevel;
        }
    }
}

public class Recipe : ScriptableObject
{
    public ItemDrop m_item;
    public int m_amount = 1;
    public bool m_requireOnlyOneIngredient;
    public Piece.Requirement[] m_resources = new Piece.Requirement[0];
}

/// <summary>The game's recipe database; every recipe in it is offered on the crafting panel.</summary>
public class ObjectDB : MonoBehaviour
{
    public static ObjectDB instance;
    public List<Recipe> m_recipes = new List<Recipe>();

    private void Awake() { instance = this; }
}

public class Inventory
{
    private readonly List<ItemDrop.ItemData> m_inventory = new List<ItemDrop.ItemData>();
    private readonly int m_width;
    private readonly int m_height;

    public Inventory(string name, int w, int h)
    {
        m_width = w;
        m_height = h;
    }

    public List<ItemDrop.ItemData> GetAllItems() { return m_inventory; }

    public int CountItems(string name, int quality = -1, bool matchWorldLevel = true)
    {
        return m_inventory.Where(i => i.m_shared.m_name == name && (quality < 0 || i.m_quality == quality)).Sum(i => i.m_stack);
    }

    public bool HaveEmptySlot() { return m_inventory.Count < m_width * m_height; }

    /// <summary>Fills stacks of the same item first, then empty slots; adds nothing when it does not all fit.</summary>
    public bool AddItem(GameObject prefab, int amount)
    {
        ItemDrop.ItemData data = prefab.GetComponent<ItemDrop>().m_itemData;
        int max = data.m_shared.m_maxStackSize;
        List<ItemDrop.ItemData> stacks = m_inventory.Where(i => i.m_shared.m_name == data.m_shared.m_name && i.m_stack < max).ToList();
        int room = stacks.Sum(i => max - i.m_stack) + (m_width * m_height - m_inventory.Count) * max;
        if (amount > room) return false;
        foreach (ItemDrop.ItemData stack in stacks)
        {
            int put = System.Math.Min(amount, max - stack.m_stack);
            stack.m_stack += put;
            amount -= put;
        }
        while (amount > 0)
        {
            ItemDrop.ItemData item = data.Clone();
            item.m_stack = System.Math.Min(amount, max);
            amount -= item.m_stack;
            m_inventory.Add(item);
        }
        return true;
    }

    public void RemoveItem(string name, int amount)
    {
        foreach (ItemDrop.ItemData item in m_inventory.Where(i => i.m_shared.m_name == name).ToList())
        {
            int take = System.Math.Min(amount, item.m_stack);
            item.m_stack -= take;
            amount -= take;
            if (item.m_stack == 0) m_inventory.Remove(item);
            if (amount == 0) return;
        }
    }

    public void GetWornItems(List<ItemDrop.ItemData> worn)
    {
        worn.AddRange(m_inventory.Where(i => i.m_shared.m_useDurability && i.m_durability < i.GetMaxDurability()));
    }
}
