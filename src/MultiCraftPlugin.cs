/*
 * Lets one press of the game's craft button repeat a chosen number of times, and counts resources
 * held in nearby containers when working out how many items can be made. Awake binds the config
 * entries and applies every Harmony patch nested in this class. On each scene load, a ZNetScene
 * postfix finds another craft-from-container plugin through the Chainloader and copies its range
 * and container-type rules into RangeToCount and the AllowContainers entries, falling back to
 * AlternateRange. Container patches keep a static candidate list that GetNearbyContainers filters.
 * Update then steps the crafting run through state held in Multicraft's static fields.
 */
using BepInEx;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using HarmonyLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


namespace MultiCraft
{
    /// <summary>
    /// BepInProcess limits loading to a host process with this executable name, so the patches are
    /// never applied in other processes such as a dedicated server.
    /// </summary>
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    [BepInProcess("valheim.exe")]
    public class MultiCraftPlugin : BaseUnityPlugin
    {

        /// <summary>
        /// PluginGUID also names the Harmony instance below, which lets OnDestroy remove only the
        /// patches this plugin applied.
        /// </summary>
        public const string PluginGUID = "TorroTix.MultiCraft";
        public const string PluginName = "TorroTix MultiCraft";
        public const string PluginVersion = "1.6.0";

        public static ConfigEntry<bool> DeveloperConsole;
        public static ConfigEntry<bool> PluginEnable;
        public static ConfigEntry<bool> ShowMaxCraftable;
        public static ConfigEntry<float> CraftingDuration;
        public static ConfigEntry<bool> CapMaximumCraftable;
        public static ConfigEntry<bool> ShowIconRequirement;


        /// <summary>
        /// These three name another loaded plugin and one float config entry inside it;
        /// ClientSync_General and UpdateConfigEmulation read the container range from that entry
        /// only when all three match an existing entry.
        /// </summary>
        public static ConfigEntry<string> ExtendedContainerGUID;
        public static ConfigEntry<string> ExtendedConfigSection;
        public static ConfigEntry<string> ExtendedConfigKeys;
        /// <summary>
        /// Used as RangeToCount when no external plugin supplies a range (RangeToCount is -1 after
        /// the sync attempts), and whenever UpdateConfigEmulation runs with no synced plugin
        /// detected. A value of 0 or below means only the player's inventory is counted.
        /// </summary>
        public static ConfigEntry<float> AlternateRange;
        /// <summary>
        /// These four are status displays. UpdateCustomSupportStatus writes the detection results
        /// into them, and their own SettingChanged handlers call it again, so a user edit is
        /// written back to the detected value.
        /// </summary>
        public static ConfigEntry<bool> ProjectAuga;
        public static ConfigEntry<bool> ValheimPlus;
        public static ConfigEntry<bool> Aedenthorn;
        public static ConfigEntry<bool> GeneralSet;

        /// <summary>
        /// The AllowContainers entries are the user-facing copies; GetNearbyContainers and
        /// IsAllowed mostly read the AllowContainersBuff fields on Multicraft, which
        /// UpdateBufferClient refreshes from these entries. AllowContainers_InUse is the exception:
        /// IsAllowed reads its Value directly.
        /// </summary>
        public static ConfigEntry<bool> ContainerEmulationSync;
        public static ConfigEntry<bool> AllowContainers_Ship;
        public static ConfigEntry<bool> AllowContainers_Wagon;
        public static ConfigEntry<bool> AllowContainers_Wood;
        public static ConfigEntry<bool> AllowContainers_Reinforced;
        public static ConfigEntry<bool> AllowContainers_BlackMetal;
        public static ConfigEntry<bool> AllowContainers_Personal;
        public static ConfigEntry<bool> AllowContainers_Yuleklapp;
        public static ConfigEntry<bool> AllowContainers_ItemDrawer;
        public static ConfigEntry<bool> AllowContainers_Warded;
        public static ConfigEntry<bool> AllowContainers_InUse;

        /// <summary>
        /// Keyboard steps use KeyboardShortcut values, while the gamepad bindings are stored as
        /// plain button-name strings, so a misspelt name is not rejected when the config is loaded.
        /// </summary>
        public static ConfigEntry<KeyboardShortcut> KBDeltaSmall;
        public static ConfigEntry<KeyboardShortcut> KBDeltaMedium;
        public static ConfigEntry<string> JYAmountPlus;
        public static ConfigEntry<string> JYAmountMinus;
        public static ConfigEntry<string> JYDeltaSmall;
        public static ConfigEntry<string> JYDeltaMedium;


        /// <summary>
        /// A single Harmony instance is kept in a field so that OnDestroy can unpatch by the same
        /// Id that PatchAll used.
        /// </summary>
        private readonly Harmony harmony = new Harmony(PluginGUID);
        /// <summary>
        /// Holds the timestamp that Multicraft.DeLog returns after a failed SetupRequirement
        /// postfix, and is passed back to DeLog on the next failure.
        /// </summary>
        private static float INTERVAL_ERROR = Time.time;
        /// <summary>
        /// Guards the block at the end of the ZNetScene postfix, so the SettingChanged handlers are
        /// attached once per plugin load rather than once per scene load.
        /// </summary>
        private static bool SettingHandlersAdded;

