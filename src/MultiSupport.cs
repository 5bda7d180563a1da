/*
 * Detects three other BepInEx plugins by looking up their GUIDs in the Chainloader's table of
 * loaded plugins. Each result goes into a public static flag and into a config entry that the
 * caller passes in. Each Init method clears its flag first, so a repeated call reflects the
 * current table. Only the Auga check does more: it points MultiHelper's craft button panel,
 * progress and text names at Auga's UI object names, then logs the plugin's GUID and version.
 */
using BepInEx;
using BepInEx.Bootstrap;
using UnityEngine;
using UnityEngine.UI;
using static MultiCraft.MultiPad;
using BepInEx.Configuration;
using HarmonyLib;

namespace MultiCraft {
    internal class MultiSupport {

        // === auga's progress plus ===
        private static readonly string GUID_Auga = "randyknapp.mods.auga";
        private static readonly string AugaButtonPanel = "RightColumn";
        private static readonly string AugaButtonProgs = "CraftProgress";
        private static readonly string AugaButtonTextName = "Label";
        public static bool IsRunning_Auga = false;

        /// <summary>
        /// Returns the same value it writes into statusConfig, so callers can branch on the return
        /// value or read the setting; any earlier value in the config entry is overwritten, not
        /// combined.
        /// </summary>
        public static bool InitAuga(ref ConfigEntry<bool> statusConfig) {
            IsRunning_Auga = false;

            if (Chainloader.PluginInfos.TryGetValue(GUID_Auga, out PluginInfo pluginInfoAuga)) {
                IsRunning_Auga = true;
                // These three MultiHelper names are replaced only when Auga is found; otherwise
                // they keep whatever values they already had.
                MultiHelper.CraftButtonProgs = AugaButtonProgs;
                MultiHelper.CraftButtonTextName = AugaButtonTextName;
                MultiHelper.CraftButtonPanel = AugaButtonPanel;
                
                MultiHelper.DLog($"{pluginInfoAuga.Instance.Info.Metadata.GUID} | Version: {pluginInfoAuga.Instance.Info.Metadata.Version}", false);
            }

            statusConfig.Value = IsRunning_Auga;
            return IsRunning_Auga;
        }

        // === aedenthorn cfc ===
        private static readonly string GUID_Aeden = "aedenthorn.CraftFromContainers";
        public static bool IsRunning_Aeden = false;

        public static bool InitAeden(ref ConfigEntry<bool> statusConfig) {
            IsRunning_Aeden = false;

            if (Chainloader.PluginInfos.TryGetValue(GUID_Aeden, out PluginInfo pluginInfoAE)) {
                IsRunning_Aeden = true;

                MultiHelper.DLog($"{pluginInfoAE.Instance.Info.Metadata.GUID} | Version: {pluginInfoAE.Instance.Info.Metadata.Version}", false);
            }

            statusConfig.Value = IsRunning_Aeden;
            return IsRunning_Aeden;
        }

        // === valheim plus ===
        private static readonly string GUID_VPlus = "org.bepinex.plugins.valheim_plus";
        public static bool IsRunning_VPlus = false;

        public static bool InitVPlus(ref ConfigEntry<bool> statusConfig) {
            IsRunning_VPlus = false;

            if (Chainloader.PluginInfos.TryGetValue(GUID_VPlus, out PluginInfo pluginInfoVP)) {
                IsRunning_VPlus = true;

                MultiHelper.DLog($"{pluginInfoVP.Instance.Info.Metadata.GUID} | Version: {pluginInfoVP.Instance.Info.Metadata.Version}", false);
            }

            statusConfig.Value = IsRunning_VPlus;
            return IsRunning_VPlus;
        }
    }
}
