/*
 * Drives the crafting strip through the test world and checks what it shows. Each test adds
 * recipes and items, opens the craft tab, and presses buttons, keys or gamepad buttons. It then
 * runs frames so the plug-in can update before reading the amount and maximum labels, their
 * colors, chat messages and crafted counts. The helpers below wrap label colors, recipe selection
 * and repeated clicks. Settings changed here are put back by PluginTest before the next test, so
 * they do not carry over.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

namespace MultiCraft.Tests
{
    public class CraftingTests : PluginTest
    {
        /// <summary>
        /// Reads a label's text color. The strip signals craftability this way: magenta when
        /// something can be made with the maximum shown, grey at zero.
        /// </summary>
        private Color LabelColor(string name) { return World.Find(name).GetComponent<TMP_Text>().color; }

        private void SelectRecipe(int index)
        {
            // Invokes the recipe button's click handler as a mouse click would. The two frames
            // after let the plug-in recompute amount and maximum for the new recipe before the
            // test reads them.
            World.Gui.GetRecipeElements()[index].GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Host.Frames(2);
        }

        private void Click(string name, int times)
        {
            for (int i = 0; i < times; i++) World.Click(name);
        }

        [Fact]
        public void MaximumIsLowestIngredientCountAndOneIngredientRecipesSumKnownMaterials()
        {
            // Turns the maximum display on so the maximum label's color and its chat message can
            // be checked.
            MultiCraftPlugin.ShowMaxCraftable.Value = true;
            World.AddRecipe("Club", false, ("Wood", 3), ("Stone", 2));
            World.AddRecipe("Torch", true, ("Wood", 5), ("Resin", 2), ("Bronze", 1));
            World.AddRecipe("Axe", false, ("Flint", 4));
            World.Give("Wood", 10);
            World.Give("Stone", 5);
            World.Give("Resin", 7);
            World.Player.GetInventory().AddItem(World.Item("Bronze").gameObject, 4);
            OpenCraftTab();

            // Club: Wood 10/3 gives 3 and Stone 5/2 gives 2, and the smaller of the two, 2, is the
            // maximum.
            Assert.Equal("2", Maximum);
            Assert.Equal(Color.magenta, LabelColor("multicraft_amt_max"));
            // While something can be crafted, the message colors the recipe name and the count
            // green; for Axe below they turn dark grey.
            Assert.Equal("<color=#00ff00>Club</color>\nMaximum Craftable\n<color=#00ff00>2</color>", World.Messages.Last());

            SelectRecipe(1);
            Assert.Equal("5", Maximum);

            SelectRecipe(2);
            // No Flint is held, so the one-ingredient Axe can be made 0 times, and both the label
            // and the message turn grey.
            Assert.Equal("0", Maximum);
            Assert.Equal(Color.grey, LabelColor("multicraft_amt_max"));
            Assert.Equal("<color=#404040>Axe</color>\nMaximum Craftable\n<color=#404040>0</color>", World.Messages.Last());
        }

        [Fact]
        public void PlusAndMinusStepByOneTenOrHundredAndStayWithinOneAndTheMaximum()
        {
            // Arrow costs 1 Wood, so 250 Wood gives a maximum of 250.
            World.AddRecipe("Arrow", false, ("Wood", 1));
            World.Give("Wood", 250);
            OpenCraftTab();
            Assert.Equal("1", Amount);

            var seen = new List<string>();
            // Holds the given keys only for the click, then records the amount, so each entry in
            // seen is the result of exactly one press.
            void Press(string button, params KeyCode[] keys)
            {
                foreach (KeyCode k in keys) Input.SetKey(k, true);
                World.Click(button);
                foreach (KeyCode k in keys) Input.SetKey(k, false);
                seen.Add(Amount);
            }
            Press("multicraft_plus");
            Press("multicraft_plus", KeyCode.LeftShift);
            Press("multicraft_plus", KeyCode.LeftControl);
            Press("multicraft_plus", KeyCode.LeftShift, KeyCode.LeftControl);
            Press("multicraft_plus", KeyCode.LeftControl);
            Press("multicraft_plus", KeyCode.LeftControl);
            Press("multicraft_minus");
            Press("multicraft_minus", KeyCode.LeftControl);
            Press("multicraft_minus", KeyCode.LeftControl);
            Press("multicraft_minus", KeyCode.LeftControl);
            // Trace: 1+1=2, Shift +10=12, Control +100=112, Shift with Control steps only 10 to
            // 122, then +100=222, and 322 is capped at 250. Going down: -1=249, -100=149, then 49,
            // and -51 is raised to the floor of 1.
            Assert.Equal(new[] { "2", "12", "112", "122", "222", "250", "249", "149", "49", "1" }, seen);

            // With the cap off, three Control steps from 1 reach 301, past the 250 maximum.
            MultiCraftPlugin.CapMaximumCraftable.Value = false;
            Press("multicraft_plus", KeyCode.LeftControl);
            Press("multicraft_plus", KeyCode.LeftControl);
            Press("multicraft_plus", KeyCode.LeftControl);
            Assert.Equal("301", Amount);
        }

        [Fact]
        public void WithNothingCraftableTheAmountStaysAtZero()
        {
            World.AddRecipe("Arrow", false, ("Wood", 1));
            World.AddRecipe("Club", false, ("Wood", 5));
            // 3 Wood lets Arrow (1 each) be made but not Club (5 each).
            World.Give("Wood", 3);
            OpenCraftTab();
            Assert.Equal("1", Amount);

            SelectRecipe(1);
            // Selecting Club sets the amount to 0, and neither button moves it off 0 while the
            // maximum is 0.
            Assert.Equal("0", Amount);
            World.Click("multicraft_plus");
            Assert.Equal("0", Amount);
            World.Click("multicraft_minus");
            Assert.Equal("0", Amount);
        }

        [Fact]
        public void BatchCraftsExactlyTheAmountOneAfterAnother()
        {
            World.AddRecipe("Club", false, ("Wood", 5));
            World.Give("Wood", 20);
            // Craft is clicked right after Show, before any frame has updated the amount, so it is
            // refused with a prompt and nothing is made.
            Host.Frames(10);
            World.Gui.Show(null, 1);
            World.ClickCraft();
            Host.Frames(30);
            Assert.Equal("Set Current Crafting Amount", World.Messages.Last());
            Assert.Equal(0, World.Count("Club"));

            // The amount goes from 1 to 3, within the maximum of 4 (20 Wood / 5).
            Click("multicraft_plus", 2);
            World.ClickCraft();
            var clubs = new List<int>();
            var amounts = new List<string>();
            // Samples every frame until the stop button disappears. The 200-frame bound makes a
            // batch that never ends fail the assertions instead of hanging the test.
            do
            {
                Host.Frame();
                clubs.Add(World.Count("Club"));
                amounts.Add(Amount + "/" + Maximum);
                // The plus button must already be hidden on the first frame of the batch.
                if (clubs.Count == 1) Assert.False(World.Shown("multicraft_plus"));
            } while (World.Shown("multicraft_stop") && clubs.Count < 200);

            // Each finished Club lowers both the amount and the maximum by one: 3/4, 2/3, 1/2.
            // After the last Club the amount returns to 1 against a new maximum of 1 (5 Wood
            // left).
            Assert.Equal(new[] { "3/4", "2/3", "1/2", "1/1" }, amounts.Distinct());
            Assert.Equal(new[] { 0, 1, 2, 3 }, clubs.Distinct());
            // Each item waits for the previous one: made at least the duration (5 frames) apart.
            List<int> made = Enumerable.Range(1, 3).Select(n => clubs.IndexOf(n)).ToList();
            Assert.True(made[1] - made[0] >= 5 && made[2] - made[1] >= 5);
            Assert.True(World.Shown("multicraft_plus"));
            Assert.Equal(3, World.Count("Club"));
            // 20 Wood minus 3 Clubs at 5 each leaves 5.
            Assert.Equal(5, World.Count("Wood"));
            Assert.Equal("Crafting\n <color=yellow>Club</color> \nCompleted", World.Label("multicraft_note"));
            Assert.True(World.Shown("multicraft_note"));
        }

        [Fact]
        public void BatchStopsWithoutAnEmptySlot()
        {
            World.AddRecipe("Club", false, ("Wood", 5));
            World.Give("Wood", 20);
            // Thirty items of different kinds fill the inventory slots, so the batch halts after
            // one Club with the empty-slot prompt, and the amount goes back to 1.
            for (int i = 0; i < 30; i++) World.Give("Stone" + i, 1);
            OpenCraftTab();
            Click("multicraft_plus", 2);
            World.ClickCraft();
            World.RunUntilBatchEnds();

            Assert.Equal(1, World.Count("Club"));
            Assert.Equal("MultiCraft Minimum One <color=#00ff00>Extra</color> Empty Slot", World.Messages.Last());
            Assert.Equal("1", Amount);
        }

        [Fact]
        public void StopButtonAndAnotherRecipeEndTheBatch()
        {
            World.AddRecipe("Club", false, ("Wood", 5));
            World.AddRecipe("Torch", false, ("Wood", 1));
            World.Give("Wood", 40);
            OpenCraftTab();

            // Amount 4. Stopping after 10 frames finishes only the first Club, shows plus again
            // and hides stop.
            Click("multicraft_plus", 3);
            World.ClickCraft();
            Host.Frames(10);
            World.Click("multicraft_stop");
            Host.Frames(30);
            Assert.Equal(1, World.Count("Club"));
            Assert.True(World.Shown("multicraft_plus"));
            Assert.False(World.Shown("multicraft_stop"));

            Click("multicraft_plus", 2);
            World.ClickCraft();
            Host.Frames(10);
            // Selecting another recipe mid-batch ends the batch: one more Club is made, and the
            // newly selected Torch is not crafted.
            SelectRecipe(1);
            Host.Frames(30);
            Assert.Equal(2, World.Count("Club"));
            Assert.Equal(0, World.Count("Torch"));
            Assert.True(World.Shown("multicraft_plus"));
        }

        [Fact]
        public void RequirementLabelsShowBatchCostAgainstHeld()
        {
            MultiCraftPlugin.ShowIconRequirement.Value = true;
            World.AddRecipe("Club", false, ("Wood", 5), ("Stone", 1));
            World.Give("Wood", 20);
            World.Give("Stone", 4);
            OpenCraftTab();
            Click("multicraft_plus", 2);
            Host.Frame();

            // At amount 3, Wood needs 3*5=15 of the 20 held and Stone needs 3*1=3 of the 4 held.
            Assert.Equal(new[] { "15/20", "3/4" }, World.Gui.m_recipeRequirementList.Take(2).Select(e => e.transform.Find("res_amount").GetComponent<TMP_Text>().text));
        }

        [Fact]
        public void GamepadShowsJoyLayoutAndItsButtonsChangeTheAmount()
        {
            World.AddRecipe("Arrow", false, ("Wood", 1));
            World.AddRecipe("Torch", false, ("Wood", 1));
            World.Give("Wood", 300);
            OpenCraftTab();
            // After a frame with the gamepad active, the joypad label replaces the plus and minus
            // buttons.
            ZInput.SetGamepadActive(true);
            Host.Frame();
            Assert.True(World.Shown("multicraft_amt_joy"));
            Assert.False(World.Shown("multicraft_plus") || World.Shown("multicraft_minus"));

            void Press(string button, string held = null)
            {
                // Holds the modifier only across the press and one frame, mirroring the keyboard
                // helper.
                if (held != null) ZInput.SetButton(held, true);
                ZInput.PressButton(button);
                Host.Frame();
                if (held != null) ZInput.SetButton(held, false);
            }
            Press("JoyDPadRight");
            Press("JoyDPadRight", "JoyButtonA");
            Press("JoyDPadRight", "JoyRStick");
            Press("JoyDPadLeft", "JoyButtonA");
            // From 1: D-pad right +1 = 2, with A +10 = 12, with the right stick +100 = 112, then
            // D-pad left with A -10 = 102.
            Assert.Equal("102", Amount);

            World.ClickCraft();
            Host.Frames(8);
            // Mid-batch the amount reads 101, one below the 102 the batch started with.
            Press("JoyDPadRight");
            Assert.Equal("101", Amount);
            // Switching back to the mouse shows the stop button, so the batch is still running.
            ZInput.SetGamepadActive(false);
            Host.Frame();
            Assert.True(World.Shown("multicraft_stop"));
            ZInput.SetGamepadActive(true);
            Host.Frame();
            int made = World.Count("Arrow");
            // D-pad down moves to the next recipe, Torch, which ends the batch: no further Arrows
            // appear in the next 30 frames.
            Press("JoyDPadDown");
            Host.Frames(30);
            Assert.Equal(made, World.Count("Arrow"));
            Assert.InRange(made, 1, 3);
            Assert.Equal("Torch", World.Gui.m_recipeName.text);

            // Turning the gamepad off restores plus and hides the joypad label.
            ZInput.SetGamepadActive(false);
            Host.Frame();
            Assert.True(World.Shown("multicraft_plus"));
            Assert.False(World.Shown("multicraft_amt_joy"));
        }

        [Fact]
        public void NoCostCheatShowsBlinkingNoteAndLetsTheAmountPassTheMaximum()
        {
            World.AddRecipe("Club", false, ("Wood", 5));
            World.Give("Wood", 5);
            // With placement cost off, the note is shown on every frame and its color changes;
            // across ten frames exactly red and yellow appear.
            World.Player.ToggleNoPlacementCost();
            OpenCraftTab();
            var colors = new HashSet<Color>();
            for (int i = 0; i < 10; i++)
            {
                Host.Frame();
                Assert.True(World.Shown("multicraft_nocost"));
                colors.Add(LabelColor("multicraft_nocost"));
            }
            Assert.Equal(new HashSet<Color> { Color.red, Color.yellow }, colors);

            // The cheat lifts the cap: the amount goes to 1+3 = 4 while the maximum stays 1 (5
            // Wood / 5).
            Click("multicraft_plus", 3);
            Assert.Equal("1", Maximum);
            Assert.Equal("4", Amount);
        }

        [Fact]
        public void SwitchedOffTheStripStaysHiddenAndTheGameCraftsAsItsOwn()
        {
            // Switched off, the strip stays hidden and the craft duration stays at 2 rather than
            // the plug-in's 0.5.
            MultiCraftPlugin.PluginEnable.Value = false;
            World.AddRecipe("Club", false, ("Wood", 5));
            World.Give("Wood", 20);
            OpenCraftTab();
            Assert.False(World.Shown("multicraft_bkg"));
            Assert.Equal(2f, World.Gui.m_craftDuration);

            // The game's own craft makes one Club, and no plug-in message appears.
            World.ClickCraft();
            Host.Frames(40);
            Assert.Equal(1, World.Count("Club"));
            Assert.Empty(World.Messages);
        }
    }
}