        /* ------------------- Awake ------------------- */
        public void Awake()
        {
            // Each Bind creates the entry under its section and key in this plugin's cfg file, or
            // loads the value saved there, using the default only when the key is absent. Renaming
            // a section or key orphans the value users already saved.
            DeveloperConsole = Config.Bind<bool>("DEVELOPER", "DebugOutput", false, "Allow Developer console output. You dont need this.");
            PluginEnable = Config.Bind<bool>("Plugin Enable", "PluginEnable", true, "Plugin Enabled/Disabled");
            ShowMaxCraftable = Config.Bind<bool>("General", "ShowMaxCraftable", false, "Show maximum craftable amount at center text");
            CraftingDuration = Config.Bind<float>("General", "CraftingDuration", 0.5f, "Crafting time. 2f is ingame default value");
            CapMaximumCraftable = Config.Bind<bool>("General", "CapMaximumCraftable", true, "If true, maximum craftable capped at maximum amount of resources.");
            ShowIconRequirement = Config.Bind<bool>("General", "ShowRequiredBelowIcon", false, "If true, maximum required amount will be shown in individual requirement icon, this may cause issue for other plugin that read the value in real-time. Try turn it to false");

            // The defaults leave these blank, so the general sync path stays inactive until a user
            // fills in all three.
            ExtendedContainerGUID = Config.Bind<string>("CRAFT FROM CONTAINER", "ExtendedContainerGUID", "", "Name of the Craft from container plugin GUID");
            ExtendedConfigSection = Config.Bind<string>("CRAFT FROM CONTAINER", "ExtendedContainerSection", "", "Name of the config section where we retrive the value");
            ExtendedConfigKeys = Config.Bind<string>("CRAFT FROM CONTAINER", "ExtendedContainerKey", "", "Name of the config key we try to retrive the value");

            ProjectAuga = Config.Bind<bool>("CUSTOM SUPPORT STATUS", "ProjectAuga", false, "Show Project Auga is running");
            ValheimPlus = Config.Bind<bool>("CUSTOM SUPPORT STATUS", "ValheimPlus", false, "Show Valheim+ is running");
            Aedenthorn = Config.Bind<bool>("CUSTOM SUPPORT STATUS", "Aedenthorn", false, "Show Adent's is running");
            GeneralSet = Config.Bind<bool>("CUSTOM SUPPORT STATUS", "GeneralSet", false, "Show non custom support is running");

            // When true, ClientSync_VPlus and ClientSync_Adent overwrite the AllowContainers
            // entries and RangeToCount from the other plugin's settings. When false, both return
            // false, which leads the scene postfix towards AlternateRange.
            ContainerEmulationSync = Config.Bind<bool>("SYNCHRONIZE", "ContainerEmulationSync", true, "Sync config with craft from container config. Only for supported Craft From Container.");
            AlternateRange = Config.Bind<float>("EMULATE CRAFT FROM CONTAINER", "AlternateRange", 0f, "Alternate manual Container range config.");
            AllowContainers_Ship = Config.Bind<bool>("EMULATE CRAFT FROM CONTAINER", "AllowContainers_Ship", true, "Emulate allow Ship container to pull resources");
            AllowContainers_Wagon = Config.Bind<bool>("EMULATE CRAFT FROM CONTAINER", "AllowContainers_Wagon", true, "Emulate allow Wagon container to pull resources");
            AllowContainers_Wood = Config.Bind<bool>("EMULATE CRAFT FROM CONTAINER", "AllowContainers_Wood", true, "Emulate allow Wooden Container to pull resources");
            AllowContainers_Reinforced = Config.Bind<bool>("EMULATE CRAFT FROM CONTAINER", "AllowContainers_Reinforced", true, "Emulate allow Reinforced Container to pull resources");
            AllowContainers_BlackMetal = Config.Bind<bool>("EMULATE CRAFT FROM CONTAINER", "AllowContainers_BlackMetal", true, "Emulate allow Black Metal Container to pull resources");
            AllowContainers_Personal = Config.Bind<bool>("EMULATE CRAFT FROM CONTAINER", "AllowContainers_Personal", false, "Emulate allow Personal Chest to pull resources");
            AllowContainers_Yuleklapp = Config.Bind<bool>("EMULATE CRAFT FROM CONTAINER", "AllowContainers_Yuleklapp", false, "Emulate allow Yuleklapp Chest to pull resources");
            AllowContainers_ItemDrawer = Config.Bind<bool>("EMULATE CRAFT FROM CONTAINER", "AllowContainers_ItemDrawer", false, "Emulate allow ItemDrawers Chest to pull resources");
            AllowContainers_Warded = Config.Bind<bool>("EMULATE CRAFT FROM CONTAINER", "AllowContainers_Warded", false, "Emulate allow Warded Container to pull resources");
            AllowContainers_InUse = Config.Bind<bool>("EMULATE CRAFT FROM CONTAINER", "AllowContainers_InUse", false, "Emulate allow container being use by player to pull resources");

            // KeyboardShortcut entries are written to the cfg file as key names, so users can
            // rebind them there.
            KBDeltaSmall = Config.Bind("KEYBOARD SHORTCUT", "KeyboardDelta_10", new KeyboardShortcut(KeyCode.LeftShift), new ConfigDescription("Keyboard shortcut amount +/- 10. List at https://docs.unity3d.com/ScriptReference/KeyCode.html"));
            KBDeltaMedium = Config.Bind("KEYBOARD SHORTCUT", "KeyboardDelta_100", new KeyboardShortcut(KeyCode.LeftControl), new ConfigDescription("Keyboard shortcut amount +/- 100. List at https://docs.unity3d.com/ScriptReference/KeyCode.html"));
            JYAmountPlus = Config.Bind("GAMEPAD SHORTCUT", "GamePadAmount_Plus", "JoyDPadRight", "GamePad amount plus. List at https://valheim-modding.github.io/Jotunn/data/input/input-list.html");
            JYAmountMinus = Config.Bind("GAMEPAD SHORTCUT", "GamePadAmount_Minus", "JoyDPadLeft", "GamePad amount minus. List at https://valheim-modding.github.io/Jotunn/data/input/input-list.html");
            JYDeltaSmall = Config.Bind("GAMEPAD SHORTCUT", "GamePadDelta_10", "JoyButtonA", "GamePad shortcut amount +/- 10. List at https://valheim-modding.github.io/Jotunn/data/input/input-list.html");
            JYDeltaMedium = Config.Bind("GAMEPAD SHORTCUT", "GamePadDelta_100", "JoyRStick", "GamePad shortcut amount +/- 100. List at https://valheim-modding.github.io/Jotunn/data/input/input-list.html");

            // The settings above are new, so the next world load adds their change handlers.
            SettingHandlersAdded = false;
            // The logger is handed to Multicraft before patching, because every patch and sync
            // method below logs through Multicraft.DeLogger.
            Multicraft.DeLogger = Logger;
            // PatchAll scans this assembly for the [HarmonyPatch] classes nested below and applies
            // all of them at once; there is no per-patch enable switch.
            harmony.PatchAll();
        }
        /* ------------------- Awake ------------------- */

        private static void UpdateConfigEmulation()
        {
            // Called from the SettingChanged handlers of AlternateRange and every AllowContainers
            // entry. It re-resolves the range source in the same priority as the scene postfix
            // (the ClientSync_VPlus plugin, then ClientSync_Adent, then the configured general
            // entry, then AlternateRange) and afterwards refreshes the buffers and the status
            // entries.
            if (Multicraft.IsRunning_Valheimplus)
            {
                if (ContainerEmulationSync.Value)
                {
                    // Only the side effects matter here: the sync rewrites RangeToCount and may
                    // overwrite the AllowContainers entries from the other plugin's settings.
                    _ = ClientSync_VPlus();
                    Multicraft.DeLogger.LogMessage("Vplus+ config updated with emulation sync enabled");
                }
                else
                {
                    Multicraft.DeLogger.LogMessage("Vplus+ config updated with emulation sync disabled");
                }
            }
            else if (Multicraft.IsRunning_Aedenthorn)
            {
                if (ContainerEmulationSync.Value)
                {
                    _ = ClientSync_Adent();
                    Multicraft.DeLogger.LogMessage("Adent's config updated with emulation sync enabled");
                }
                else
                {
                    Multicraft.DeLogger.LogMessage("Adent's config updated with emulation sync disabled");
                }
            }
            else
            {
                if (Multicraft.IsRunning_General)
                {
                    // Re-reads the range from the named plugin's float entry. If the plugin or
                    // entry cannot be found, RangeToCount keeps its previous value.
                    if (Chainloader.PluginInfos.TryGetValue(ExtendedContainerGUID.Value, out PluginInfo pluginInfo))
                    {
                        if (pluginInfo.Instance.Config.TryGetEntry(ExtendedConfigSection.Value, ExtendedConfigKeys.Value, out ConfigEntry<float> configEntry))
                        {
                            Multicraft.RangeToCount = configEntry.Value;
                            Multicraft.DeLogger.LogMessage("Preset Config has been updated.");
                        }
                    }
                }
                else
                {
                    // Reached when no external plugin was detected, so the user's AlternateRange
                    // becomes the search radius directly.
                    Multicraft.RangeToCount = AlternateRange.Value;
                    Multicraft.DeLogger.LogMessage("Alternate Config has been updated.");
                }
            }

            // The buffers are copied after the range step, so flags just rewritten by a sync reach
            // the Multicraft fields that the container filters read.
            UpdateBufferClient();
            UpdateCustomSupportStatus();
        }

        /// <summary>
        /// Mirrors the detection flags into the four status entries. Writing a value that differs
        /// from the current one fires that entry's SettingChanged handler, which simply reapplies
        /// the same values.
        /// </summary>
        private static void UpdateCustomSupportStatus()
        {
            ProjectAuga.Value = Multicraft.IsRunning_ProjectAuga;
            ValheimPlus.Value = Multicraft.IsRunning_Valheimplus;
            Aedenthorn.Value = Multicraft.IsRunning_Aedenthorn;
            GeneralSet.Value = Multicraft.IsRunning_General;

        }

        /// <summary>
        /// Copies all ten container-type flags into Multicraft's buffer fields, which the container
        /// filters read.
        /// </summary>
        private static void UpdateBufferClient()
        {
            Multicraft.AllowContainersBuff_Ship = AllowContainers_Ship.Value;
            Multicraft.AllowContainersBuff_Wagon = AllowContainers_Wagon.Value;
            Multicraft.AllowContainersBuff_Warded = AllowContainers_Warded.Value;
            Multicraft.AllowContainersBuff_Wood = AllowContainers_Wood.Value;
            Multicraft.AllowContainersBuff_Reinforced = AllowContainers_Reinforced.Value;
            Multicraft.AllowContainersBuff_BlackMetal = AllowContainers_BlackMetal.Value;
            Multicraft.AllowContainersBuff_Personal = AllowContainers_Personal.Value;
            Multicraft.AllowContainersBuff_Yuleklapp = AllowContainers_Yuleklapp.Value;
            Multicraft.AllowContainersBuff_InUse = AllowContainers_InUse.Value;
            Multicraft.AllowContainersBuff_ItemDrawer = AllowContainers_ItemDrawer.Value;
        }

