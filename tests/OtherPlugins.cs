// Small plug-ins of the tests' own, standing for the outside plug-ins the plug-in detects by GUID.
using BepInEx;

namespace MultiCraft.Tests
{
    /// <summary>
    /// Registers only the GUID; its settings come from valheim_plus.cfg, which SyncTests writes.
    /// </summary>
    [BepInPlugin("org.bepinex.plugins.valheim_plus", "Valheim Plus", "0.9.9")]
    public class FakeValheimPlus : BaseUnityPlugin { }

    [BepInPlugin("aedenthorn.CraftFromContainers", "Craft From Containers", "3.5.0")]
    public class FakeAedenthorn : BaseUnityPlugin
    {
        /// <summary>
        /// Binds settings under the names the plug-in reads. SyncTests expects range 15 and each
        /// Ignore flag inverted, so Ship and Reinforced come out disallowed.
        /// </summary>
        private void Awake()
        {
            Config.Bind("General", "Enabled", true, "");
            Config.Bind("General", "ContainerRange", 15f, "");
            Config.Bind("Container Types", "IgnoreShipContainers", true, "");
            Config.Bind("Container Types", "IgnoreWagonContainers", false, "");
            Config.Bind("Container Types", "IgnoreWoodChests", false, "");
            Config.Bind("Container Types", "IgnoreReinforcedChests", true, "");
            Config.Bind("Container Types", "IgnoreBlackMetalChests", false, "");
            Config.Bind("Container Types", "IgnorePrivateChests", false, "");
        }
    }

    [BepInPlugin("other.craftfromcontainer", "Other Craft From Container", "1.0.0")]
    public class FakeGeneral : BaseUnityPlugin
    {
        /// <summary>
        /// Range is a float and WholeRange an int with the same number; only the float is accepted
        /// as a range, and the int reads as -1.
        /// </summary>
        private void Awake()
        {
            Config.Bind("Main", "Range", 12f, "");
            Config.Bind("Main", "WholeRange", 12, "");
        }
    }

    /// <summary>
    /// Registers only the GUID.
    /// </summary>
    [BepInPlugin("randyknapp.mods.auga", "Project Auga", "1.3.0")]
    public class FakeAuga : BaseUnityPlugin { }
}
