/*
 * Checks the strip of controls the plug-in adds to the crafting window. One frame after the world
 * starts, the strip exists, hidden, under the craft button's grandparent, with exactly the
 * expected children and labels. Repeated Show calls reuse it rather than building another. Leaving
 * the craft tab hides it and resets the amount, and returning starts the amount at 1.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace MultiCraft.Tests
{
    public class StripTests : PluginTest
    {
        /// <summary>
        /// Child names the strip must have, compared without regard to order.
        /// </summary>
        private static readonly string[] StripParts =
        {
            "multicraft_stop", "multicraft_plus", "multicraft_minus", "multicraft_amt_min", "multicraft_amt_max",
            "multicraft_amt_joy", "multicraft_nocost", "multicraft_note"
        };

        [Fact]
        public void PlayerStartBuildsTheStripHiddenAndShowReusesIt()
        {
            World.AddRecipe("Club", false, ("Wood", 5));
            Host.Frame();

            // The player's Start, run in the first frame, builds the strip inactive before the
            // window is ever shown.
            Transform strip = World.Find("multicraft_bkg");
            Assert.NotNull(strip);
            Assert.Same(World.Gui.m_craftButton.transform.parent.parent, strip.parent);
            Assert.False(strip.gameObject.activeSelf);
            Assert.Equal(StripParts.OrderBy(n => n), Enumerable.Range(0, strip.childCount).Select(i => strip.GetChild(i).name).OrderBy(n => n));
            // Each path is walked one name at a time with Find from the strip, so
            // "multicraft_stop/Text" reads the stop button's child label.
            Assert.Equal(new[] { "STOP", "+", "-", "JOYPAD", "NO CRAFTING COST" },
                new[] { "multicraft_stop/Text", "multicraft_plus/Text", "multicraft_minus/Text", "multicraft_amt_joy", "multicraft_nocost" }
                    .Select(p => p.Split('/').Aggregate(strip, (t, n) => t.Find(n)).GetComponent<TMPro.TMP_Text>().text));
            // The plug-in replaces the craft duration with its 0.5 default setting.
            Assert.Equal(0.5f, World.Gui.m_craftDuration);

            // Showing twice must not add a second strip or extra children.
            World.Gui.Show(null, 1);
            World.Gui.Show(null, 1);
            Assert.Single(Enumerable.Range(0, strip.parent.childCount), i => strip.parent.GetChild(i).name == "multicraft_bkg");
            Assert.Equal(StripParts.Length, strip.childCount);
        }

        [Fact]
        public void CraftTabShowsPlusAndMinusOtherTabHidesAndResets()
        {
            World.AddRecipe("Club", false, ("Wood", 5));
            World.Give("Wood", 10);
            OpenCraftTab();
            Assert.True(World.Shown("multicraft_plus") && World.Shown("multicraft_minus"));
            Assert.False(World.Shown("multicraft_stop"));
            World.Click("multicraft_plus");
            Assert.Equal("2", Amount);

            // Leaving the craft tab hides the strip, zeroes the amount label, sets CURRENTMAXIMUM
            // to -1 and hides the note.
            World.Gui.m_tabUpgrade.onClick.Invoke();
            Host.Frame();
            Assert.False(World.Shown("multicraft_bkg"));
            Assert.Equal("0", Amount);
            Assert.Equal(-1, Multicraft.CURRENTMAXIMUM);
            Assert.False(World.Find("multicraft_note").gameObject.activeSelf);

            // Returning to the craft tab starts the amount at 1 again, not the 2 set before.
            World.Gui.m_tabCraft.onClick.Invoke();
            Host.Frames(2);
            Assert.True(World.Shown("multicraft_plus"));
            Assert.Equal("1", Amount);
        }
    }
}