        /* ------------------- OnDestroy ------------------- */
        public void OnDestroy()
        {
            // Unpatching by this instance's Id leaves patches from other plugins on the same
            // methods in place.
            harmony.UnpatchAll(harmony.Id);
        }
        /* ------------------- OnDestroy ------------------- */

        /* ------------------- Update ------------------- */
        public void Update()
        {
            // Runs every frame, but does nothing until the plugin is enabled, the local player
            // exists, the inventory has been cached by the Show patch and the MultiCraft button
            // has been built.
            if ((!PluginEnable.Value || Player.m_localPlayer == null || Multicraft.myInventory == null) || !Multicraft.IsMultiCraftButtonReady()) { return; }

            // UIShown provides edge detection, so the reset below runs once on entering the craft
            // tab rather than every frame. Resetting RecipeNameBuffers to a single space makes it
            // differ from RecipeNameCurrent, which forces the refresh block at the end of Update
            // to run again.
            if (Multicraft.GUI.InCraftTab())
            {
                if (!Multicraft.UIShown)
                {
                    Multicraft.UIShown = true;
                    ButtonTypeBuffer = ButtonShowType.BUTTON_TYP_MULT;
                    Multicraft.OnStopButtonPressed();
                    Multicraft.RecipeNameBuffers = " ";
                }
                // Gamepad input for the amount is polled only while the craft tab is showing.
                Multicraft.UpdateGamepad();
            }

            /* Hide MultiCraft Ui when not in crafting tab */
            else
            {
                // Leaving the tab clears the run and sets CURRENTMAXIMUM to -1, the marker that
                // SetupRequirementList treats as not yet computed and that the refresh block below
                // skips.
                if (Multicraft.UIShown)
                {
                    Multicraft.UIShown = false;
                    ButtonTypeBuffer = ButtonShowType.BUTTON_TYP_HIDE;
                    Multicraft.OnStopButtonPressed();
                    Multicraft.RecipeNameBuffers = " ";
                    Multicraft.CURRENTMAXIMUM = -1;
                    Multicraft.ResetCurrentAmount();
                    Multicraft.GamepadStats = false;
                    Multicraft.SetCraftingCompleted("");
                }
            }

            /* Crafting Progress */
            if (Multicraft.InProgress)
            {
                // A step happens only when the game's craft time has passed since CraftingStart
                // and the game's own progress bar has closed, so the next craft never starts on
                // top of one still in progress.
                if (Time.time - Multicraft.CraftingStart >= Multicraft.GUI.m_craftDuration && !Multicraft.GUI.m_craftProgressBar.gameObject.activeInHierarchy)
                {
                    // DeductAmount is set each time this loop presses the craft button, so a count
                    // is taken off only for crafts the loop started. Example: CURRENTAMOUNT 2 and
                    // CURRENTMAXIMUM 5 become 1 and 4 and the button is pressed again; on the next
                    // pass they become 0 and 3, the completed message is shown, the run stops, and
                    // CURRENTAMOUNT is set back to 1 because 3 more can still be made.
                    if (Multicraft.DeductAmount)
                    {
                        Multicraft.DeductAmount = false;
                        Multicraft.CURRENTAMOUNT--;
                        Multicraft.CURRENTMAXIMUM--;
                        Multicraft.UpdateCraftingAmount();
                        if (!(Multicraft.CURRENTAMOUNT > 0))
                        {
                            Multicraft.SetCraftingCompleted("Crafting\n <color=yellow>" + Multicraft.RecipeNameCurrent + "</color> \nCompleted");
                        }
                    }
                    if (Multicraft.CURRENTAMOUNT > 0)
                    {
                        /* Stop Crafting if it cause overload by invoking as FAST as possible on Fail */
                        if (Multicraft.myInventory.HaveEmptySlot())
                        {
                            Multicraft.DeductAmount = true;
                            Multicraft.CraftingStart = Time.time;
                            Multicraft.GUI.m_craftButton.GetComponent<Button>().onClick.Invoke();
                            return;
                        }
                        Multicraft.CenterMsg("MultiCraft Minimum One <color=#00ff00>Extra</color> Empty Slot");
                    }
                    // Reached when the count runs out or there is no free slot. If resources still
                    // allow more crafts, the amount is preset to 1 for the next run.
                    Multicraft.OnStopButtonPressed();
                    if (Multicraft.CURRENTMAXIMUM > 0)
                    {
                        Multicraft.CURRENTAMOUNT = 1;
                        Multicraft.UpdateCraftingAmount();
                    }
                }
            }
            else
            {
                /* Button UI Behaviour */
                if (Multicraft.CURRENTMAXIMUM >= 0 && Multicraft.RecipeNameBuffers != Multicraft.RecipeNameCurrent)
                {
                    Multicraft.RecipeNameBuffers = Multicraft.RecipeNameCurrent;
                    if (Multicraft.CURRENTMAXIMUM > 0)
                    {
                        Multicraft.CURRENTAMOUNT = 1;
                        Multicraft.ShowCraftableText(Multicraft.colorONS);
                    }
                    else
                    {
                        Multicraft.CURRENTAMOUNT = 0;
                        Multicraft.ShowCraftableText(Multicraft.colorOFF);
                    }
                    Multicraft.UpdateCraftingAmount();
                    Multicraft.SetCraftingCompleted("");
                }
            }
        }
        /* ------------------- Update ------------------- */

