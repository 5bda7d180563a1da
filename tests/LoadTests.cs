/*
 * Checks loading and unloading of the plug-in. After Awake, every setting must be bound in the
 * listed order with its section, key and default, and the plug-in's Harmony id must own patches on
 * 14 methods. Destroying the plug-in must remove all of those patches. After that, crafting
 * follows the game's own behavior and no strip is built.
 */
using System.Linq;
using BepInEx.Configuration;
using HarmonyLib;
using MultiCraft.Example;
using UnityEngine;
using Xunit;

namespace MultiCraft.Tests
{
    public class LoadTests : PluginTest
    {
        [Fact]
        public void AwakeBindsAllSettingsAndPatchesThenOnDestroyUnpatches()
        {
            // Section, key and default value of each binding, in binding order.
            var expected = new (string section, string key, object value)[]
            {
                ("DEVELOPER", "DebugOutput", false), ("Plugin Enable", "PluginEnable", true),
                ("General", "ShowMaxCraftable", false), ("General", "CraftingDuration", 0.5f),
                ("General", "CapMaximumCraftable", true), ("General", "ShowRequiredBelowIcon", false),
                ("CRAFT FROM CONTAINER", "ExtendedContainerGUID", ""), ("CRAFT FROM CONTAINER", "ExtendedContainerSection", ""),
                ("CRAFT FROM CONTAINER", "ExtendedContainerKey", ""),
                ("CUSTOM SUPPORT STATUS", "ProjectAuga", false), ("CUSTOM SUPPORT STATUS", "ValheimPlus", false),
                ("CUSTOM SUPPORT STATUS", "Aedenthorn", false), ("CUSTOM SUPPORT STATUS", "GeneralSet", false),
                ("SYNCHRONIZE", "ContainerEmulationSync", true), ("EMULATE CRAFT FROM CONTAINER", "AlternateRange", 0f),
                ("EMULATE CRAFT FROM CONTAINER", "AllowContainers_Ship", true), ("EMULATE CRAFT FROM CONTAINER", "AllowContainers_Wagon", true),
                ("EMULATE CRAFT FROM CONTAINER", "AllowContainers_Wood", true), ("EMULATE CRAFT FROM CONTAINER", "AllowContainers_Reinforced", true),
                ("EMULATE CRAFT FROM CONTAINER", "AllowContainers_BlackMetal", true), ("EMULATE CRAFT FROM CONTAINER", "AllowContainers_Personal", false),
                ("EMULATE CRAFT FROM CONTAINER", "AllowContainers_Yuleklapp", false), ("EMULATE CRAFT FROM CONTAINER", "AllowContainers_ItemDrawer", false),
                ("EMULATE CRAFT FROM CONTAINER", "AllowContainers_Warded", false), ("EMULATE CRAFT FROM CONTAINER", "AllowContainers_InUse", false),
                ("KEYBOARD SHORTCUT", "KeyboardDelta_10", KeyCode.LeftShift), ("KEYBOARD SHORTCUT", "KeyboardDelta_100", KeyCode.LeftControl),
                ("GAMEPAD SHORTCUT", "GamePadAmount_Plus", "JoyDPadRight"), ("GAMEPAD SHORTCUT", "GamePadAmount_Minus", "JoyDPadLeft"),
                ("GAMEPAD SHORTCUT", "GamePadDelta_10", "JoyButtonA"), ("GAMEPAD SHORTCUT", "GamePadDelta_100", "JoyRStick"),
            };
            // Keyboard-shortcut defaults are reduced to their main key so they compare with the
            // KeyCode values above. The two lists must match in order as well as content.
            var bound = Plugin.Config.Values.Select(e => (e.Section, e.Key, e.DefaultValue is KeyboardShortcut k ? k.MainKey : e.DefaultValue)).ToList();
            Assert.Equal(expected.ToList(), bound);

            // This Harmony instance only supplies the id used to filter patch owners; it applies
            // no patches itself.
            var harmony = new Harmony(MultiCraftPlugin.PluginGUID);
            var patched = Harmony.GetAllPatchedMethods().Where(m => Harmony.GetPatchInfo(m).Owners.Contains(harmony.Id)).ToList();
            Assert.Equal(14, patched.Count);

            // Destroying the plug-in must unpatch every method its id owns.
            Object.Destroy(Plugin);
            Assert.DoesNotContain(Harmony.GetAllPatchedMethods(), m => Harmony.GetPatchInfo(m).Owners.Contains(harmony.Id));
            // Unpatched, the game's own craft runs even with the amount at 0 (the plug-in would refuse it).
            World.AddRecipe("Club", false, ("Wood", 5));
            World.Give("Wood", 5);
            OpenCraftTab();
            World.ClickCraft();
            Host.Frames(25);
            Assert.Equal(1, World.Count("Club"));
            // Without the patches, the frames run by OpenCraftTab build no strip.
            Assert.Null(World.Find("multicraft_bkg"));
        }
    }
}
