/*
 * Tests which containers the plugin finds and counts. The helpers build a chest the way the game
 * spawns one: a network object, then a Piece, then the Container. A vehicle gets its container as
 * a child object. The cases cover the range search around the crafting station, the list the
 * plugin remembers (read through the private static ContainerBufferList), the per-type settings,
 * and the exclusion of warded, in-use and other players' private chests.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MultiCraft.Example;
using UnityEngine;
using Xunit;

namespace MultiCraft.Tests
{
    public class ContainerTests : PluginTest
    {
        /// <summary>
        /// A player ID other than World.PlayerID, used as creator or owner of objects the local
        /// player does not hold.
        /// </summary>
        private const long Other = 2002;

        /// <summary>A placed chest as the game spawns one: network object, piece, then the container.</summary>
        private Container Chest(string name, Vector3 at, long creator = World.PlayerID, long owner = World.PlayerID, Transform parent = null)
        {
            // The game object's name drops the leading $ and adds (Clone), while m_name keeps the
            // token: "$piece_chestwood" gives "piece_chestwood(Clone)".
            var go = new GameObject(name.TrimStart('$') + "(Clone)");
            go.transform.SetParent(parent);
            go.transform.position = at;
            // Only a chest without a parent gets its own ZNetView. A vehicle's chest finds the
            // vehicle's ZNetView through GetComponentInParent in Container.Awake.
            if (parent == null) go.AddComponent<ZNetView>().GetZDO().SetOwner(owner);
            Piece piece = go.AddComponent<Piece>();
            // Passing 0 skips SetCreator, as for a chest the player did not build.
            if (creator != 0) piece.SetCreator(creator);
            // The Container is added last because its Awake runs inside AddComponent and looks up
            // the ZNetView and Piece. Without a ZNetView it leaves the inventory null, which the
            // ?. below tolerates.
            Container chest = go.AddComponent<Container>();
            chest.m_name = name;
            // Each chest with an inventory holds 10 Wood.
            chest.GetInventory()?.AddItem(World.Item("Wood").gameObject, 10);
            return chest;
        }

        /// <summary>A ship or a cart: the container is a child of the vehicle's network object.</summary>
        private Container Vehicle<T>(string name, string chest, Vector3 at) where T : Component
        {
            var vehicle = new GameObject(name + "(Clone)");
            vehicle.transform.position = at;
            vehicle.AddComponent<ZNetView>().GetZDO().SetOwner(World.PlayerID);
            T part = vehicle.AddComponent<T>();
            Container container = Chest(chest, at, parent: vehicle.transform);
            // Only a cart sets m_wagon. For a ship the as-cast gives null.
            container.m_wagon = part as Vagon;
            return container;
        }

        /// <summary>
        /// Names of the containers the plugin finds within range of center, in the order it returns
        /// them.
        /// </summary>
        private List<string> Counted(Vector3 center, float range = 10f)
        {
            return MultiCraftPlugin.GetNearbyContainers(center, range).Select(c => c.m_name).ToList();
        }

        [Fact]
        public void ContainersInRangeOfTheStationAddToMaximumAndLabels()
        {
            MultiCraftPlugin.ShowIconRequirement.Value = true;
            MultiCraftPlugin.AlternateRange.Value = 10f;
            World.AddRecipe("Club", false, ("Wood", 5));
            World.Give("Wood", 5);
            World.Workbench.transform.position = new Vector3(50, 0, 0);
            Container near = Chest("$piece_chestwood", new Vector3(55, 0, 0));
            Chest("$piece_chest", new Vector3(61, 0, 0));
            Chest("$piece_chestwood", new Vector3(5, 0, 0));
            OpenCraftTab();
            // With the workbench at x=50 and range 10, only the chest at 55 (5 away) counts; the
            // one at 61 is 11 away. The 5 carried Wood plus its 10 make 15, which is three Clubs
            // at 5 Wood each.
            Assert.Equal("3", Maximum);
            Assert.Equal("5/15", World.Label("res_amount"));

            Object.Destroy(near.gameObject);
            World.Player.SetCraftingStation(null);
            World.Gui.Show(null, 1);
            Host.Frames(2);
            // Once the near chest is destroyed and the tab is shown with no station, the totals
            // stay 3 and 5/15, so one remaining 10-Wood chest is counted. The checks below show
            // the destroyed chest is no longer found around x=50.
            Assert.Equal("3", Maximum);
            Assert.Equal("5/15", World.Label("res_amount"));
            Assert.Single(Counted(new Vector3(5, 0, 0)));
            Assert.Empty(Counted(new Vector3(50, 0, 0)));
        }

        [Fact]
        public void OnlyNamedOrBuiltContainersWithInventoryAndNetworkObjectAreRememberedUntilDestroyed()
        {
            Container named = Chest("$piece_chestwood", Vector3.zero, creator: 0);
            Chest("$Container", Vector3.zero, creator: 0);
            Chest("$loot_chest", Vector3.zero, creator: 0);
            Chest("$built_chest", Vector3.zero);
            new GameObject("piece_chest(Clone)").AddComponent<Container>();
            // The field is private, so it is read by reflection. The same list object is checked
            // after the destroy, so removal happens in place.
            var remembered = (List<Container>)typeof(MultiCraftPlugin).GetField("ContainerBufferList", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // Expected: the wood chest and the $Container one, though unbuilt, and the one with a
            // creator. $loot_chest has neither, and the bare Container has no ZNetView and so no
            // inventory.
            Assert.Equal(new[] { "$piece_chestwood", "$Container", "$built_chest" }, remembered.Select(c => c.m_name));
            Object.Destroy(named.gameObject);
            Assert.Equal(new[] { "$Container", "$built_chest" }, remembered.Select(c => c.m_name));
        }
    
        [Fact]
        public void TypeSettingsChooseWhichContainersCount()
        {
            // One frame first, so behaviours already created get Start before the containers
            // exist.
            Host.Frame();
            Vehicle<Ship>("VikingShip", "$ship", Vector3.zero);
            Vehicle<Vagon>("Cart", "$cart", Vector3.zero);
            foreach (string type in new[] { "$piece_chestwood", "$piece_chest", "$piece_chestblackmetal", "$piece_chestprivate", "$piece_yuleklapp", "piece_chest_drawer", "$piece_unknown" })
            {
                Chest(type, Vector3.zero);
            }
            // By default ships, carts, and wood, reinforced and black-metal chests count. Private,
            // yuleklapp and drawer chests do not, nor $piece_unknown.
            Assert.Equal(new[] { "$ship", "$cart", "$piece_chestwood", "$piece_chest", "$piece_chestblackmetal" }, Counted(Vector3.zero));

            foreach (var setting in new[] { MultiCraftPlugin.AllowContainers_Ship, MultiCraftPlugin.AllowContainers_Wagon, MultiCraftPlugin.AllowContainers_Wood, MultiCraftPlugin.AllowContainers_Reinforced, MultiCraftPlugin.AllowContainers_BlackMetal, MultiCraftPlugin.AllowContainers_Personal, MultiCraftPlugin.AllowContainers_Yuleklapp, MultiCraftPlugin.AllowContainers_ItemDrawer })
            {
                setting.Value = !setting.Value;
            }
            // Flipping every type setting inverts the set: the three types that were off now count
            // and the five that were on drop out. $piece_unknown has no setting and stays out.
            Assert.Equal(new[] { "$piece_chestprivate", "$piece_yuleklapp", "piece_chest_drawer" }, Counted(Vector3.zero));
        }

        [Fact]
        public void WardsContainersInUseAndPrivateChestsOfOthersAreLeftOut()
        {
            Host.Frame();
            var ward = new GameObject("guard_stone(Clone)");
            ward.transform.position = new Vector3(100, 0, 0);
            ward.AddComponent<ZNetView>();
            ward.AddComponent<Piece>().SetCreator(Other);
            ward.AddComponent<PrivateArea>();
            Chest("$piece_chestwood", new Vector3(100, 0, 0));
            Chest("$piece_chestwood", new Vector3(200, 0, 0), owner: Other).SetInUse(true);
            Chest("$piece_chestwood", new Vector3(200, 0, 0)).SetInUse(true);
            Chest("$piece_chestwood", new Vector3(300, 0, 0), creator: Other).m_privacy = Container.PrivacySetting.Private;
            Chest("$piece_chestwood", new Vector3(300, 0, 0)).m_privacy = Container.PrivacySetting.Private;

            // Range 1 keeps the three groups apart. By default the warded chest is dropped (0) and
            // one of the two in-use chests counts (1). Of the private chests, only the one the
            // local player built counts (1).
            Assert.Equal(new[] { 0, 1, 1 }, new[] { 100, 200, 300 }.Select(x => Counted(new Vector3(x, 0, 0), 1f).Count));
            MultiCraftPlugin.AllowContainers_Warded.Value = true;
            MultiCraftPlugin.AllowContainers_InUse.Value = true;
            // Allowing warded and in-use containers adds the warded chest and the second in-use
            // chest. The other player's private chest stays out, since neither setting covers
            // privacy.
            Assert.Equal(new[] { 1, 2, 1 }, new[] { 100, 200, 300 }.Select(x => Counted(new Vector3(x, 0, 0), 1f).Count));
        }
    }
}