        /* ------------------- READ CRAFT FROM CONTAINER : ValheimPlus ------------------- */
        private static bool ClientSync_VPlus()
        {
            // Parses the other plugin's cfg file as text rather than its live config entries,
            // reading only the [craftfromchest] section. It returns true when the section reports
            // enabled=true and the read ends at end of file, or ends on a line matching none of
            // the seven keys after all seven were counted. If a section header comes first,
            // testBreakout is set and the method returns false.
            bool craftFromChestEnabled = false;
            if (Chainloader.PluginInfos.TryGetValue("org.bepinex.plugins.valheim_plus", out PluginInfo pluginInfo))
            {
                if (!Multicraft.IsRunning_Valheimplus)
                {
                    Multicraft.DeLogger.LogMessage($"{pluginInfo.Instance.Info.Metadata.GUID} | {pluginInfo.Instance.Info.Metadata.Name} | Version: {pluginInfo.Instance.Info.Metadata.Version} | CLIENT DETECTED");
                }

                if (!ContainerEmulationSync.Value)
                {
                    Multicraft.DeLogger.LogMessage("Auto config sync not enabled. Config sync bypassed.");

                    return false;
                }

                // The file is looked for next to this plugin's own config file, in the BepInEx
                // config directory.
                string vPlusConfigPath = System.IO.Path.GetDirectoryName(Paths.BepInExConfigPath) + System.IO.Path.DirectorySeparatorChar + "valheim_plus.cfg";
                if (!File.Exists(vPlusConfigPath))
                {
                    Multicraft.DeLogger.LogMessage("Valheim+ unable to loacte valheim_plus.cfg file.");
                    return false;
                }

                List<string> lines = File.ReadAllLines(vPlusConfigPath).ToList();
                bool getConfig = false;
                bool testBreakout = false;
                bool checkConfig;
                int totalConfigFound = 0;
                foreach (string line in lines)
                {
                    // Lines starting with a semicolon are INI comments and are skipped before any
                    // matching.
                    if (line.StartsWith(";"))
                    {
                        continue;
                    }

                    // Spaces are removed and case is folded, so "Enabled = True" compares as
                    // "enabled=true".
                    string compareConfig = line.Replace(" ", "");
                    compareConfig = compareConfig.ToLower();

                    if (!getConfig)
                    {
                        if (compareConfig == "[craftfromchest]")
                        {
                            getConfig = true;
                        }
                    }
                    else
                    {
                        if (compareConfig.StartsWith("["))
                        {
                            testBreakout = true;
                            break;
                        }

                        // Keys are matched with Contains and tested in this order, and each value
                        // is true when the line contains "true" anywhere, so "range=" style
                        // matching depends on no earlier key text appearing inside a later key's
                        // line.
                        if (compareConfig.Contains("enabled="))
                        {
                            craftFromChestEnabled = compareConfig.Contains("true");

                            if (craftFromChestEnabled)
                            {
                                totalConfigFound++;
                            }
                            else
                            {
                                // A disabled section stops the read; craftFromChestEnabled stays
                                // false, so the range becomes -1 below.
                                break;
                            }
                        }
                        else if (compareConfig.Contains("disablecookingstation="))
                        {
                            // The setting is inverted: disablecookingstation=false gives
                            // Valheimplus_AllowCauldron true, which lets GetAvailableItems search
                            // containers around a cauldron.
                            checkConfig = compareConfig.Contains("true");
                            Multicraft.Valheimplus_AllowCauldron = !checkConfig;
                            totalConfigFound++;

                        }
                        else if (compareConfig.Contains("checkfromworkbench="))
                        {
                            checkConfig = compareConfig.Contains("true");

                            Multicraft.Valheimplus_CheckWorkbench = checkConfig;
                            totalConfigFound++;
                        }
                        else if (compareConfig.Contains("ignoreprivateareacheck="))
                        {
                            checkConfig = compareConfig.Contains("true");

                            AllowContainers_Warded.Value = checkConfig;
                            totalConfigFound++;
                        }
                        else if (compareConfig.Contains("range="))
                        {
                            // Example: "range=20" becomes "20" and sets RangeToCount to 20.
                            // "range=20.5" fails int.TryParse, so RangeToCount and the container
                            // preset are left as they were, but the key still counts towards the
                            // seven.
                            compareConfig = compareConfig.Replace("range=", "");

                            if (int.TryParse(compareConfig, out int rangeValue))
                            {
                                Multicraft.RangeToCount = rangeValue;

                                // A parsed range also forces a fixed container-type preset,
                                // overwriting the user's entries for those types.
                                AllowContainers_Wood.Value = true;
                                AllowContainers_Reinforced.Value = true;
                                AllowContainers_BlackMetal.Value = true;
                                AllowContainers_Personal.Value = false;
                                AllowContainers_Yuleklapp.Value = false;
                                AllowContainers_InUse.Value = false;
                                AllowContainers_ItemDrawer.Value = true;
                            }

                            totalConfigFound++;
                        }
                        else if (compareConfig.Contains("allowcraftingfromcarts="))
                        {
                            checkConfig = compareConfig.Contains("true");

                            AllowContainers_Wagon.Value = checkConfig;
                            // Cart and ship flags are written to both the entry and its buffer
                            // field, so they take effect before UpdateBufferClient next runs.
                            Multicraft.AllowContainersBuff_Wagon = checkConfig;

                            totalConfigFound++;
                        }
                        else if (compareConfig.Contains("allowcraftingfromships="))
                        {
                            checkConfig = compareConfig.Contains("true");

                            AllowContainers_Ship.Value = checkConfig;
                            Multicraft.AllowContainersBuff_Ship = checkConfig;

                            totalConfigFound++;
                        }
                        else if (totalConfigFound >= 7)
                        {
                            break;
                        }
                    }
                }

                if (testBreakout)
                {
                    Multicraft.DeLogger.LogMessage("Valheim+ unexpected config read breakout.");
                }
                else if (!craftFromChestEnabled)
                {
                    // The -1 range is the signal the scene postfix checks to fall back to
                    // AlternateRange.
                    Multicraft.RangeToCount = -1;
                    Multicraft.DeLogger.LogMessage("Valheim+ Craft From Chest Config Disabled");
                }
                else
                {
                    if (!Multicraft.IsRunning_Valheimplus)
                    {
                        Multicraft.DeLogger.LogMessage($"Valheim+ {pluginInfo.Instance.Info.Metadata.GUID} | Version: {pluginInfo.Instance.Info.Metadata.Version} | Range: {Multicraft.RangeToCount} | SUCCESS");
                    }
                    // Set only on success, which is why the detection log above prints only before
                    // the first successful sync.
                    Multicraft.IsRunning_Valheimplus = true;

                    return true;
                }
            }

            return false;
        }
        /* ------------------- READ CRAFT FROM CONTAINER : ValheimPlus ------------------- */

        /* ------------------- READ CRAFT FROM CONTAINER : Adent ------------------- */
        private static bool ClientSync_Adent()
        {
            // Reads the other plugin's live config entries through its ConfigFile rather than a
            // file. It returns true only when its General/Enabled entry is true and a float
            // General/ContainerRange entry exists. With sync off, it returns false and leaves
            // RangeToCount untouched; a missing Enabled entry counts as disabled.
            if (Chainloader.PluginInfos.TryGetValue("aedenthorn.CraftFromContainers", out PluginInfo pluginInfo))
            {
                if (!Multicraft.IsRunning_Aedenthorn)
                {
                    Multicraft.DeLogger.LogMessage($"{pluginInfo.Instance.Info.Metadata.GUID} | {pluginInfo.Instance.Info.Metadata.Name} | Version: {pluginInfo.Instance.Info.Metadata.Version} | CLIENT DETECTED");
                }
                if (!ContainerEmulationSync.Value)
                {
                    Multicraft.DeLogger.LogMessage("Auto Config Sync Not Enabled. Config Sync Bypassed.");
                }
                else
                {
                    bool pluginEnabled = false;
                    if (pluginInfo.Instance.Config.TryGetEntry("General", "Enabled", out ConfigEntry<bool> configEntryVar))
                    {
                        pluginEnabled = configEntryVar.Value;
                    }

                    if (pluginEnabled)
                    {
                        if (pluginInfo.Instance.Config.TryGetEntry("Container Types", "IgnoreShipContainers", out ConfigEntry<bool> configEntryVarContainerShip))
                        {
                            // Each Ignore setting is inverted into an Allow entry. Example:
                            // IgnoreShipContainers=true sets AllowContainers_Ship to false. If an
                            // entry is missing, that Allow entry keeps its current value.
                            AllowContainers_Ship.Value = !configEntryVarContainerShip.Value;
                        }

                        if (pluginInfo.Instance.Config.TryGetEntry("Container Types", "IgnoreWagonContainers", out ConfigEntry<bool> configEntryVarContainerWagon))
                        {
                            AllowContainers_Wagon.Value = !configEntryVarContainerWagon.Value;
                        }

                        if (pluginInfo.Instance.Config.TryGetEntry("Container Types", "IgnoreWoodChests", out ConfigEntry<bool> configEntryVarContainerWood))
                        {
                            AllowContainers_Wood.Value = !configEntryVarContainerWood.Value;
                        }

                        if (pluginInfo.Instance.Config.TryGetEntry("Container Types", "IgnoreReinforcedChests", out ConfigEntry<bool> configEntryVarContainerReinforce))
                        {
                            AllowContainers_Reinforced.Value = !configEntryVarContainerReinforce.Value;
                        }

                        if (pluginInfo.Instance.Config.TryGetEntry("Container Types", "IgnoreBlackMetalChests", out ConfigEntry<bool> configEntryVarContainerBlackMetal))
                        {
                            AllowContainers_BlackMetal.Value = !configEntryVarContainerBlackMetal.Value;
                        }

                        if (pluginInfo.Instance.Config.TryGetEntry("Container Types", "IgnorePrivateChests", out ConfigEntry<bool> configEntryVarContainerPrivate))
                        {
                            AllowContainers_Personal.Value = !configEntryVarContainerPrivate.Value;
                        }

                        if (pluginInfo.Instance.Config.TryGetEntry("General", "ContainerRange", out ConfigEntry<float> configEntryRange))
                        {
                            if (!Multicraft.IsRunning_Aedenthorn)
                            {
                                Multicraft.DeLogger.LogMessage($"{pluginInfo.Instance.Info.Metadata.GUID} | Version: {pluginInfo.Instance.Info.Metadata.Version} | Range: {configEntryRange.Value} | SUCCESS");
                            }

                            // Types the other plugin has no setting for are set to a fixed preset.
                            AllowContainers_Yuleklapp.Value = false;
                            AllowContainers_Warded.Value = false;
                            AllowContainers_InUse.Value = false;
                            AllowContainers_ItemDrawer.Value = true;

                            Multicraft.IsRunning_Aedenthorn = true;
                            Multicraft.RangeToCount = configEntryRange.Value;
                            return true;
                        }
                    }
                    else
                    {
                        // A disabled plugin sets the -1 range so the scene postfix falls back to
                        // AlternateRange.
                        Multicraft.RangeToCount = -1;
                        Multicraft.DeLogger.LogMessage($"{pluginInfo.Instance.Info.Metadata.Name} Config Has Been Disabled");
                    }
                }
            }
            return false;
        }
        /* ------------------- READ CRAFT FROM CONTAINER : Adent ------------------- */

