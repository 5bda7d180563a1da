/*
 * Checks how the plug-in takes container-crafting settings from other plug-ins when the world
 * loads. Fake plug-ins are loaded first, and for Valheim Plus a valheim_plus.cfg is written;
 * World.Create then triggers the read. The tests check the resulting range, the four
 * support-status flags and the ten container allow flags. They also check that synced settings
 * snap back when changed. Missing, switched-off or unusable sources must fall back to
 * AlternateRange.
 */
using System.IO;
using System.Linq;
using BepInEx;
using MultiCraft.Example;
using UnityEngine;
using Xunit;

namespace MultiCraft.Tests
{
    /// <summary>Each test loads other plug-ins (and writes their files) before the world loads.</summary>
    public class SyncTests : PluginTest
    {
        /// <summary>
        /// The Valheim Plus file sits in the same directory as BepInEx's own config file.
        /// </summary>
        private static string VPlusConfig { get { return Path.Combine(Path.GetDirectoryName(Paths.BepInExConfigPath), "valheim_plus.cfg"); } }

        /// <summary>
        /// Each test creates the world itself, after loading its fakes. The old file is deleted
        /// first so one test's config never carries into the next.
        /// </summary>
        public SyncTests() : base(createWorld: false)
        {
            File.Delete(VPlusConfig);
        }

        /// <summary>
        /// The ten allow settings in binding order, matching the expected arrays below.
        /// </summary>
        private static bool[] Allowed()
        {
            return new[]
            {
                MultiCraftPlugin.AllowContainers_Ship, MultiCraftPlugin.AllowContainers_Wagon, MultiCraftPlugin.AllowContainers_Wood,
                MultiCraftPlugin.AllowContainers_Reinforced, MultiCraftPlugin.AllowContainers_BlackMetal, MultiCraftPlugin.AllowContainers_Personal,
                MultiCraftPlugin.AllowContainers_Yuleklapp, MultiCraftPlugin.AllowContainers_ItemDrawer, MultiCraftPlugin.AllowContainers_Warded,
                MultiCraftPlugin.AllowContainers_InUse
            }.Select(s => s.Value).ToArray();
        }

        /// <summary>
        /// Support-status flags in this order: ProjectAuga, ValheimPlus, Aedenthorn, GeneralSet.
        /// </summary>
        private static bool[] Status()
        {
            return new[] { MultiCraftPlugin.ProjectAuga.Value, MultiCraftPlugin.ValheimPlus.Value, MultiCraftPlugin.Aedenthorn.Value, MultiCraftPlugin.GeneralSet.Value };
        }

        [Fact]
        public void ValheimPlusCraftFromChestSettingsAreReadAtWorldLoad()
        {
            Loader.Load<FakeValheimPlus>();
            // Only [CraftFromChest] is used: its Range = 20 is read despite the capital R. The
            // [Server] enabled = false line, the commented-out line and [Next] range = 50 have no
            // effect.
            File.WriteAllText(VPlusConfig, "[Server]\nenabled = false\n\n[CraftFromChest]\n; Change false to true to enable this section\nenabled = true\n" +
                "disableCookingStation = true\ncheckFromWorkbench = true\nignorePrivateAreaCheck = true\nRange = 20\nallowCraftingFromCarts = false\n" +
                "; allowCraftingFromCarts = true\nallowCraftingFromShips = true\n\n[Next]\nrange = 50\n");
            World = World.Create();

            Assert.Equal(20f, Multicraft.RangeToCount);
            Assert.Equal(new[] { false, true, false, false }, Status());
            // allowCraftingFromCarts = false turns Wagon off, and allowCraftingFromShips = true
            // keeps Ship on.
            Assert.Equal(new[] { true, false, true, true, true, false, false, true, true, false }, Allowed());
            // disableCookingStation = true clears the cauldron flag, and checkFromWorkbench = true
            // sets the workbench check.
            Assert.False(Multicraft.Valheimplus_AllowCauldron);
            Assert.True(Multicraft.Valheimplus_CheckWorkbench);

            // While synced, writing a setting is undone at once: ValheimPlus stays true, Wagon
            // stays false, and its buffered flag stays false too.
            MultiCraftPlugin.ValheimPlus.Value = false;
            Assert.True(MultiCraftPlugin.ValheimPlus.Value);
            MultiCraftPlugin.AllowContainers_Wagon.Value = true;
            Assert.False(MultiCraftPlugin.AllowContainers_Wagon.Value);
            Assert.False(Multicraft.AllowContainersBuff_Wagon);
        }

        /// <summary>
        /// Each row gives the file text, the sync setting, the expected range and the expected
        /// ValheimPlus status. A switched-off section gives 7 and false, and range 20 followed by
        /// another section gives 20 with false. 20.5 is not taken (7) yet the status is true, and
        /// 20 without a final newline gives 20 and true. No file gives 7 and false, and with sync
        /// off even a valid file gives 7 and false.
        /// </summary>
        [Theory]
        [InlineData("[CraftFromChest]\nenabled = false\nrange = 20\n", true, 7f, false)]
        [InlineData("[CraftFromChest]\nenabled = true\nrange = 20\n[Next]\n", true, 20f, false)]
        [InlineData("[CraftFromChest]\nenabled = true\nrange = 20.5\n", true, 7f, true)]
        [InlineData("[CraftFromChest]\nenabled = true\nrange = 20", true, 20f, true)]
        [InlineData(null, true, 7f, false)]
        [InlineData("[CraftFromChest]\nenabled = true\nrange = 20\n", false, 7f, false)]
        public void ValheimPlusConfigPathsFallBackToAlternateRange(string config, bool sync, float range, bool running)
        {
            Loader.Load<FakeValheimPlus>();
            if (config != null) File.WriteAllText(VPlusConfig, config);
            MultiCraftPlugin.ContainerEmulationSync.Value = sync;
            // 7 is the range expected whenever the file's range is not used.
            MultiCraftPlugin.AlternateRange.Value = 7f;
            World = World.Create();

            Assert.Equal(range, Multicraft.RangeToCount);
            Assert.Equal(running, MultiCraftPlugin.ValheimPlus.Value);
        }

