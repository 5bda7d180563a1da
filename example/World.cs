// The host's part of the start: what the mod loader and the game do around the plug-in.
// Loader loads a plug-in as the loader does; World makes a small world as the game does.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx;
using BepInEx.Bootstrap;
using TMPro;
using UnityEngine;

namespace MultiCraft.Example
{
    public static class Loader
    {
        private static GameObject manager;

        /// <summary>
        /// Registers the plug-in's PluginInfo by GUID, then adds it to the loader's game object
        /// (which wakes it). The loader's config folder is one of this machine's temp folder.
        /// </summary>
        public static T Load<T>() where T : BaseUnityPlugin
        {
            if (Paths.BepInExConfigPath == null)
            {
                Paths.BepInExConfigPath = Path.Combine(Path.GetTempPath(), "multicraft-host", "config", "BepInEx.cfg");
                Directory.CreateDirectory(Path.GetDirectoryName(Paths.BepInExConfigPath));
            }
            BepInPlugin metadata = typeof(T).GetCustomAttribute<BepInPlugin>();
            Chainloader.PluginInfos[metadata.GUID] = new PluginInfo { Metadata = metadata };
            if (manager == null) manager = new GameObject("BepInEx_Manager");
            return manager.AddComponent<T>();
        }

        /// <summary>Unloads every plug-in: each is destroyed (OnDestroy) and its PluginInfo dropped.</summary>
        public static void UnloadAll()
        {
            foreach (PluginInfo info in Chainloader.PluginInfos.Values) Object.Destroy(info.Instance);
            Chainloader.PluginInfos.Clear();
        }
    }

    public class World
    {
        public const long PlayerID = 1001;

        public Player Player;
        public CraftingStation Workbench;
        public InventoryGui Gui;
        public readonly Dictionary<string, ItemDrop> Items = new Dictionary<string, ItemDrop>();

        /// <summary>
        /// Loads a world (ZNetScene wakes), makes the local player and its workbench and the
        /// inventory window, whose crafting panel the plug-in extends. The player's Start runs in
        /// the first frame.
        /// </summary>
        public static World Create()
        {
            var world = new World();
            new GameObject("_GameMain", typeof(MessageHud), typeof(ObjectDB));
            new GameObject("_NetScene").AddComponent<ZNetScene>();
            world.Player = new GameObject("Player(Clone)").AddComponent<Player>();
            world.Player.SetPlayerID(PlayerID);
            world.Player.SetLocalPlayer();
            world.Workbench = new GameObject("piece_workbench(Clone)").AddComponent<CraftingStation>();
            world.Player.SetCraftingStation(world.Workbench);
            world.Gui = new GameObject("InventoryGUI").AddComponent<InventoryGui>();
            return world;
        }

        /// <summary>An item prefab (kept out of the scene, as prefabs are).</summary>
        public ItemDrop Item(string name, int maxStack = 50)
        {
            if (Items.TryGetValue(name, out ItemDrop known)) return known;
            var prefab = new GameObject(name);
            prefab.SetActive(false);
            ItemDrop item = prefab.AddComponent<ItemDrop>();
            item.m_itemData.m_shared.m_name = name;
            item.m_itemData.m_shared.m_maxStackSize = maxStack;
            return Items[name] = item;
        }

        public Recipe AddRecipe(string itemName, bool oneIngredient, params (string item, int amount)[] cost)
        {
            var recipe = new Recipe
            {
                name = "Recipe_" + itemName,
                m_item = Item(itemName, 1),
                m_requireOnlyOneIngredient = oneIngredient,
                m_resources = cost.Select(c => new Piece.Requirement { m_resItem = Item(c.item), m_amount = c.amount }).ToArray()
            };
            ObjectDB.instance.m_recipes.Add(recipe);
            return recipe;
        }

        /// <summary>Puts items in the player's inventory; the player then knows the material.</summary>
        public void Give(string name, int amount)
        {
            Player.GetInventory().AddItem(Item(name).gameObject, amount);
            Player.AddKnownItem(Item(name).m_itemData);
        }

        public int Count(string name) { return Player.GetInventory().CountItems(name); }

        public List<string> Messages { get { return MessageHud.instance.m_centerMessages; } }

        /// <summary>A named object anywhere below the inventory window.</summary>
        public Transform Find(string name) { return Find(Gui.transform, name); }

        public static Transform Find(Transform root, string name)
        {
            if (root.name == name) return root;
            for (int i = 0; i < root.childCount; i++)
            {
                Transform found = Find(root.GetChild(i), name);
                if (found != null) return found;
            }
            return null;
        }

        public string Label(string name) { return Find(name)?.GetComponent<TMP_Text>().text; }

        public bool Shown(string name) { return Find(name)?.gameObject.activeInHierarchy == true; }

        public void Click(string name) { Find(name).GetComponent<UnityEngine.UI.Button>().onClick.Invoke(); }

        public void ClickCraft() { Gui.m_craftButton.onClick.Invoke(); }

        /// <summary>Runs frames until the strip's STOP button is gone (the batch ended), at most the given count.</summary>
        public int RunUntilBatchEnds(int maxFrames = 500)
        {
            int frames = 0;
            do { Host.Frame(); frames++; } while (Shown("multicraft_stop") && frames < maxFrames);
            return frames;
        }

        public string Inventory()
        {
            return string.Join(", ", Player.GetInventory().GetAllItems().GroupBy(i => i.m_shared.m_name).Select(g => $"{g.Key} x{g.Sum(i => i.m_stack)}"));
        }
    }
}