        /* ------------------- READ CRAFT FROM CONTAINER : General ------------------- */
        private static bool ClientSync_General()
        {
            // Reads the range from the plugin, section and key named in this plugin's config,
            // without checking ContainerEmulationSync. The container-type entries are left as the
            // user set them, which is why the log asks the user to match them by hand.
            if (Chainloader.PluginInfos.TryGetValue(ExtendedContainerGUID.Value, out PluginInfo pluginInfo))
            {
                Multicraft.DeLogger.LogMessage($"{pluginInfo.Instance.Info.Metadata.GUID} | {pluginInfo.Instance.Info.Metadata.Name} | Version: {pluginInfo.Instance.Info.Metadata.Version} | CLIENT DETECTED");

                if (pluginInfo.Instance.Config.TryGetEntry(ExtendedConfigSection.Value, ExtendedConfigKeys.Value, out ConfigEntry<float> configEntryRange))
                {
                    Multicraft.IsRunning_General = true;
                    Multicraft.RangeToCount = configEntryRange.Value;
                    Multicraft.DeLogger.LogMessage($"{pluginInfo.Instance.Info.Metadata.GUID} | Version: {pluginInfo.Instance.Info.Metadata.Version} | Range: {configEntryRange.Value} | SUCCESS");
                    Multicraft.DeLogger.LogMessage("Please setup the MultiCraft emulation to match " + pluginInfo.Instance.Info.Metadata.Name + " plugin.");

                    return true;
                }
            }
            return false;
        }
        /* ------------------- READ CRAFT FROM CONTAINER : General ------------------- */

        /* ------------------- GET ITEM FROM CRAFT FROM CONTAINER ------------------- */
        private static float GetAvailableItems(Player localplayer, string itemname)
        {
            // Returns the player's count of the item plus, when RangeToCount is above 0, the
            // counts in every container GetNearbyContainers returns. The search centres on the
            // current crafting station if there is one, otherwise on the player. The result is a
            // float so that callers dividing by a cost get a fractional quotient to floor.
            int currentItems = 0;
            if (Multicraft.RangeToCount > 0)
            {
                List<Container> getcontainer = new List<Container>();

                CraftingStation currentStation = localplayer.GetCurrentCraftingStation();
                /* Nearby crafting station */
                if (currentStation != null)
                {
                    // The name carries Unity's "(Clone)" suffix for instantiated prefabs. When
                    // IsRunning_Valheimplus is set and Valheimplus_AllowCauldron is false, the
                    // list stays empty, so only the inventory is counted at a cauldron.
                    if (Multicraft.IsRunning_Valheimplus && currentStation.name == "piece_cauldron(Clone)")
                    {
                        if (Multicraft.Valheimplus_AllowCauldron)
                        {
                            getcontainer = GetNearbyContainers(currentStation.transform.position, Multicraft.RangeToCount);
                        }
                    }
                    else
                    {
                        getcontainer = GetNearbyContainers(currentStation.transform.position, Multicraft.RangeToCount);
                    }
                }
                /* Store player get item to see compatibility */
                else
                {
                    getcontainer = GetNearbyContainers(localplayer.transform.position, Multicraft.RangeToCount);
                }

                if (getcontainer.Count > 0)
                {
                    foreach (Container container in getcontainer)
                    {
                        currentItems += container.GetInventory().CountItems(itemname, -1, true);
                    }
                }
            }

            /* Player Inventory Counted */
            return localplayer.GetInventory().CountItems(itemname, -1, true) + currentItems;
        }
        /* ------------------- GET ITEM FROM CRAFT FROM CONTAINER ------------------- */

        /* ------------------- DEVELOPER LOGGER ------------------- */
        private static void DeveloperMessage(string message, string value)
        {
            // Writes only when DebugOutput is enabled, so the container-scan tracing below costs
            // nothing in normal play.
            if (DeveloperConsole.Value)
            {
                Multicraft.DeLogger.LogMessage("==================== " + message + ": " + value);
            }
        }

        public static float ReadChainloaderConfig(string pluginGUID, string pluginSection, string pluginKey)
        {
            // Returns -1 when the plugin is not loaded or has no float entry under that section
            // and key, so callers can test for a negative result.
            if (Chainloader.PluginInfos.TryGetValue(pluginGUID, out PluginInfo pluginInfo))
            {
                if (pluginInfo.Instance.Config.TryGetEntry(pluginSection, pluginKey, out ConfigEntry<float> outReturn))
                {
                    Multicraft.DeLogger.LogMessage($"{pluginGUID} | {pluginSection} | {pluginKey} | {outReturn.Value} | SUCCESS");
                    return outReturn.Value;
                }
                Multicraft.DeLogger.LogMessage($"{pluginGUID} | {pluginSection} | {pluginKey} | FAILED");
            }

            return -1;
        }


        /// <summary>
        /// Selects which button layout ShowMultiCraftUI displays.
        /// </summary>
        public enum ButtonShowType
        {
            BUTTON_TYP_MULT = 0,
            BUTTON_TYP_STOP = 1,
            BUTTON_TYP_JOY = 2,
            BUTTON_TYP_HIDE = 3,
        }
        /// <summary>
        /// Holds the layout to show after a cancel: MULT on entering the craft tab and HIDE on
        /// leaving it. OnCraftCancelPressed shows it and then resets it to MULT.
        /// </summary>
        public static ButtonShowType ButtonTypeBuffer = ButtonShowType.BUTTON_TYP_MULT;
        /// <summary>
        /// Filled by the Container Awake postfix and pruned by the OnDestroyed prefix. Entries can
        /// still compare equal to null after Unity destroys the object, so every reader has to skip
        /// those.
        /// </summary>
        private static List<Container> ContainerBufferList = new List<Container>();
        /* ------------------- DEVELOPER LOGGER ------------------- */

        /* ------------------- CAPTURE ITEM FROM CRAFT FROM CONTAINER ------------------- */
        internal static List<Container> GetNearbyContainers(Vector3 center, float distance)
        {
            DeveloperMessage("", "");
            DeveloperMessage("", "");
            List<Container> list = new List<Container>();

            Piece componentInParent;
            bool isAccessible = true;

            foreach (Container containerBuffer in ContainerBufferList)
            {
                // Unity's overloaded == treats destroyed objects as null, so containers destroyed
                // without OnDestroyed firing are skipped here.
                if (containerBuffer == null) { continue; }

                componentInParent = containerBuffer.GetComponentInParent<Piece>();
                float tDistance = Vector3.Distance(center, containerBuffer.transform.position);

                if (Multicraft.IsRunning_Valheimplus)
                {
                    bool isVagon = containerBuffer.GetComponentInParent<Vagon>() != null;
                    bool isShip = containerBuffer.GetComponentInParent<Ship>() != null;

                    // A container must sit under a Piece and must not already be in the result
                    // list.
                    if (componentInParent != null && !list.Contains(containerBuffer))
                    {
                        isAccessible = IsCompatible(containerBuffer);
                        if (!Multicraft.AllowContainersBuff_Warded)
                        {
                            // When warded containers are not allowed, the ward check is added on
                            // top of the CheckAccess result.
                            isAccessible = isAccessible && PrivateArea.CheckAccess(containerBuffer.gameObject.transform.position, 0f, flash: false, wardCheck: true);
                        }

                        /* Add Only Not Existed Container */
                        if (tDistance <= distance && isAccessible)
                        {
                            // A wagon or ship container is rejected when its flag is off. Other
                            // containers must have been placed by a player, but a ship container
                            // is accepted without that when ships are allowed.
                            if ((!isVagon || Multicraft.AllowContainersBuff_Wagon) && (!isShip || Multicraft.AllowContainersBuff_Ship))
                            {
                                if (componentInParent.IsPlacedByPlayer() || (isShip && Multicraft.AllowContainersBuff_Ship))
                                {
                                    list.Add(containerBuffer);
                                    DeveloperMessage("Allowed Container Buffer name", containerBuffer.name);
                                    DeveloperMessage("Allowed Container Buffer m_name", containerBuffer.m_name);
                                }
                            }
                        }
                    }
                }
                else
                {
                    /* Add Only Not Existed Container */
                    if (tDistance <= distance && componentInParent != null && IsCompatible(containerBuffer) && IsAllowed(containerBuffer))
                    {
                        list.Add(containerBuffer);
                        DeveloperMessage("Allowed Container Buffer name", containerBuffer.name);
                        DeveloperMessage("Allowed Container Buffer m_name", containerBuffer.m_name);
                    }
                }
            }

            DeveloperMessage("==================== Got", $"{list.Count} containers.");
            DeveloperMessage("", "");
            DeveloperMessage("", "");
            return list;
        }

