/*
 * Adds a crafting-amount panel to the game's InventoryGui and keeps it in step with input.
 * ConstructButton clones the existing craft button, its text child and a background image to build
 * plus, minus and stop buttons, amount and maximum labels and two notes. It stores them all in
 * static fields that every other method reads. AmountChanges, called from the buttons or from
 * gamepad input in UpdateGamepad, moves CURRENTAMOUNT within CURRENTMAXIMUM, and
 * UpdateCraftingAmount redraws both labels. ShowMultiCraftUI picks which controls are visible from
 * gamepad use and crafting progress, and it does nothing until IsMultiCraftButtonReady confirms
 * ConstructButton has filled the fields.
 */
using BepInEx.Logging;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static MultiCraft.MultiCraftPlugin;

namespace MultiCraft
{
    /// <summary>
    /// All state is static, so there is a single panel per process and every method works on the
    /// same references and counters.
    /// </summary>
    internal class Multicraft
    {
        /// <summary>
        /// Eight entries, the same count as Boxtype, listed in the same order, so a Boxtype value
        /// cast to int can index this array.
        /// </summary>
        public static string[] Boxname = new string[]
        {
            "None",
            "Storage",
            "$piece_chestwood",
            "$piece_chest",
            "$piece_chestblackmetal",
            "$piece_chestprivate",
            "$piece_yuleklapp",
            "piece_chest_drawer" // This is the vanilla name for drawer string name
        };
        /// <summary>
        /// Eight members whose order matches Boxname entry for entry, starting with none at 0.
        /// </summary>
        public enum Boxtype
        {
            none,
            ship,
            wood,
            ironmeatl,
            blackmetal,
            personal,
            yuleklapp,
            drawer
        }

        /// <summary>
        /// Must be assigned before ConstructButton or CreateButton reaches a failure branch,
        /// because those call LogMessage on it without a null check.
        /// </summary>
        public static ManualLogSource DeLogger;
        /// <summary>
        /// -1 marks a maximum not yet counted. AmountChanges and UpdateCraftingAmount treat any
        /// value of 0 or less as nothing craftable, so the label then shows 0.
        /// </summary>
        public static int CURRENTMAXIMUM = -1;
        /// <summary>
        /// The chosen craft count. AmountChanges keeps it at 1 or more while something is
        /// craftable, and at 0 otherwise.
        /// </summary>
        public static int CURRENTAMOUNT = 0;

        /// <summary>
        /// Set at the start of ConstructButton. UpdateCraftingAmount and ShowCraftableText
        /// dereference it directly, so they expect ConstructButton to have run first.
        /// </summary>
        public static InventoryGui GUI;
        public static InventoryGui GuiBuffer;
        public static Inventory myInventory;
        

        /// <summary>
        /// BUTTON_CRAFT is the game's own craft button, not a copy. The other four are clones made
        /// by CreateButton and parented under BACKGROUND.
        /// </summary>
        public static RectTransform BUTTON_CRAFT;
        public static RectTransform BUTTON_PROGS;
        public static RectTransform BUTTON_PLUS;
        public static RectTransform BUTTON_MINUS;
        public static RectTransform BUTTON_STOP;

        /// <summary>
        /// Copies of the craft button's text child, moved under BACKGROUND. Disabling BACKGROUND
        /// hides every one of them together with the buttons.
        /// </summary>
        public static RectTransform AMOUNT_TEXTMIN;
        public static RectTransform AMOUNT_TEXTMAX;
        public static RectTransform NOTE_JOYPAD;
        public static RectTransform NOTE_NOCOST;
        public static RectTransform NOTE_NOTE;
        public static RectTransform BACKGROUND;

        public static string RecipeNameCurrent = "";
        public static string RecipeNameBuffers = "";

        /// <summary>
        /// Cached TMP_Text components of the label copies, so text and colour updates need no
        /// component lookup.
        /// </summary>
        public static TMP_Text AMOUNT_TMPMin;
        public static TMP_Text AMOUNT_TMPMax;
        public static TMP_Text NOTE_TMPNoCost;
        public static TMP_Text NOTE_TMPNote;

        /// <summary>
        /// The last gamepad state UpdateGamepad saw. The layout is switched only when the live
        /// state differs from it.
        /// </summary>
        public static bool GamepadStats;
        /// <summary>
        /// Chooses the stop layout over the plus/minus layout, and blocks gamepad amount changes
        /// while it is true.
        /// </summary>
        public static bool InProgress;
        public static bool UIShown;
        public static bool DeductAmount;

        public static float CraftingStart = Time.time;
        public static float NoCostStart = Time.time;

        public static float RangeToCount = -1f;

