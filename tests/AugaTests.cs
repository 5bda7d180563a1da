/*
 * Tests the plugin against an Auga-style crafting panel. The fixture builds a tree of named nodes
 * under the inventory root and moves the game's craft button into it. The test then checks that
 * the plugin's strip lands in the Crafting column at fixed offsets. It also checks that the
 * gamepad X button, with the plus button clicked, starts a run and a second press cancels it.
 */
using MultiCraft.Example;
using UnityEngine;
using Xunit;

namespace MultiCraft.Tests
{
    public class AugaTests : PluginTest
    {
        /// <summary>
        /// Each node is a RectTransform object, so the tree looks like a UI hierarchy. SetParent
        /// appends the node as the last child of parent.
        /// </summary>
        private static Transform Node(string name, Transform parent)
        {
            Transform t = new GameObject(name, typeof(RectTransform)).transform;
            t.SetParent(parent);
            return t;
        }

        /// <summary>
        /// Auga loads before the world and lays the crafting panel out its own way: the craft button
        /// with a Label sits two levels below a column that holds RightColumn/CraftProgress, four
        /// levels below the panel that holds WorkbenchContent/Background.
        /// </summary>
        public AugaTests() : base(createWorld: false)
        {
            // Passing createWorld: false to the base leaves World unset, so this load can come
            // first. World.Create then builds the world by hand.
            Loader.Load<FakeAuga>();
            World = World.Create();
            Transform panel = Node("RightPanel", World.Gui.m_inventoryRoot.transform);
            Node("Background", Node("WorkbenchContent", panel));
            Transform column = Node("Crafting", Node("Content", panel));
            Node("CraftProgress", Node("RightColumn", column));
            Transform button = World.Gui.m_craftButton.transform;
            // The test later reads the plus button's text through a child named Label, so the
            // button's Text child takes that name here.
            button.Find("Text").name = "Label";
            // This puts the craft button two levels below Crafting, the column that also holds
            // RightColumn/CraftProgress.
            button.SetParent(Node("CraftButtonContainer", column));
        }

        [Fact]
        public void StripIsBuiltOnTheAugaLayoutAndJoyButtonXCraftsOrCancels()
        {
            World.AddRecipe("Club", false, ("Wood", 5));
            World.Give("Wood", 20);
            OpenCraftTab();

            Transform strip = World.Find("multicraft_bkg");
            Assert.True(MultiCraftPlugin.ProjectAuga.Value);
            Assert.Equal("Crafting", strip.parent.name);
            // Positions are compared exactly: Assert.Equal uses Vector3's field-by-field Equals.
            Assert.Equal(new Vector3(90, -440, 0), strip.localPosition);
            Assert.Equal(new[] { new Vector3(140, 0, 0), new Vector3(93, 0, 0), new Vector3(116, 0, 0) },
                new[] { strip.Find("multicraft_plus").localPosition, strip.Find("multicraft_minus").localPosition, strip.Find("multicraft_stop").localPosition });
            Assert.Equal("+", strip.Find("multicraft_plus").Find("Label").GetComponent<TMPro.TMP_Text>().text);
            Assert.Equal("CraftProgress", Multicraft.BUTTON_PROGS.name);
            Assert.True(World.Shown("multicraft_plus"));

            // PressButton makes X "down" only on the next frame. Eight frames of 0.1 s give one
            // Club while the run is still going.
            ZInput.SetGamepadActive(true);
            World.Click("multicraft_plus");
            ZInput.PressButton("JoyButtonX");
            Host.Frames(8);
            Assert.Equal(1, World.Count("Club"));
            Assert.True(Multicraft.InProgress);
            // A second press stops the run. After 20 more frames (2 s) there is still one Club,
            // although 20 Wood at 5 each would cover four.
            ZInput.PressButton("JoyButtonX");
            Host.Frames(20);
            Assert.False(Multicraft.InProgress);
            Assert.Equal(1, World.Count("Club"));
        }
    }
}