        internal static bool IsContainerAvailable(Container container)
        {
            // Ward check without the wardCheck flag that the inline branch of GetNearbyContainers
            // passes.
            return PrivateArea.CheckAccess(container.transform.position, 0f, flash: false, wardCheck: false);
        }

        internal static bool IsCompatible(Container container)
        {
            // Calls the Container's CheckAccess through reflection with the local player's ID.
            // InfoContainer_CheckAccess and BuffPlayerID are set in the Player Start postfix, so
            // this must not run before the local player has started.
            return (bool)Multicraft.InfoContainer_CheckAccess.Invoke(container, new object[] { Multicraft.BuffPlayerID });
        }

        /// <summary>
        /// Rules are applied in order: the ward, then the in-use check, then the type. The first
        /// type that matches decides the result, from ship parent, then wagon, then m_name against
        /// Boxname entries 2 to 7; any other container is rejected.
        /// </summary>
        internal static bool IsAllowed(Container container)
        {
            /* Check For Privacy Area */
            if (!IsContainerAvailable(container))
            {
                if (!Multicraft.AllowContainersBuff_Warded)
                {
                    return false;
                }
            }

            /* Check For Container In Use, And Blocked - Valheim Plus */
            if (container.IsInUse() && !AllowContainers_InUse.Value)
            {
                // An in-use container is rejected only when this client is not the owner of its
                // network view; a container with no ZNetView is not rejected here.
                ZNetView nView = container.GetComponentInParent<ZNetView>();
                if (nView != null && !nView.IsOwner())
                {
                    return false;
                }
            }

            Ship shipCheck = container.GetComponentInParent<Ship>();
            if (shipCheck != null)
            {
                return Multicraft.AllowContainersBuff_Ship;
            }
            else if (container.m_wagon != null)
            {
                return Multicraft.AllowContainersBuff_Wagon;
            }
            else if (container.m_name == Multicraft.Boxname[2])
            {
                return Multicraft.AllowContainersBuff_Wood;
            }
            else if (container.m_name == Multicraft.Boxname[3])
            {
                return Multicraft.AllowContainersBuff_Reinforced;
            }
            else if (container.m_name == Multicraft.Boxname[4])
            {
                return Multicraft.AllowContainersBuff_BlackMetal;
            }
            else if (container.m_name == Multicraft.Boxname[5])
            {
                return Multicraft.AllowContainersBuff_Personal;
            }
            else if (container.m_name == Multicraft.Boxname[6])
            {
                return Multicraft.AllowContainersBuff_Yuleklapp;
            }
            else if (container.m_name == Multicraft.Boxname[7])
            {
                return Multicraft.AllowContainersBuff_ItemDrawer;
            }
            /* Ignore This Chest */
            /* Server Chest or Otherwork driver*/
            return false;
        }
        /* ------------------- CAPTURE ITEM FROM CRAFT FROM CONTAINER ------------------- */
        /* ================== Patch For Project Auga ================== */
        /* Prepare Project Auga Compatibility */
        [HarmonyPatch(typeof(ZNetScene), "Awake")]
        public static class ZNetScene_Awake_Patch
        {
            /// <summary>
            /// Runs after every ZNetScene Awake, that is on each world load, re-detecting the other
            /// plugins and re-reading their settings.
            /// </summary>
            [HarmonyPostfix]
            public static void Postfix(ZNetScene __instance)
            {
                if (__instance == null)
                {
                    return;
                }

                /* Detect Project AUGA Mod */
                if (Chainloader.PluginInfos.TryGetValue(Multicraft.ProjectAugaGUID, out PluginInfo pluginInfo))
                {
                    // When that plugin is loaded, the button lookups are switched to its names
                    // before the MultiCraft button is built.
                    Multicraft.IsRunning_ProjectAuga = true;
                    Multicraft.CraftButtonProgs = Multicraft.AugaButtonProgs;
                    Multicraft.CraftButtonTextName = Multicraft.AugaButtonTextName;
                    Multicraft.CraftButtonPanel = Multicraft.AugaButtonPanel;

                    Multicraft.DeLogger.LogMessage($"{pluginInfo.Instance.Info.Metadata.Name} | Version: {pluginInfo.Instance.Info.Metadata.Version} | SUCCESS");
                }

                // The else-if chain stops at the first sync that succeeds, so the ClientSync_VPlus
                // plugin takes priority over ClientSync_Adent, and both take priority over the
                // general entry.
                if (ClientSync_VPlus())
                {
                    Multicraft.DeLogger.LogMessage("Valheim+ Config Success");
                }
                else if (ClientSync_Adent())
                {
                    Multicraft.DeLogger.LogMessage("Aeden's Config Success");
                }
                else if (ClientSync_General())
                {
                    Multicraft.DeLogger.LogMessage("General Config Success");
                }

                // The fallback applies only when RangeToCount is -1 after the sync attempts.
                if (Multicraft.RangeToCount == -1)
                {
                    Multicraft.RangeToCount = AlternateRange.Value;

                    // A range of 0 or below disables container counting, so only the inventory is
                    // counted.
                    if (Multicraft.RangeToCount > 0)
                    {
                        Multicraft.DeLogger.LogMessage("No Craft From Container Detected or Sync option disabled | Switching to AlternateRange Config");
                    }
                    else
                    {
                        Multicraft.DeLogger.LogMessage("Craft From Container Failed | AUTO DETECTION TURNED OFF.");
                    }
                }
                // Buffers and status are refreshed on every load, after the sync has rewritten the
                // entries.
                UpdateBufferClient();
                UpdateCustomSupportStatus();

                // The handlers are added on the first world load only, so a later world load does
                // not add them again.
                if (SettingHandlersAdded) { return; }
                SettingHandlersAdded = true;

                // Edits to the status entries are reverted to the detected values.
                ProjectAuga.SettingChanged += delegate
                {
                    UpdateCustomSupportStatus();
                };

                ValheimPlus.SettingChanged += delegate
                {
                    UpdateCustomSupportStatus();
                };
                Aedenthorn.SettingChanged += delegate
                {
                    UpdateCustomSupportStatus();
                };

                GeneralSet.SettingChanged += delegate
                {
                    UpdateCustomSupportStatus();
                };

                // A change to the range or any container flag re-runs the full sync and buffer
                // refresh.
                AlternateRange.SettingChanged += delegate
                {
                    UpdateConfigEmulation();
                };
                AllowContainers_Ship.SettingChanged += delegate
                {
                    UpdateConfigEmulation();
                };
                AllowContainers_Wagon.SettingChanged += delegate
                {
                    UpdateConfigEmulation();
                };
                AllowContainers_Wood.SettingChanged += delegate
                {
                    UpdateConfigEmulation();
                };
                AllowContainers_Reinforced.SettingChanged += delegate
                {
                    UpdateConfigEmulation();
                };
                AllowContainers_BlackMetal.SettingChanged += delegate
                {
                    UpdateConfigEmulation();
                };
                AllowContainers_Personal.SettingChanged += delegate
                {
                    UpdateConfigEmulation();
                };
                AllowContainers_Yuleklapp.SettingChanged += delegate
                {
                    UpdateConfigEmulation();
                };
                AllowContainers_Warded.SettingChanged += delegate
                {
                    UpdateConfigEmulation();
                };
                AllowContainers_InUse.SettingChanged += delegate
                {
                    UpdateConfigEmulation();
                };
                AllowContainers_ItemDrawer.SettingChanged += delegate
                {
                    UpdateConfigEmulation();
                };
            }
        }
        /* ================== Patch For Project Auga ================== */