        /// <summary>
        /// ConstructButton searches BACKGROUND for a child with each of these names before creating
        /// it. The names must therefore stay unique and unchanged, or every call would add
        /// duplicates.
        /// </summary>
        public const string NAME_PLUS = "multicraft_plus";
        public const string NAME_MINUS = "multicraft_minus";
        public const string NAME_STOP = "multicraft_stop";
        public const string NAME_AMOUNTMIN = "multicraft_amt_min";
        public const string NAME_AMOUNTMAX = "multicraft_amt_max";
        public const string NAME_AMOUNTJOY = "multicraft_amt_joy";
        public const string NAME_NOCOST = "multicraft_nocost";
        public const string NAME_NOTE = "multicraft_note";
        public const string NAME_BACKGROUND = "multicraft_bkg";

        /// <summary>
        /// Hex colours inserted into the rich-text color tags built by ShowCraftableText. colorOFF
        /// is also forced whenever the craft button is not interactable.
        /// </summary>
        public const string colorOFF = "#404040";
        public const string colorONS = "#00ff00";

        /// <summary>
        /// Local Y of the panel background for the vanilla layout and the Auga layout respectively.
        /// </summary>
        public const float bkgNormY = -590;
        public const float bkgAugaY = -440;
        /// <summary>
        /// Base control size. STOP and both amount labels use width * 2 (100 × 40), the no-cost
        /// note uses width * 4 (200), and the plain note uses width * 6 by height + 20 (300 × 60).
        /// </summary>
        public const float width = 50;
        public const float height = 40;
        public const float posY = 0;


        public static MethodInfo InfoContainer_CheckAccess;

        public static long BuffPlayerID;
        public static bool IsRunning_General = false;
        public static bool IsRunning_Aedenthorn = false;
        public static bool IsRunning_Valheimplus = false;

        public static bool Valheimplus_AllowCauldron = false;
        public static bool Valheimplus_CheckWorkbench = false;

        /// <summary>
        /// Child names searched for in the craft button hierarchy. The text child named here is the
        /// source cloned for every label.
        /// </summary>
        public static string CraftButtonPanel = "craft_button_panel";
        public static string CraftButtonProgs = "Progress";
        public static string CraftButtonTextName = "Text";

        public static string ProjectAugaGUID = "randyknapp.mods.auga";
        public static string AugaButtonPanel = "RightColumn";
        public static string AugaButtonProgs = "CraftProgress";
        public static string AugaButtonTextName = "Label";
        public static bool IsRunning_ProjectAuga = false;

        public static bool AllowContainersBuff_Ship = false;
        public static bool AllowContainersBuff_Wagon = false;
        public static bool AllowContainersBuff_Wood = false;
        public static bool AllowContainersBuff_Reinforced = false;
        public static bool AllowContainersBuff_BlackMetal = false;
        public static bool AllowContainersBuff_Personal = false;
        public static bool AllowContainersBuff_Yuleklapp = false;
        public static bool AllowContainersBuff_Warded = false;
        public static bool AllowContainersBuff_InUse = false;
        public static bool AllowContainersBuff_ItemDrawer = false;
        /// <summary>
        /// Clones the craft button under its own parent, so the copy keeps the Button and text
        /// components. Both the copy and its text child are resized to axisZero by axisOne. The
        /// copy is returned inactive, and the caller reparents, positions and wires it. It returns
        /// null when the text child cannot be found.
        /// </summary>
        internal static RectTransform CreateButton(InventoryGui invgui, string name, string sometext, float axisZero, float axisOne)
        {
            var craftButton = invgui.m_craftButton.transform; // This is the source craft button
            Transform newItem = UnityEngine.Object.Instantiate(craftButton, craftButton.parent);
            newItem.name = name;

            RectTransform rect = newItem.GetComponent<RectTransform>();

            rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, axisZero);
            rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, axisOne);