        [Fact]
        public void UnderValheimPlusTheCauldronShipsAndWagonsFollowItsOptions()
        {
            Loader.Load<FakeValheimPlus>();
            File.WriteAllText(VPlusConfig, "[CraftFromChest]\nenabled = true\ndisableCookingStation = true\nrange = 20\nallowCraftingFromCarts = false\nallowCraftingFromShips = true\n");
            World = World.Create();
            World.AddRecipe("Soup", false, ("Wood", 5));
            World.Give("Wood", 5);
            // Three containers of 10 Wood each, all created by the player: a ship, a cart and a
            // private chest.
            foreach (string name in new[] { "VikingShip", "Cart", "piece_chestprivate" })
            {
                var go = new GameObject(name + "(Clone)");
                go.AddComponent<ZNetView>();
                go.AddComponent<Piece>().SetCreator(World.PlayerID);
                if (name == "VikingShip") go.AddComponent<Ship>();
                Container chest = go.AddComponent<Container>();
                if (name == "Cart") chest.m_wagon = go.AddComponent<Vagon>();
                chest.GetInventory().AddItem(World.Item("Wood").gameObject, 10);
            }
            // At the station renamed as a cauldron, only the player's 5 Wood counts, giving a
            // maximum of 1.
            World.Workbench.gameObject.name = "piece_cauldron(Clone)";
            OpenCraftTab();
            Assert.Equal("1", Maximum);

            // At the workbench the maximum becomes 5, which is 25 Wood: the player's 5 plus 20
            // from containers, so not all three containers count.
            World.Workbench.gameObject.name = "piece_workbench(Clone)";
            World.Gui.Show(null, 1);
            Host.Frames(2);
            Assert.Equal("5", Maximum);
        }

        [Fact]
        public void AedenthornSettingsAreInvertedIntoAllowFlags()
        {
            // The range and allow flags come from the fake's bindings: ContainerRange gives 15,
            // and each Ignore flag is inverted.
            Loader.Load<FakeAedenthorn>();
            World = World.Create();

            Assert.Equal(15f, Multicraft.RangeToCount);
            Assert.Equal(new[] { false, false, true, false }, Status());
            Assert.Equal(new[] { false, true, true, false, true, true, false, true, false, false }, Allowed());

            // While synced, the change to Ship is reverted.
            MultiCraftPlugin.AllowContainers_Ship.Value = true;
            Assert.False(MultiCraftPlugin.AllowContainers_Ship.Value);
        }

        [Fact]
        public void AedenthornSwitchedOffFallsBackToAlternateRange()
        {
            FakeAedenthorn other = Loader.Load<FakeAedenthorn>();
            // Enabled is turned off before the world loads, so neither the fake's range nor its
            // status is taken.
            other.Config.TryGetEntry("General", "Enabled", out BepInEx.Configuration.ConfigEntry<bool> enabled);
            enabled.Value = false;
            MultiCraftPlugin.AlternateRange.Value = 7f;
            World = World.Create();

            Assert.Equal(7f, Multicraft.RangeToCount);
            Assert.Equal(new[] { false, false, false, false }, Status());
        }

        [Theory]
        [InlineData("Range", 12f, true)]
        [InlineData("WholeRange", 7f, false)]
        public void TheConfiguredPluginsFloatSettingGivesTheRange(string key, float range, bool general)
        {
            Loader.Load<FakeGeneral>();
            // Points the generic support at the fake's GUID, its section and the key under test.
            MultiCraftPlugin.ExtendedContainerGUID.Value = "other.craftfromcontainer";
            MultiCraftPlugin.ExtendedConfigSection.Value = "Main";
            MultiCraftPlugin.ExtendedConfigKeys.Value = key;
            MultiCraftPlugin.AlternateRange.Value = 7f;
            World = World.Create();

            // Range, a float 12, is used and sets GeneralSet; WholeRange, an int, is not, leaving
            // AlternateRange 7.
            Assert.Equal(range, Multicraft.RangeToCount);
            Assert.Equal(general, MultiCraftPlugin.GeneralSet.Value);
        }

        [Fact]
        public void ReadChainloaderConfigReturnsTheFloatOrMinusOne()
        {
            Loader.Load<FakeGeneral>();
            // A float entry yields its value; an entry of another type, or a GUID with no loaded
            // plug-in, yields -1.
            Assert.Equal(12f, MultiCraftPlugin.ReadChainloaderConfig("other.craftfromcontainer", "Main", "Range"));
            Assert.Equal(-1f, MultiCraftPlugin.ReadChainloaderConfig("other.craftfromcontainer", "Main", "WholeRange"));
            Assert.Equal(-1f, MultiCraftPlugin.ReadChainloaderConfig("not.loaded", "Main", "Range"));
        }
    }
}