        /* ================== Patch For Player Scene Handler ================== */
        [HarmonyPatch(typeof(Player), "Start")]
        private static class Player_Start_Patch
        {
            /// <summary>
            /// For the local player only: it records the player ID and looks up the Container
            /// CheckAccess method that IsCompatible invokes. If the GUI was buffered by the
            /// InventoryGui Awake postfix and the button is not yet built, it builds the button
            /// once and clears the buffer.
            /// </summary>
            private static void Postfix(Player __instance)
            {
                if (!PluginEnable.Value || __instance == null || !__instance.IsPlayer()) { return; }
                if (__instance == Player.m_localPlayer)
                {
                    Multicraft.BuffPlayerID = __instance.GetPlayerID();
                    Multicraft.InfoContainer_CheckAccess = AccessTools.Method(typeof(Container), "CheckAccess");

                    if (Multicraft.GuiBuffer != null && !Multicraft.IsMultiCraftButtonReady())
                    {
                        if (Multicraft.ConstructButton(Multicraft.GuiBuffer))
                        {
                            Multicraft.DeLogger.LogMessage("MultiCraft Button Success");
                        }
                        else
                        {
                            Multicraft.DeLogger.LogMessage("MultiCraft Button Failed");
                        }

                        Multicraft.GuiBuffer = null;
                    }
                }
            }
        }
        /* ================== Patch For Player Scene Handler ================== */

        /* ================== Buffer the UI to be placed in the scenes ================== */
        [HarmonyPatch(typeof(InventoryGui), "Awake")]
        private static class InventoryGui_Awake_Patch
        {
            private static void Postfix(InventoryGui __instance)
            {
                if (!PluginEnable.Value || __instance == null) { return; }
                // The GUI instance is stored here because the button is built only after the local
                // player exists.
                Multicraft.GuiBuffer = __instance;
            }
        }
        /* ================== Buffer the UI to be placed in the scenes ================== */

        /* ================== Prepare the instance for update data ================== */
        [HarmonyPatch(typeof(InventoryGui), "Show")]
        private static class InventoryGui_Show_Patch
        {
            /// <summary>
            /// Each time the inventory is shown, it caches the player inventory once, calls
            /// ConstructButton, and resets CURRENTMAXIMUM and RecipeNameBuffers so the next
            /// requirement list recomputes the maximum and Update refreshes the amount.
            /// </summary>
            private static void Postfix(InventoryGui __instance, Container container, int activeGroup)
            {
                if (__instance == null) { return; }

                // With the plugin off the button background is hidden if the button was built, and
                // nothing is built.
                if (!PluginEnable.Value)
                {
                    // With the plugin off, only the background of an already built button is
                    // hidden.
                    if (Multicraft.IsMultiCraftButtonReady()) Multicraft.SetVisible(Multicraft.BACKGROUND.gameObject, false);
                    return;
                }

                if (Multicraft.myInventory == null)
                {
                    Multicraft.myInventory = Player.m_localPlayer.GetInventory();
                }

                /* Insert the C.R.A.F.T button after the crafting button */
                Multicraft.ConstructButton(__instance);

                /* Set as initial */
                Multicraft.CURRENTMAXIMUM = -1;
                Multicraft.RecipeNameBuffers = " ";

                /* Joystick Check */
                if (ZInput.IsGamepadActive())
                {
                    Multicraft.GamepadStats = !ZInput.IsGamepadActive();
                }
            }
        }
        /* ================== Prepare the instance for update data ================== */

        /* ================== Call from exit the crafting window ================== */
        [HarmonyPatch(typeof(InventoryGui), "Hide")]
        private static class InventoryGui_Hide_Patch
        {
            private static void Postfix()
            {
                if (!PluginEnable.Value) { return; }

                if (Multicraft.IsMultiCraftButtonReady())
                {
                    // Closing the inventory clears the chosen amount, provided the button exists.
                    Multicraft.ResetCurrentAmount();
                }
            }
        }
        /* ================== Call from exit the crafting window ================== */

        /* ================== Call from set the ingridients in the crafting window ================== */
        [HarmonyPatch(typeof(InventoryGui), "SetupRequirementList")]
        private static class InventoryGui_SetupRequirementList_Patch
        {
            /// <summary>
            /// Computes CURRENTMAXIMUM for the selected recipe, unless a run is in progress (Update
            /// counts it down then). Example: a recipe needs 2 wood and 3 stone, and 9 wood and 7
            /// stone are available, including containers. That gives floor(9/2)=4 and floor(7/3)=2;
            /// starting from -1 the first sets 4 and the minimum lowers it to 2.
            /// </summary>
            private static void Postfix(InventoryGui __instance, int quality, Player player, bool allowedQuality, ref KeyValuePair<Recipe, ItemDrop.ItemData> ___m_selectedRecipe)
            {
                if (!PluginEnable.Value || __instance == null || player == null) { return; }

                Multicraft.ShowNoCostText();

                if (allowedQuality && !Multicraft.InProgress)
                {
                    /* Check the maximum amount first */
                    int multiAmount = 0;
                    bool oneIngredient = ___m_selectedRecipe.Key.m_requireOnlyOneIngredient;
                    Piece.Requirement[] resRequirements = ___m_selectedRecipe.Key.m_resources;

                    if (oneIngredient)
                    {
                        // A one-ingredient recipe keeps only materials the player knows, and its
                        // maximum is the sum of the per-material multipliers: with 1 A or 2 B
                        // required, 3 A and 4 B give 3+2=5.
                        List<Piece.Requirement> itemFiltered = new List<Piece.Requirement>();
                        foreach (Piece.Requirement requirement in resRequirements)
                        {
                            if (player.IsKnownMaterial(requirement.m_resItem.m_itemData.m_shared.m_name))
                            {
                                itemFiltered.Add(requirement);
                            }
                        }
                        resRequirements = itemFiltered.ToArray();
                    }

                    for (int i = 0; i < resRequirements.Length; i++)
                    {
                        // Requirements with no cost at this quality level are skipped. If none
                        // remain in a normal recipe, CURRENTMAXIMUM stays -1.
                        int resAmount = resRequirements[i].GetAmount(quality);
                        if (resAmount > 0)
                        {
                            string itemName = resRequirements[i].m_resItem.m_itemData.m_shared.m_name;
                            float itemCost = resRequirements[i].GetAmount(quality);
                            float itemHave = GetAvailableItems(player, itemName);
                            int itemMultiplier = Mathf.FloorToInt(itemHave / itemCost);
                            if (itemMultiplier < 0)
                            {
                                continue;
                            }
                            if (oneIngredient)
                            {
                                multiAmount += itemMultiplier;
                                continue;
                            }
                            // The minimum can only go down, so this relies on CURRENTMAXIMUM
                            // having been reset to -1 beforehand by SetRecipe, Show or leaving the
                            // tab.
                            if (Multicraft.CURRENTMAXIMUM < 0)
                            {
                                Multicraft.CURRENTMAXIMUM = itemMultiplier;
                            }
                            if (itemMultiplier < Multicraft.CURRENTMAXIMUM)
                            {
                                Multicraft.CURRENTMAXIMUM = itemMultiplier;
                            }
                        }
                    }

                    if (oneIngredient)
                    {
                        Multicraft.CURRENTMAXIMUM = multiAmount;
                    }
                }

                /* Set New Recipe Name To Buffer */
                if (Multicraft.RecipeNameCurrent != __instance.m_recipeName.text)
                {
                    Multicraft.RecipeNameCurrent = __instance.m_recipeName.text;
                }
            }
        }