            // Transform.Find searches direct children by name, so the text child must sit right
            // under the button root.
            RectTransform textChild = rect.Find(CraftButtonTextName)?.GetComponent<RectTransform>();
            if (textChild == null) {
                DeLogger.LogMessage("rectransform null");
                return null;
            }
            textChild.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, axisZero);
            textChild.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, axisOne);

            TMP_Text tmpText = textChild.GetComponent<TMP_Text>();
            tmpText.text = sometext;
            // Starts hidden; ShowMultiCraftUI later activates whichever controls the current
            // layout needs.
            rect.gameObject.SetActive(false);
            return rect;
        }

        /// <summary>
        /// Covers every reference that ShowMultiCraftUI dereferences, plus the amount labels and
        /// the progress bar. A false result means ConstructButton has not yet completed with every
        /// piece found.
        /// </summary>
        public static bool IsMultiCraftButtonReady()
        {
            return GUI != null && BACKGROUND != null && BUTTON_CRAFT != null && BUTTON_PROGS != null
                && BUTTON_PLUS != null && BUTTON_MINUS != null && BUTTON_STOP != null
                && AMOUNT_TEXTMIN != null && AMOUNT_TEXTMAX != null && NOTE_JOYPAD != null && NOTE_NOCOST != null;
        }

        /// <summary>
        /// The null-conditional call makes a missing GameObject a no-op rather than an exception.
        /// </summary>
        public static void SetVisible(GameObject button, bool setactive = true)
        {
            button?.SetActive(setactive);
        }

        /// <summary>
        /// Invoke schedules InventoryGui's cancel handler by method name with no delay, reaching it
        /// without a direct reference. It is ignored while the plugin is disabled.
        /// </summary>
        public static void OnStopButtonPressed()
        {
            if (PluginEnable.Value && GUI != null)
            {
                GUI.Invoke("OnCraftCancelPressed", 0f);
            }
        }

        public static void OnPlusButtonPressed()
        {
            AmountChanges(true);
        }

        public static void OnMinusButtonPressed()
        {
            AmountChanges(false);
        }

        /// <summary>
        /// Step is ±1, multiplied by 10 while the small-delta key or pad button is held, or by 100
        /// for medium. Small is tested first, so holding both gives 10. For example, with max 12,
        /// capping on and small held, pressing plus at 5 gives 15, which is capped to 12. Pressing
        /// minus at 1 gives 0, which is raised back to 1.
        /// </summary>
        public static void AmountChanges(bool isPlus)
        {
            if (!PluginEnable.Value) return;

            int step = isPlus ? 1 : -1;

            if (ZInput.IsGamepadActive())
            {
                if (ZInput.GetButton(JYDeltaSmall.Value)) { step *= 10; }
                else if (ZInput.GetButton(JYDeltaMedium.Value)) { step *= 100; }
            }
            else
            {
                if (KBDeltaSmall.Value.IsPressed()) { step *= 10; }
                else if (KBDeltaMedium.Value.IsPressed()) { step *= 100; }
            }

            CURRENTAMOUNT += step;
            // Floor rule: while anything is craftable the amount never drops below 1; with nothing
            // craftable it rests at 0.
            if (CURRENTAMOUNT <= 0)
            {
                if (CURRENTMAXIMUM > 0) { CURRENTAMOUNT = 1; }
                else { CURRENTAMOUNT = 0; }
            }
            else if (CURRENTAMOUNT > CURRENTMAXIMUM)
            {
                // The cap applies only when the config asks for it and the no-cost cheat is off.
                // With no crafting cost the amount may climb past the maximum. A maximum not yet
                // counted (-1) caps the amount at 0.
                if (!IsNoCraftCost() && CapMaximumCraftable.Value) { CURRENTAMOUNT = CURRENTMAXIMUM > 0 ? CURRENTMAXIMUM : 0; }
                // The maximum is shown on screen only after the amount has gone past it: green
                // when something is craftable, grey otherwise. With max -1, capping on and amount
                // 0, a plus press gives 1, then is capped to 0, then shows grey.
                if (CURRENTMAXIMUM > 0) { ShowCraftableText(colorONS); }
                else { ShowCraftableText(colorOFF); }
            }
            // Redraws both labels and clears the completion note, so any amount change removes an
            // earlier finished message.
            UpdateCraftingAmount();
            SetCraftingCompleted("");
        }

        // Reset the amount
        public static void ResetCurrentAmount()
        {
            // Sets 0 even when items are craftable, so the first plus press afterwards lands on 1
            // through the floor rule in AmountChanges.
            CURRENTAMOUNT = 0;
            UpdateCraftingAmount();
        }

        /// <summary>
        /// Each label is skipped while its TMP_Text is still null. When either exists, GUI must be
        /// set, since both colour checks read GUI.m_craftButton.
        /// </summary>
        public static void UpdateCraftingAmount()
        {
            if (AMOUNT_TMPMin != null)
            {
                AMOUNT_TMPMin.text = $"{CURRENTAMOUNT}";
                // Grey when nothing is chosen or crafting is not possible right now, green
                // otherwise.
                if (CURRENTAMOUNT <= 0 || !GUI.m_craftButton.IsInteractable()) { AMOUNT_TMPMin.color = Color.grey; }
                else { AMOUNT_TMPMin.color = Color.green; }
            }
            if (AMOUNT_TMPMax != null)
            {
                // A maximum of -1 (not counted) or 0 is displayed as 0, and the label then turns
                // grey.
                if (CURRENTMAXIMUM <= 0) { AMOUNT_TMPMax.text = $"0"; }
                else { AMOUNT_TMPMax.text = $"{CURRENTMAXIMUM}"; }

                if (CURRENTMAXIMUM <= 0 || !GUI.m_craftButton.IsInteractable()) { AMOUNT_TMPMax.color = Color.grey; }
                else { AMOUNT_TMPMax.color = Color.magenta; }
            }
        }

        // Show MAX Craftable & Crafting Cost
        public static void ShowCraftableText(string coloritem)
        {
            // Shown only on the craft tab and only when the ShowMaxCraftable option is on. The
            // message has three lines: recipe name, caption and maximum.
            if (GUI.InCraftTab() && ShowMaxCraftable.Value)
            {
                string modcolor = coloritem;

                // A non-interactable craft button always forces the grey colour, whatever colour
                // the caller passed in.
                if (!GUI.m_craftButton.IsInteractable())
                {
                    if (modcolor != colorOFF) { modcolor = colorOFF; }
                }

                // The caption reflects the CapMaximumCraftable option that decides whether
                // AmountChanges clamps to the maximum.
                if (CapMaximumCraftable.Value)
                {
                    CenterMsg($"<color={modcolor}>{GUI.m_recipeName.text}</color>" +
                        $"\nMaximum Craftable" +
                        $"\n<color={modcolor}>{CURRENTMAXIMUM}</color>");
                }
                else
                {
                    CenterMsg($"<color={modcolor}>{GUI.m_recipeName.text}</color>" +
                        $"\nUncapped Maximum Craftable" +
                        $"\n<color={modcolor}>{CURRENTMAXIMUM}</color>");
                }
            }
        }

        /// <summary>
        /// Builds the panel or reattaches to one already built. Each piece is first looked up by
        /// name, and only created and wired when absent, so repeated calls reuse objects and do not
        /// add second click listeners. It returns false at the first missing required piece. Fields
        /// set before that point keep their values.
        /// </summary>
        public static bool ConstructButton( InventoryGui inventoryGui )
        {
            GUI = inventoryGui;

            // The Auga layout nests the craft button differently, so the background is placed in
            // the right column and cloned from a different source.
            if (IsRunning_ProjectAuga)
            {
                // Auga Background
                var augaCraftButtonTransform = inventoryGui.m_craftButton.transform;
                var augaCraftButtonPanel = augaCraftButtonTransform.parent;
                var augaRightColumn = augaCraftButtonPanel.parent;

                // The right column is the craft button's grandparent, which is where an earlier
                // call would have left the background.
                BACKGROUND = augaRightColumn.Find(NAME_BACKGROUND)?.GetComponent<RectTransform>();
                if (BACKGROUND == null) // Only create if not already created
                {
                    // Four parents up from the craft button is the panel holding WorkbenchContent,
                    // whose Background image supplies the visual style for the clone.
                    var auga_RightPanel = inventoryGui.m_craftButton.transform.parent.parent.parent.parent;
                    if (auga_RightPanel == null) { DeLogger.LogMessage("Auga dummyparent failed stage 1"); return false; }
                    var auga_WorkbenchContent = auga_RightPanel.Find("WorkbenchContent");
                    if (auga_WorkbenchContent == null) { DeLogger.LogMessage("Auga dummyparent failed stage 2"); return false; }
                    var auga_Background = auga_WorkbenchContent.Find("Background")?.GetComponent<RectTransform>();
                    // When the Background image is missing, BACKGROUND stays null and the check
                    // after both branches returns false.
                    if (auga_Background != null)
                    {
                        var bkg = Object.Instantiate(auga_Background, auga_Background.transform.parent);
                        bkg.name = NAME_BACKGROUND;
                        bkg.transform.SetAsFirstSibling();
                        BACKGROUND = bkg;
                        BACKGROUND.SetParent(augaRightColumn);
                        // Both layouts use a 360 × 60 background. The vanilla one sits at (-175,
                        // -590) and the Auga one at (90, -440).
                        BACKGROUND.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 360);
                        BACKGROUND.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 60);
                        BACKGROUND.localPosition = new Vector3(90, bkgAugaY, 0);
                        BACKGROUND.gameObject.SetActive(false);
                        DeLogger.LogMessage("Valheim Auga Success.");
                    }
                }
            }
            else // Vanilla Valheim
            {
                // The vanilla background lives under the craft button's grandparent. Its source
                // image "Bkg" is a child of the level above that.
                var initialParent = inventoryGui.m_craftButton.transform.parent.parent;
                if (initialParent == null) { DeLog("panel parent failed at Awake"); return false; }
                BACKGROUND = initialParent.Find(NAME_BACKGROUND)?.GetComponent<RectTransform>();
                if (BACKGROUND == null)
                {
                    var originalBkg = initialParent.parent.Find("Bkg")?.GetComponent<RectTransform>();
                    if (originalBkg != null)
                    {
                        var bkg = Object.Instantiate(originalBkg, originalBkg.transform.parent);
                        bkg.name = NAME_BACKGROUND;
                        bkg.transform.SetAsFirstSibling();
                        BACKGROUND = bkg;
                        BACKGROUND.SetParent(initialParent);
                        BACKGROUND.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 360);
                        BACKGROUND.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 60);
                        BACKGROUND.localPosition = new Vector3(-175, bkgNormY, 0);
                        BACKGROUND.gameObject.SetActive(false);
                        DeLogger.LogMessage("Valheim Vanilla Success.");
                    }
                }
            }

            if (BACKGROUND == null)
            {
                DeLogger.LogMessage("Background was Failed.");
                return false;
            }

            // Process Bar
            var rightPanelContainer = inventoryGui.m_craftButton.transform.parent;
            if (rightPanelContainer == null) { DeLog("panel parent failed at Awake"); return false; }
            // The progress panel is optional. When it is absent, BUTTON_PROGS keeps its previous
            // value, null on the first call, and IsMultiCraftButtonReady then stays false.
            var progressPanel = rightPanelContainer.parent.Find(CraftButtonPanel);
            if (progressPanel != null)
            {
                BUTTON_PROGS = progressPanel.Find(CraftButtonProgs)?.GetComponent<RectTransform>();
                if (BUTTON_PROGS == null)
                {
                    DeLogger.LogMessage("button progress failed at Awake");
                    return false;
                }
            }

            // Original Craft Button
            BUTTON_CRAFT = inventoryGui.m_craftButton.GetComponent<RectTransform>();
            if (BUTTON_CRAFT == null) { DeLog("button craft failed at Awake"); return false; }


            // multicraft STOP button
            BUTTON_STOP = BACKGROUND.Find(NAME_STOP)?.GetComponent<RectTransform>();
            if (BUTTON_STOP == null)
            {
                BUTTON_STOP = CreateButton(inventoryGui, NAME_STOP, "STOP", width * 2, height);
                if (BUTTON_STOP != null)
                {
                    BUTTON_STOP.SetParent(BACKGROUND);
                    BUTTON_STOP.localPosition = new Vector3(110, posY, 0);
                    var listener = BUTTON_STOP.GetComponent<Button>()?.onClick;
                    // A listener is added only when the button is newly created, so a reused
                    // button keeps its single handler.
                    listener?.AddListener(OnStopButtonPressed);
                    var stopText = BUTTON_STOP.GetComponent<TMP_Text>();
                    if (stopText != null) stopText.fontSize = 5;
                    ButtonDebug("Button Stop Created.");
                }
                else
                {
                    DeLogger.LogMessage("Button Stop Failed.");
                    return false;
                }
            }

            // multicraft PLUS button
            BUTTON_PLUS = BACKGROUND.Find(NAME_PLUS)?.GetComponent<RectTransform>();
            if (BUTTON_PLUS == null)
            {
                BUTTON_PLUS = CreateButton(inventoryGui, NAME_PLUS, "+", width, height);
                if (BUTTON_PLUS != null)
                {
                    BUTTON_PLUS.SetParent(BACKGROUND);
                    BUTTON_PLUS.localPosition = new Vector3(135, posY, 0);
                    var listener = BUTTON_PLUS.GetComponent<Button>()?.onClick;
                    listener?.AddListener(OnPlusButtonPressed);
                    ButtonDebug("Button Plus Created.");
                }
                else { DeLogger.LogMessage("Button Plus Failed."); return false; }
            }

            // multicraft MINUS button
            BUTTON_MINUS = BACKGROUND.Find(NAME_MINUS)?.GetComponent<RectTransform>();
            if (BUTTON_MINUS == null)
            {
                BUTTON_MINUS = CreateButton(inventoryGui, NAME_MINUS, "-", width, height);
                if (BUTTON_MINUS != null)
                {
                    BUTTON_MINUS.SetParent(BACKGROUND);
                    BUTTON_MINUS.localPosition = new Vector3(85, posY, 0);
                    var listener = BUTTON_MINUS.GetComponent<Button>()?.onClick;
                    listener?.AddListener(OnMinusButtonPressed);
                    ButtonDebug("Button Minus Created.");
                }
                else { DeLogger.LogMessage("Button Minus Failed."); return false; }
            }

            // Amount MIN button
            AMOUNT_TEXTMIN = BACKGROUND.Find(NAME_AMOUNTMIN)?.GetComponent<RectTransform>();
            if (AMOUNT_TEXTMIN == null)
            {
                // If the craft button has no text child, this label stays null. The method still
                // continues and returns true, but IsMultiCraftButtonReady will report false.
                var srcTextMin = inventoryGui.m_craftButton.transform.Find(CraftButtonTextName);
                if (srcTextMin != null)
                {
                    AMOUNT_TEXTMIN = Object.Instantiate(srcTextMin, rightPanelContainer).GetComponent<RectTransform>();
                    if (AMOUNT_TEXTMIN != null)
                    {
                        AMOUNT_TEXTMIN.name = NAME_AMOUNTMIN;
                        AMOUNT_TEXTMIN.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width * 2);
                        AMOUNT_TEXTMIN.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
                        AMOUNT_TEXTMIN.SetParent(BACKGROUND);
                        AMOUNT_TEXTMIN.localPosition = new Vector3(-100, posY, 0);
                        AMOUNT_TMPMin = AMOUNT_TEXTMIN.GetComponent<TMP_Text>();
                        // These start values are overwritten by ResetCurrentAmount near the end of
                        // the method, which sets "0" in grey.
                        AMOUNT_TMPMin.text = "1"; AMOUNT_TMPMin.color = Color.green;
                        ButtonDebug("Text Amount Min Created.");
                    }
                    else { DeLogger.LogMessage("Amount Text Min Failed."); return false; }
                }
            }

            // Amount MAX button
            AMOUNT_TEXTMAX = BACKGROUND.Find(NAME_AMOUNTMAX)?.GetComponent<RectTransform>();
            if (AMOUNT_TEXTMAX == null)
            {
                var srcTextMax = inventoryGui.m_craftButton.transform.Find(CraftButtonTextName);
                if (srcTextMax != null)
                {
                    AMOUNT_TEXTMAX = Object.Instantiate(srcTextMax, rightPanelContainer).GetComponent<RectTransform>();
                    if (AMOUNT_TEXTMAX != null)
                    {
                        AMOUNT_TEXTMAX.name = NAME_AMOUNTMAX;
                        AMOUNT_TEXTMAX.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width * 2);
                        AMOUNT_TEXTMAX.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
                        AMOUNT_TEXTMAX.SetParent(BACKGROUND);
                        AMOUNT_TEXTMAX.localPosition = new Vector3(0, posY, 0);
                        AMOUNT_TMPMax = AMOUNT_TEXTMAX.GetComponent<TMP_Text>();
                        // Replaced as soon as ResetCurrentAmount runs. With CURRENTMAXIMUM still
                        // -1, the label then reads "0" in grey.
                        AMOUNT_TMPMax.text = "1"; AMOUNT_TMPMax.color = Color.magenta;
                        ButtonDebug("Text Amount Max Created.");
                    }
                    else { DeLogger.LogMessage("Amount Text Max Failed."); return false; }
                }
            }

            // Note JOYPAD
            NOTE_JOYPAD = BACKGROUND.Find(NAME_AMOUNTJOY)?.GetComponent<RectTransform>();
            if (NOTE_JOYPAD == null)
            {
                var srcJoy = inventoryGui.m_craftButton.transform.Find(CraftButtonTextName);
                if (srcJoy != null)
                {
                    NOTE_JOYPAD = Object.Instantiate(srcJoy, rightPanelContainer).GetComponent<RectTransform>();
                    if (NOTE_JOYPAD != null)
                    {
                        NOTE_JOYPAD.name = NAME_AMOUNTJOY;
                        NOTE_JOYPAD.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width * 2);
                        NOTE_JOYPAD.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
                        NOTE_JOYPAD.SetParent(BACKGROUND);
                        // Placed at x 105, the same spot as the stop button, because this label
                        // replaces the buttons in the gamepad layout.
                        NOTE_JOYPAD.localPosition = new Vector3(105, posY, 0);
                        var joyText = NOTE_JOYPAD.GetComponent<TMP_Text>();
                        joyText.text = "JOYPAD"; joyText.color = Color.black;
                        ButtonDebug("Text Joypad Created.");
                    }
                    else { DeLogger.LogMessage("Text Joypad Failed."); return false; }
                }
            }

            // Note NO COST
            NOTE_NOCOST = BACKGROUND.Find(NAME_NOCOST)?.GetComponent<RectTransform>();
            if (NOTE_NOCOST == null)
            {
                var srcNoCost = inventoryGui.m_craftButton.transform.Find(CraftButtonTextName);
                if (srcNoCost != null)
                {
                    NOTE_NOCOST = Object.Instantiate(srcNoCost, rightPanelContainer).GetComponent<RectTransform>();
                    if (NOTE_NOCOST != null)
                    {
                        NOTE_NOCOST.name = NAME_NOCOST;
                        NOTE_NOCOST.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width * 4);
                        NOTE_NOCOST.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
                        NOTE_NOCOST.SetParent(BACKGROUND);
                        // The two notes stack below the row, at 50 and 90 units under it.
                        NOTE_NOCOST.localPosition = new Vector3(0, posY - 50, 0);
                        NOTE_TMPNoCost = NOTE_NOCOST.GetComponent<TMP_Text>();
                        NOTE_TMPNoCost.text = "NO CRAFTING COST"; NOTE_TMPNoCost.color = Color.yellow;
                        ButtonDebug("Text No Cost Created.");
                    } else { DeLogger.LogMessage("Text No Cost Failed."); return false; }
                }
            }

            // Note normal
            NOTE_NOTE = BACKGROUND.Find(NAME_NOTE)?.GetComponent<RectTransform>();
            if (NOTE_NOTE == null)
            {
                var srcNote = inventoryGui.m_craftButton.transform.Find(CraftButtonTextName);
                if (srcNote != null)
                {
                    NOTE_NOTE = Object.Instantiate(srcNote, rightPanelContainer).GetComponent<RectTransform>();
                    if (NOTE_NOTE != null)
                    {
                        NOTE_NOTE.name = NAME_NOTE;
                        NOTE_NOTE.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width * 6);
                        NOTE_NOTE.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height + 20);
                        NOTE_NOTE.SetParent(BACKGROUND);
                        NOTE_NOTE.localPosition = new Vector3(0, posY - 90, 0);
                        NOTE_TMPNote = NOTE_NOTE.GetComponent<TMP_Text>();
                        // Initial text only; SetCraftingCompleted later sets both the text and the
                        // visibility of this note.
                        NOTE_TMPNote.text = "NO CRAFTING COST"; NOTE_TMPNote.color = Color.green;
                        ButtonDebug("Text No Cost Created.");
                    }
                    else { DeLogger.LogMessage("Text No Cost Failed."); return false; }
                }
            }

            // Needs GUI, set at the top of this method, because UpdateCraftingAmount reads
            // GUI.m_craftButton.
            ResetCurrentAmount();

            // Pushes the configured craft duration into the InventoryGui on every construction.
            if (GUI.m_craftDuration != CraftingDuration.Value) { GUI.m_craftDuration = CraftingDuration.Value; }

            // Runs after the creation blocks, so these Auga positions (plus 140, minus 93, stop
            // 116) win even when the buttons were reused.
            if (IsRunning_ProjectAuga)
            {
                BUTTON_PLUS.localPosition = new Vector3(140, posY, 0);
                BUTTON_MINUS.localPosition = new Vector3(93, posY, 0);
                BUTTON_STOP.localPosition = new Vector3(116, posY, 0);
            }

            return true;
        }

        /// <summary>
        /// With the plugin disabled, only the background is hidden, which hides all its children.
        /// The two mouse layouts are ignored while a gamepad is active, so the gamepad layout stays
        /// in place.
        /// </summary>
        public static void ShowMultiCraftUI(ButtonShowType type)
        {
            if (!PluginEnable.Value)
            {
                if (IsMultiCraftButtonReady()) SetVisible(BACKGROUND.gameObject, false);
                DeLog("MultiCraft Disabled");
                return;
            }
            if (!IsMultiCraftButtonReady()) { DeLog("ShowMultiCraftUI Button Not Ready"); return; }

            switch (type)
            {
                case ButtonShowType.BUTTON_TYP_MULT:
                    if (!GamepadStats)
                    {
                        SetVisible(BACKGROUND.gameObject, true); SetVisible(BUTTON_STOP.gameObject, false);
                        SetVisible(BUTTON_PLUS.gameObject, true); SetVisible(BUTTON_MINUS.gameObject, true);
                        SetVisible(NOTE_JOYPAD.gameObject, false);
                        DeLog("BUTTON_TYP_MULT");
                    }
                    break;
                case ButtonShowType.BUTTON_TYP_STOP:
                    if (!GamepadStats)
                    {
                        SetVisible(BACKGROUND.gameObject, true); SetVisible(BUTTON_PLUS.gameObject, false);
                        SetVisible(BUTTON_MINUS.gameObject, false); SetVisible(BUTTON_STOP.gameObject, true);
                        SetVisible(NOTE_JOYPAD.gameObject, false);
                        DeLog("BUTTON_TYP_STOP");
                    }
                    break;
                case ButtonShowType.BUTTON_TYP_JOY:
                    // The gamepad layout hides every button and shows the JOYPAD label, since
                    // amounts are then changed through pad buttons in UpdateGamepad.
                    SetVisible(BACKGROUND.gameObject, true); SetVisible(BUTTON_STOP.gameObject, false);
                    SetVisible(BUTTON_PLUS.gameObject, false); SetVisible(BUTTON_MINUS.gameObject, false);
                    SetVisible(NOTE_JOYPAD.gameObject, true);
                    DeLog("BUTTON_TYP_JOY");
                    break;
                case ButtonShowType.BUTTON_TYP_HIDE:
                    // Disabling the parent is enough, because inactive parents deactivate their
                    // whole subtree in Unity.
                    SetVisible(BACKGROUND.gameObject, false);
                    DeLog("BUTTON_TYP_HIDE");
                    break;
                default:
                    DeLog("Unknown Button type");
                    break;
            }
        }

        /// <summary>
        /// Checks gamepad input each time it is called. With the Auga layout, it also forwards pad
        /// input to the recipe list and maps the X button to craft or cancel depending on
        /// InProgress.
        /// </summary>
        public static void UpdateGamepad()
        {
            if (IsRunning_ProjectAuga && GUI != null)
            {
                if (ZInput.IsGamepadActive() && GUI.InCraftTab())
                {
                    GUI.Invoke("UpdateRecipeGamepadInput", 0f);
                    if (ZInput.GetButtonDown("JoyButtonX"))
                    {
                        if (InProgress) { GUI.Invoke("OnCraftCancelPressed", 0f); }
                        else { GUI.Invoke("OnCraftPressed", 0f); }
                    }
                }
            }

            // perform changes;yes or no?
            if (GamepadStats != ZInput.IsGamepadActive())
            {
                GamepadStats = ZInput.IsGamepadActive();
                if (GamepadStats) { ShowMultiCraftUI(ButtonShowType.BUTTON_TYP_JOY); }
                else
                {
                    if (InProgress) { ShowMultiCraftUI(ButtonShowType.BUTTON_TYP_STOP); }
                    else { ShowMultiCraftUI(ButtonShowType.BUTTON_TYP_MULT); }
                }
            }

            // Goes through the button handlers, so pad presses get the same ×10/×100 multipliers
            // and clamping as clicks. Plus wins when both are pressed in the same frame.
            if (!InProgress)
            {
                if (ZInput.GetButtonDown(JYAmountPlus.Value)) { OnPlusButtonPressed(); }
                else if (ZInput.GetButtonDown(JYAmountMinus.Value)) { OnMinusButtonPressed(); }
            }
        }

        /// <summary>
        /// Discards the text and interval and returns 0f. Failures reported through DeLog therefore
        /// leave no log entry, unlike those sent to DeLogger.LogMessage.
        /// </summary>
        public static float DeLog(string text, float interval = 0)
        {
            return 0f;
        }

        /// <summary>
        /// Does nothing without a local player or a Humanoid component. The text is passed through
        /// Localization before display.
        /// </summary>
        public static void CenterMsg(string text)
        {
            if (Player.m_localPlayer != null)
            {
                var humanoid = Player.m_localPlayer.GetComponent<Humanoid>();
                if (humanoid == null) { return; }
                humanoid.Message(MessageHud.MessageType.Center, Localization.instance.Localize(text));
            }
        }

        /// <summary>
        /// False whenever there is no local player.
        /// </summary>
        private static bool IsNoCraftCost()
        {
            return Player.m_localPlayer != null && Player.m_localPlayer.NoCostCheat();
        }

        // Show MultiCraftUI.NoCostText
        public static void ShowNoCostText()
        {
            if (IsNoCraftCost())
            {
                SetVisible(NOTE_NOCOST.gameObject, true);
                NOTE_TMPNoCost.color = Mathf.Sin(Time.time * 10f) > 0f ? Color.red : Color.yellow;
            } else { SetVisible(NOTE_NOCOST.gameObject, false); }
        }

        /// <summary>
        /// Any non-empty text shows the note, and the empty string hides it, which is how
        /// AmountChanges clears it.
        /// </summary>
        public static void SetCraftingCompleted(string text)
        {
            NOTE_TMPNote.text = text;
            SetVisible(NOTE_NOTE.gameObject, text != "");
        }

        /// <summary>
        /// Has an empty body, so the creation messages passed to it are dropped.
        /// </summary>
        private static void ButtonDebug(string text)
        {
        }
    }
}