        [HarmonyPatch(typeof(InventoryGui), "SetupRequirement", new Type[] { typeof(Transform), typeof(Piece.Requirement), typeof(Player), typeof(bool), typeof(int) })]
        private static class InventoryGui_SetupRequirement_Patch
        {
            // When ShowRequiredBelowIcon is on, it rewrites each requirement icon's res_amount
            // text as "cost/have", where have includes containers. Example: a cost of 3 with
            // CURRENTAMOUNT 4 and 20 available shows "12/20".
            private static void Postfix(Transform elementRoot, Piece.Requirement req, Player player, bool craft, int quality)
            {
                if (!PluginEnable.Value || !ShowIconRequirement.Value) { return; }

                if (!(elementRoot == null || req == null) && player != null)
                {
                    string itemName = req.m_resItem.m_itemData.m_shared.m_name;
                    float itemCost = req.GetAmount(quality);
                    float itemHave = GetAvailableItems(player, itemName);

                    if (Multicraft.CURRENTAMOUNT > 0)
                    {
                        itemCost = itemCost * Multicraft.CURRENTAMOUNT;
                    }

                    TMP_Text reqAmount = elementRoot.transform.Find("res_amount").GetComponent<TMP_Text>();
                    reqAmount.text = string.Format("{0}/{1}", itemCost, itemHave);
                    return;
                }

                // Reached when the element, the requirement or the player is null.
                INTERVAL_ERROR = Multicraft.DeLog("InventoryGui_SetupRequirement_Patch Failed", INTERVAL_ERROR);
            }
        }
        /* ================== Patch For Setting Up A Recipe ================== */

        /* ================== Reset Maximum Craftable When Reset Recipe ================== */
        [HarmonyPatch(typeof(InventoryGui), "SetRecipe")]
        private static class InventoryGui_SetRecipe_Patch
        {
            /// <summary>
            /// Selecting a recipe resets the maximum and the amount, but not during a run, which
            /// the change would disturb.
            /// </summary>
            private static void Postfix(InventoryGui __instance, int index, bool center)
            {
                if (!PluginEnable.Value || __instance == null) { return; }

                /* Don't Change Current Amount and Interupt Crafting */
                if (!Multicraft.InProgress && Multicraft.IsMultiCraftButtonReady())
                {
                    /* Reset Maximum Craftable */
                    Multicraft.CURRENTMAXIMUM = -1;
                    Multicraft.ResetCurrentAmount();
                }
            }
        }
        /* ================== Reset Maximum Craftable When Reset Recipe ================== */

        /* ================== Patch When Button Craft Crafting Is Pressed ================== */
        [HarmonyPatch(typeof(InventoryGui), "OnCraftPressed")]
        private static class InventoryGui_OnCraftPressed_Patch
        {
            /// <summary>
            /// Runs for the user's press and for every press Update makes. Returning false skips
            /// the game's own craft handler, so in the craft tab crafting is blocked until an
            /// amount above 0 is set. Outside the craft tab the press passes through unchanged.
            /// </summary>
            private static bool Prefix(InventoryGui __instance, ref Recipe ___m_craftRecipe, ref KeyValuePair<Recipe, ItemDrop.ItemData> ___m_selectedRecipe)
            {
                if (!PluginEnable.Value) { return true; }

                if (__instance.InCraftTab())
                {
                    if (!(Multicraft.CURRENTAMOUNT > 0))
                    {
                        Multicraft.CenterMsg("Set Current Crafting Amount");
                        return false;
                    }
                    Multicraft.InProgress = true;
                    Multicraft.ShowMultiCraftUI(ButtonShowType.BUTTON_TYP_STOP);
                    Multicraft.SetCraftingCompleted("");
                }
                return true;
            }
        }
        /* ================== Patch When Button Craft Crafting Is Pressed ================== */

        /* ================== Patch When Button Exit Crafting Is Pressed ================== */
        [HarmonyPatch(typeof(InventoryGui), "OnCraftCancelPressed")]
        private static class InventoryGui_OnCraftCancelPressed_Patch
        {
            /// <summary>
            /// Restores the buffered button layout and clears InProgress and DeductAmount, so the
            /// next Update does not step the run.
            /// </summary>
            private static void Postfix(InventoryGui __instance)
            {
                if (!PluginEnable.Value) { return; }

                if (__instance.InCraftTab())
                {
                    Multicraft.ShowMultiCraftUI(ButtonTypeBuffer);
                    ButtonTypeBuffer = ButtonShowType.BUTTON_TYP_MULT;
                }
                else
                {
                    Multicraft.ShowMultiCraftUI(ButtonShowType.BUTTON_TYP_HIDE);
                    ButtonTypeBuffer = ButtonShowType.BUTTON_TYP_MULT;
                }
                Multicraft.DeductAmount = false;

                Multicraft.InProgress = false;
            }
        }
        /* ================== Patch When Button Exit Crafting Is Pressed ================== */

        /* ================== Patch For Setting Up New Recipe ================== */
        [HarmonyPatch(typeof(InventoryGui), "OnSelectedRecipe")]
        private static class InventoryGui_OnSelectedRecipe_Patch
        {
            /// <summary>
            /// Choosing another recipe stops a running batch and forces the amount to refresh for
            /// the new recipe.
            /// </summary>
            private static void Postfix(ref InventoryGui __instance, GameObject button)
            {
                if (!PluginEnable.Value || __instance == null) { return; }

                if (Multicraft.InProgress)
                {
                    Multicraft.OnStopButtonPressed();
                }

                Multicraft.RecipeNameBuffers = " ";
            }
        }
        /* ================== Patch For Setting Up New Recipe ================== */

        /* ================== Patch to detect changes recipe through gamepad ================== */
        [HarmonyPatch(typeof(InventoryGui), "UpdateRecipeGamepadInput")]
        private static class InventoryGui_UpdateRecipeGamepadInput_Patch
        {
            /// <summary>
            /// During a run, moving the recipe selection up or down with the gamepad stops it. With
            /// IsRunning_ProjectAuga set, the held state is checked through GetButton; otherwise
            /// only GetButtonDown is checked.
            /// </summary>
            private static void Postfix(InventoryGui __instance, ref List<KeyValuePair<Recipe, ItemDrop.ItemData>> ___m_availableRecipes)
            {
                if (!PluginEnable.Value || __instance == null) { return; }

                if (Multicraft.InProgress && (___m_availableRecipes.Count > 0))
                {
                    if (Multicraft.IsRunning_ProjectAuga)
                    {
                        if (ZInput.GetButton("JoyLStickDown") || ZInput.GetButton("JoyDPadDown"))
                        {
                            JoyStopPress();
                        }

                        if (ZInput.GetButton("JoyLStickUp") || ZInput.GetButton("JoyDPadUp"))
                        {
                            JoyStopPress();
                        }
                    }
                    else
                    {
                        if (ZInput.GetButtonDown("JoyLStickDown") || ZInput.GetButtonDown("JoyDPadDown") || ZInput.GetButtonDown("JoyLStickUp") || ZInput.GetButtonDown("JoyDPadUp"))
                        {
                            JoyStopPress();
                        }
                    }
                }
            }

            /// <summary>
            /// Also resets RecipeNameBuffers, so Update refreshes the amount for whichever recipe
            /// ends up selected.
            /// </summary>
            internal static void JoyStopPress()
            {
                if (Multicraft.InProgress)
                {
                    Multicraft.OnStopButtonPressed();
                }

                Multicraft.RecipeNameBuffers = " ";
            }
        }
        /* ================== Patch to detect changes recipe through gamepad ================== */

        [HarmonyPatch(typeof(Container), "Awake")]
        private static class Container_Awake_Patch
        {
            /* Container Checker */
            private static void Postfix(Container __instance, ZNetView ___m_nview)
            {

                // A container is buffered only when it has an inventory and a network view with a
                // ZDO, and when its name starts with "piece_" or "Container" or its ZDO has a
                // non-zero "creator" value. Containers that fail these tests are never searched.
                if (__instance != null && __instance.GetInventory() != null && ___m_nview?.GetZDO() != null && (__instance.name.StartsWith("piece_") || __instance.name.StartsWith("Container") || ___m_nview.GetZDO().GetLong("creator".GetStableHashCode(), 0L) != 0L))
                {
                    ContainerBufferList.Add(__instance);
                }
            }
        }

        [HarmonyPatch(typeof(Container), "OnDestroyed")]
        private static class Container_OnDestroyed_Patch
        {
            private static void Prefix(Container __instance)
            {
                // Removing the container here, before it is destroyed, keeps destroyed containers
                // out of later scans; List.Remove on an absent item just returns false.
                ContainerBufferList.Remove(__instance);
                DeveloperMessage("Container OnDestroyed name", __instance.name);
                DeveloperMessage("Container OnDestroyed m_name", __instance.m_name);
            }
        }
    }
}
