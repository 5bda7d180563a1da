/*
 * Builds and drives an extra crafting panel cloned from the inventory GUI's craft button. The
 * panel has a background, plus, minus and stop buttons, minimum and maximum amount texts, a joypad
 * label, a no-cost warning and a completion note. ConstructButton must run first: it stores the
 * InventoryGui and every created RectTransform in static fields, and the other methods read those
 * fields. Button clicks and gamepad presses go through AmountChanges, which moves CURRENTAMOUNT
 * against CURRENTMAXIMUM and then repaints the texts. ShowMultiCraftUI and UpdateGamepad decide
 * which controls are visible from the input device and the crafting state. The file also repairs
 * all worn items at once and warns once per selected item about duplicate requirement names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using BepInEx.Logging;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace MultiCraft
{
    /// <summary>
    /// All members are static, so there is a single panel and a single amount shared by every
    /// caller, and each method works on whatever ConstructButton last assigned.
    /// </summary>
    internal class MultiHelper
    {

        /// <summary>
        /// Assigned only by InitLogger; DLog dereferences it, so InitLogger has to run before any
        /// logging or UI construction.
        /// </summary>
        public static ManualLogSource log;

        /// <summary>
        /// Set at the top of ConstructButton, before any check can fail. Most methods below call
        /// its members or Invoke its methods by name, so they need it to be non-null.
        /// </summary>
        public static InventoryGui GUI;
        public static InventoryGui GuiBuffer;

        public static Inventory myInventory;

        public static ButtonShowType ButtonTypeBuffer = ButtonShowType.BUTTON_TYP_MULT;

        #region all ui component global variable
        /// <summary>
        /// This is the game's own craft button, not a clone; ConstructButton only casts and stores
        /// it.
        /// </summary>
        public static RectTransform BUTTON_CRAFT;
        /// <summary>
        /// Assigned only when a craft_button_panel sibling exists. IsMultiCraftButtonReady requires
        /// it, so the whole panel reports not ready without it.
        /// </summary>
        public static RectTransform BUTTON_PROGS;

        /// <summary>
        /// Plus, minus and stop are clones of the craft button parented to BACKGROUND. Stop shares
        /// their row and is shown in place of them while crafting.
        /// </summary>
        public static RectTransform BUTTON_PLUS;
        public static RectTransform BUTTON_MINUS;
        public static RectTransform BUTTON_STOP;

        /// <summary>
        /// The amount texts are copies of the craft button's Text child. MIN shows the chosen count
        /// and MAX shows the craftable maximum.
        /// </summary>
        public static RectTransform AMOUNT_TEXTMIN;
        public static RectTransform AMOUNT_TEXTMAX;

        public static RectTransform NOTE_JOYPAD;
        public static RectTransform NOTE_NOCOST;
        public static RectTransform NOTE_NOTE;

        /// <summary>
        /// Parent of every clone, so hiding it hides the whole panel, including the texts that
        /// ShowMultiCraftUI never toggles one by one.
        /// </summary>
        public static RectTransform BACKGROUND;
        public static TMP_Text AMOUNT_TMPMin;
        public static TMP_Text AMOUNT_TMPMax;
        public static TMP_Text NOTE_TMPNoCost;
        public static TMP_Text NOTE_TMPNote;

        #endregion

        #region Global Variable
        /// <summary>
        /// -1 means the maximum has not been counted yet. Every check here treats any value of 0 or
        /// below as nothing craftable, and UpdateCraftingAmount shows such values as "0".
        /// </summary>
        public static int CURRENTMAXIMUM = -1;
        /// <summary>
        /// The amount the user picked. After AmountChanges it is never negative; it can exceed
        /// CURRENTMAXIMUM unless capping applies.
        /// </summary>
        public static int CURRENTAMOUNT = 0;

        /// <summary>
        /// Last seen gamepad state. UpdateGamepad compares it with ZInput to detect a switch, and
        /// the mouse layouts in ShowMultiCraftUI are skipped while it is true.
        /// </summary>
        public static bool GamepadStats = false;
        /// <summary>
        /// Read here only. It picks stop versus craft for the gamepad craft button and blocks
        /// gamepad amount changes while set.
        /// </summary>
        public static bool InProgress = false;

        public static float CraftingStart = Time.time;
        public static float NoCostStart = Time.time;
        public static float RangeToCount = -1f;

        public static string RecipeNameCurrent = "";
        public static string RecipeNameBuffers = "";
        public static bool UIShown = false;
        public static bool DeductAmount;

        #endregion

        #region Static String
        /// <summary>
        /// Names given to the created objects, so that ConstructButton's Find calls locate them on
        /// a later call and reuse them instead of cloning again.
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
        /// Child names looked up in the game's own hierarchy, relative to the craft button and its
        /// parents.
        /// </summary>
        public static string CraftButtonPanel = "craft_button_panel";
        public static string CraftButtonProgs = "Progress";
        public static string CraftButtonTextName = "Text"; //Text

        /// <summary>
        /// Rich-text colour values placed inside &lt;color=...&gt; tags by ShowCraftableText.
        /// colorOFF also replaces any colour when the craft button is not interactable.
        /// </summary>
        public const string colorOFF = "#404040";
        public const string colorONS = "#00ff00";

        /// <summary>
        /// Local Y of the background under its new parent: bkgNormY for the vanilla layout,
        /// bkgAugaY when MultiSupport.IsRunning_Auga is true.
        /// </summary>
        public const float bkgNormY = -590f;
        public const float bkgAugaY = -440f;
        /// <summary>
        /// Used as the plus and minus button size; height is also the height of the stop button and
        /// the amount texts.
        /// </summary>
        public const float width = 50f;
        public const float height = 40f;
        public const float posY = 0f;
        #endregion

        /// <summary>
        /// Instantiates the craft button next to the original, names it, and resizes both the clone
        /// and its Text child to axisZero by axisOne before setting the label. It returns null when
        /// no Text child is found, and each caller treats that as a failed construction.
        /// </summary>
        internal static RectTransform CloneCraftButton(InventoryGui invgui, string name, string sometext, float axisZero, float axisOne)
        {
            var craftButton = invgui.m_craftButton.transform;
            Transform clone = UnityEngine.Object.Instantiate(craftButton, craftButton.transform.parent);
            clone.name = name;
            RectTransform rect = clone.transform as RectTransform;
            rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, axisZero);
            rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, axisOne);
            RectTransform textChild = rect.transform.Find(CraftButtonTextName) as RectTransform;
            if (textChild == null) { DLog("rectransform null", true); return null; }

            textChild.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, axisZero);
            textChild.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, axisOne);
            TMP_Text textComponent = textChild.GetComponent<TMP_Text>();
            textComponent.text = sometext;
            // The clone starts hidden; ShowMultiCraftUI makes it visible once a layout is chosen.
            rect.gameObject.SetActive(false);
            return rect;
        }

        /// <summary>
        /// When false, AmountChanges, the stop handler and ShowMultiCraftUI all do nothing visible;
        /// ShowMultiCraftUI hides the background if it exists.
        /// </summary>
        public static bool PluginEnable = false;  // mod enable config
        /// <summary>
        /// When true and the no-cost cheat is off, AmountChanges clamps to CURRENTMAXIMUM. It also
        /// chooses between the capped and uncapped wording of the centre message.
        /// </summary>
        public static bool CapMaxCraftable = false;  // Capping maximum craftable.
        /// <summary>
        /// Gates only the centre-screen maximum message in ShowCraftableText.
        /// </summary>
        public static bool ShowMaxCraftable;  // Capable of show it or not.
        /// <summary>
        /// Gates ButtonDebug and the layout-name logs in ShowMultiCraftUI; warnings through DLog
        /// are printed regardless.
        /// </summary>
        public static bool DeveloperConsole = false;

        /// <summary>
        /// Copied into GUI.m_craftDuration at the end of every successful ConstructButton.
        /// </summary>
        public static float CraftingDuration; //Crafting animation duration.

        /// <summary>
        /// Keyboard modifiers checked in AmountChanges: the small one multiplies a step by 10 and
        /// the medium one by 100. The small one is tested first, so holding both gives 10.
        /// </summary>
        public static KeyboardShortcut KBDeltaSmall;
        public static KeyboardShortcut KBDeltaMedium;

        //Identified double requirement
        public static readonly List<string> DuplicateRequirementName = new List<string>();

        //easier than checking
        public static string OldSelection;
        /// <summary>
        /// Name of the item last passed to ResetDuplicateRequirementName; the warning messages
        /// quote it.
        /// </summary>
        public static string NewSelection;

        /// <summary>
        /// Emptied on every ResetDuplicateRequirementName call, whether or not the selection
        /// changed.
        /// </summary>
        public static readonly Dictionary<string, string> RequirementNameList = new Dictionary<string, string>();

        #region Logger

        public static void InitLogger(BepInEx.Logging.ManualLogSource logger)
        {
            log = logger;
        }
        #endregion

        #region General Method
        /// <summary>
        /// The error flag logs at warning level, not error level.
        /// </summary>
        public static void DLog (string text, bool iserror = false)
        {
            if (iserror) log.LogWarning(text);
                else log.LogInfo(text);
        }


        //Preventing call before ready
        public static bool IsMultiCraftButtonReady()
        {
            // True only once ConstructButton has stored the GUI and all of these objects. It
            // guards ShowMultiCraftUI, which dereferences each of them through .gameObject.
            return GUI != null && BACKGROUND != null && BUTTON_CRAFT != null && BUTTON_PROGS != null
                && BUTTON_PLUS != null && BUTTON_MINUS != null && BUTTON_STOP != null
                && AMOUNT_TEXTMIN != null && AMOUNT_TEXTMAX != null && NOTE_JOYPAD != null
                && NOTE_NOCOST != null;
        
        }

        /// <summary>
        /// Null-safe only for the GameObject itself; callers pass rect.gameObject, so the
        /// RectTransform they read it from must already exist.
        /// </summary>
        public static void SetVisible(GameObject button, bool setactive = true)
        {
            if (button != null)
                {
                    button.SetActive(setactive);
                }
        }
        #endregion

        #region Button Event

        //When Stop button act as cancel button. Multcraft doesnt actually stopping the crafting.tho
        public static void OnStopButtonPressed()
        {
            // Calls the InventoryGui method by name through MonoBehaviour.Invoke with a zero
            // delay, so no direct reference to that method is needed.
            if (PluginEnable && (GUI != null))
            {
                GUI.Invoke("OnCraftCancelPressed", 0f);
            }
        }

        //Increment
        public static void OnPlusButtonPressed()
        {
            AmountChanges(true);
        }

        //Decrement
        public static void OnMinusButtonPressed()
        {
            AmountChanges(false);
        }

        /// <summary>
        /// Steps CURRENTAMOUNT by 1, or by 10 or 100 while the gamepad or keyboard modifier is
        /// held, and then keeps it in range. Example with maximum 50 and capping on: from 3, plus
        /// with the small modifier gives 13, which is kept. From 13, plus with the medium modifier
        /// gives 113, which is clamped to 50 and announced in green. From 5, minus with the medium
        /// modifier gives -95, which snaps to 1.
        /// </summary>
        public static void AmountChanges(bool isPlus)
        {
            if (!PluginEnable) return;
            int multiply = isPlus ? 1 : -1;
            // The device decides which modifier set is read: gamepad buttons when a pad is active,
            // keyboard shortcuts otherwise, never both.
            if (ZInput.IsGamepadActive())
            {
                if (ZInput.GetButton(MultiPad.JYDeltaSmall))
                {
                    multiply *= 10;
                }
                else if (ZInput.GetButton(MultiPad.JYDeltaMedium))
                {
                    multiply *= 100;
                }
            }
            else
            {
                if (KBDeltaSmall.IsPressed())
                {
                    multiply *= 10;
                }
                else if (KBDeltaMedium.IsPressed())
                {
                    multiply *= 100;
                }
            }
            CURRENTAMOUNT += multiply;

            if (CURRENTAMOUNT > 0)
            {
                // Going over the maximum is allowed unless capping is on and the no-cost cheat is
                // off. With the cap on and maximum 0 or not yet counted (-1), a press from 0 to 1
                // is clamped back to 0.
                if (CURRENTAMOUNT > CURRENTMAXIMUM)
                {
                    if (!IsNoCraftCost() && CapMaxCraftable)
                    {
                        CURRENTAMOUNT = CURRENTMAXIMUM > 0 ? CURRENTMAXIMUM : 0;
                    }
                    // The message colour depends on whether anything is craftable, not on whether
                    // clamping happened, so an uncapped overshoot with maximum 50 still shows
                    // green.
                    if (CURRENTMAXIMUM > 0)
                    {
                        ShowCraftableText(colorONS);
                    }
                    else
                    {
                        ShowCraftableText(colorOFF);
                    }
                }
            }
            else
            {
                // Reaching zero or below snaps to 1 when something can be crafted, so minus cannot
                // leave 0 selected while crafting is possible. With maximum -1 or 0 the amount
                // rests at 0.
                if (CURRENTMAXIMUM > 0)
                {
                    CURRENTAMOUNT = 1;
                }
                else
                {
                    CURRENTAMOUNT = 0;
                }
            }
            // Repaints both amount texts and then hides the completion note. Both steps
            // dereference UI built by ConstructButton, so this must not run before it.
            UpdateCraftingAmount();

            // Hide NOTE
            SetCraftingCompleted("");
        }

        
        /// <summary>
        /// Called at the end of ConstructButton, so a freshly built panel shows 0 instead of the
        /// "1" placeholder.
        /// </summary>
        public static void ResetCurrentAmount()
        {
            CURRENTAMOUNT = 0;
            UpdateCraftingAmount();
        }

        /// <summary>
        /// MIN is green only when the amount is above 0 and the craft button is interactable;
        /// otherwise it is grey. MAX shows the maximum or "0" for -1 and 0, and is magenta under
        /// the same interactable rule. Example: amount 4 with maximum -1 shows "4" and "0", with
        /// MAX grey. Both branches read GUI.m_craftButton, so GUI must be set.
        /// </summary>
        public static void UpdateCraftingAmount()
        {
            if (AMOUNT_TMPMin != null)
            {
                AMOUNT_TMPMin.text = $"{CURRENTAMOUNT}";
                if ((CURRENTAMOUNT > 0) && GUI.m_craftButton.IsInteractable())
                {
                    AMOUNT_TMPMin.color = Color.green;
                }
                else
                {
                    AMOUNT_TMPMin.color = Color.grey;
                    
                }
            }
            if (AMOUNT_TMPMax != null)
            {
                if (CURRENTMAXIMUM > 0)
                {
                    AMOUNT_TMPMax.text = $"{CURRENTMAXIMUM}";
                }
                else
                {
                    AMOUNT_TMPMax.text = "0";
                }
                
                if ((CURRENTMAXIMUM > 0) && GUI.m_craftButton.IsInteractable())
                {
                    AMOUNT_TMPMax.color = Color.magenta;
                }
                else
                {
                    AMOUNT_TMPMax.color = Color.grey;
                    
                }
            }
        }

        /// <summary>
        /// Shows nothing outside the craft tab or when ShowMaxCraftable is off. The centre message
        /// stacks the recipe name, a caption and CURRENTMAXIMUM, all wrapped in the chosen colour.
        /// </summary>
        public static void ShowCraftableText(string coloritem)
        {
            if (GUI.InCraftTab() && ShowMaxCraftable)
            {
                string newcolor = coloritem;
                // Something like - when reach maximum smash plus/F button
                if (!GUI.m_craftButton.IsInteractable() && newcolor!=colorOFF)
                {
                    newcolor = colorOFF;
                }
                
                if (CapMaxCraftable)
                    CenterMsg("<color=" + newcolor + ">"+ GUI.m_recipeName.text 
                        + "</color>\nMaximum Craftable"
                        + $"\n<color={newcolor}>{CURRENTMAXIMUM}</color>");
                else
                    CenterMsg("<color=" + newcolor + ">" + GUI.m_recipeName.text
                        + "</color>\nUncapped Maximum Craftable"
                        + $"\n<color={newcolor}>{CURRENTMAXIMUM}</color>");

            }
        }
        #endregion


        #region UI Handling
        /// <summary>
        /// Builds or reuses each piece in a fixed order: background, progress lookup, stop, plus,
        /// minus, then the five texts. BACKGROUND must come first because every later piece is
        /// searched for and parented under it. Each piece is looked up by name before being
        /// created, so repeated calls reuse the same objects. The first required piece that is
        /// missing returns false, and pieces assigned before that point stay assigned.
        /// </summary>
        public static bool ConstructButton( InventoryGui inventoryGui)
        {
            GUI = inventoryGui;

            //When in Auga
            if (MultiSupport.IsRunning_Auga)
            {
                // In the MultiSupport.IsRunning_Auga layout, the background lives two levels above
                // the craft button.
                var augaContentParent = inventoryGui.m_craftButton.transform.parent.parent as RectTransform;

                //createbackground
                BACKGROUND = augaContentParent.transform.Find(NAME_BACKGROUND) as RectTransform;
                

                if (BACKGROUND == null)
                {
                    // The template background is found four levels up, under
                    // WorkbenchContent/Background. If that template is missing, BACKGROUND stays
                    // null and the check after both branches returns false.
                    var dummyparent = inventoryGui.m_craftButton.transform.parent.parent.parent.parent as RectTransform;
                    if (dummyparent == null) { DLog("Auga dummyparent failed stage 1", true); return false; }

                    var dummyinv = dummyparent.transform.Find("WorkbenchContent") as RectTransform;
                    if (dummyinv == null) { DLog("Auga dummyparent failed stage 2", true); return false; }

                    var template = dummyinv.transform.Find("Background") as RectTransform;
                    if (template != null)
                    {
                        var background = UnityEngine.Object.Instantiate(template, template.transform.parent);
                        background.name = NAME_BACKGROUND;
                        background.transform.SetAsFirstSibling();
                        BACKGROUND = background;

                        BACKGROUND.transform.SetParent(augaContentParent);
                        BACKGROUND.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 360);
                        BACKGROUND.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 60);

                        // Local position is written after SetParent, so the offset is relative to
                        // the new parent rather than to wherever the copy landed.
                        BACKGROUND.transform.localPosition = new Vector3(90, bkgAugaY, 0);
                        
                        // Hidden until ShowMultiCraftUI selects a layout.
                        BACKGROUND.gameObject.SetActive(false);
                        DLog("Valheim Auga Success.");
                    }
                }
            }
            else
            {
                //Create background
                var panel = inventoryGui.m_craftButton.transform.parent.parent as RectTransform;
                // In the vanilla layout the panel is two levels above the craft button, and the
                // background template is that panel's sibling named "Bkg".
                if (panel == null) { DLog("panel parent failed at Awake", true); return false; }

                BACKGROUND = panel.transform.Find(NAME_BACKGROUND) as RectTransform;

                if (BACKGROUND == null)
                {
                    //create background
                    var valbackground = panel.transform.parent.transform.Find("Bkg") as RectTransform;
                    if (valbackground != null)
                    {
                        var background = UnityEngine.Object.Instantiate(valbackground, valbackground.transform.parent);
                        background.name = NAME_BACKGROUND;
                        background.transform.SetAsFirstSibling();

                        BACKGROUND = background;
                        BACKGROUND.transform.SetParent(panel);
                        BACKGROUND.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 360);
                        BACKGROUND.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 60);

                        BACKGROUND.transform.localPosition = new Vector3(-175, bkgNormY, 0);
                        BACKGROUND.gameObject.SetActive(false);
                        DLog("Valheim Vanilla Success.");
                    }

                }
            }
            // Both branches end here, so any path that did not find or create a background stops
            // before buttons are parented to it.
            if (BACKGROUND == null) { DLog("Background was Failed.", true); return false; }
            // ###############################

            var panelbutton = inventoryGui.m_craftButton.transform.parent as RectTransform; //panelButton

            if (panelbutton == null) { DLog("panel parent failed at Awake", true); return false; }

            // craft_button_panel is looked up as a sibling of the button's parent. If it is
            // absent, construction continues and BUTTON_PROGS keeps its previous value.
            var progressPlus = panelbutton.transform.parent.Find(CraftButtonPanel) as RectTransform;

            if (progressPlus != null)
            {
                BUTTON_PROGS = progressPlus.transform.Find(CraftButtonProgs) as RectTransform;
                if (BUTTON_PROGS == null) { DLog("button progress failed at Awake", true); return false; }
            }

            BUTTON_CRAFT = inventoryGui.m_craftButton.transform as RectTransform;
            if (BUTTON_CRAFT == null) { DLog("button craft failed at Awake", true); return false; }

            //Create Stop button
            BUTTON_STOP = BACKGROUND.transform.Find(NAME_STOP) as RectTransform;
            if (BUTTON_STOP == null)
            {
                // Stop is 100 wide against 50 for plus and minus. Its x of 110 sits between minus
                // at 85 and plus at 135, which works because the layouts never show stop together
                // with plus and minus.
                BUTTON_STOP = MultiHelper.CloneCraftButton(inventoryGui, NAME_STOP, "STOP", 100, height);
                if (BUTTON_STOP != null)
                {
                    BUTTON_STOP.transform.SetParent(BACKGROUND);
                    BUTTON_STOP.transform.localPosition = new Vector3(110, 0, 0);
                    var stopButton = BUTTON_STOP.gameObject.GetComponent<UnityEngine.UI.Button>();
                    stopButton.onClick.AddListener(OnStopButtonPressed);

                    // Reads TMP_Text from the button root rather than its Text child, so the font
                    // size changes only if the root itself carries one.
                    var textstop = BUTTON_STOP.GetComponent<TMP_Text>();

                if (textstop != null)
                {
                    textstop.fontSize = 5;
                }
                ButtonDebug("Button Stop Created.");
                }
                else
                {
                    DLog("Button Stop Failed.", true);
                    return false;
                }
        }

            //Create +Button
            BUTTON_PLUS = BACKGROUND.transform.Find(NAME_PLUS) as RectTransform;
            if (BUTTON_PLUS == null)
            {
                BUTTON_PLUS = MultiHelper.CloneCraftButton(inventoryGui, NAME_PLUS, "+", width, height);
                if (BUTTON_PLUS != null)
                {
                    BUTTON_PLUS.transform.SetParent(BACKGROUND);
                    BUTTON_PLUS.transform.localPosition = new Vector3(135, 0, 0);
                    var plusButton = BUTTON_PLUS.gameObject.GetComponent<UnityEngine.UI.Button>();
                    plusButton.onClick.AddListener(OnPlusButtonPressed);

                    ButtonDebug("Button Plus Created.");
                }
                else
                {
                    DLog("Button Plus Failed.", true);
                    return false;
                }
            }

            //Create -Button
            BUTTON_MINUS = BACKGROUND.transform.Find(NAME_MINUS) as RectTransform;

            if (BUTTON_MINUS == null)
            {
                BUTTON_MINUS = MultiHelper.CloneCraftButton(inventoryGui, NAME_MINUS, "-", width, height);
                if (BUTTON_MINUS != null)
                {
                    BUTTON_MINUS.transform.SetParent(BACKGROUND);
                    BUTTON_MINUS.transform.localPosition = new Vector3(85, 0, 0);

                    var minButton = BUTTON_MINUS.gameObject.GetComponent<UnityEngine.UI.Button>();
                    minButton.onClick.AddListener(OnMinusButtonPressed);

                    ButtonDebug("Button Minus Created.");
                }
                else
                {
                    DLog("Button Minus Failed.", true);
                    return false;
                }
            }


            //Amount Minimum Note
            AMOUNT_TEXTMIN = BACKGROUND.transform.Find(NAME_AMOUNTMIN) as RectTransform;
            if (AMOUNT_TEXTMIN == null)
            {
                // Each text element copies the craft button's Text child, is created under the
                // button panel and then moved under BACKGROUND. If that child is missing, the
                // block is skipped without returning false, the field stays null, and
                // IsMultiCraftButtonReady stays false.
                var originTMP = inventoryGui.m_craftButton.transform.Find(CraftButtonTextName);
                if (originTMP != null)
                {
                    AMOUNT_TEXTMIN = UnityEngine.Object.Instantiate(originTMP, panelbutton.transform) as RectTransform;
                    if (AMOUNT_TEXTMIN != null)
                    {
                        AMOUNT_TEXTMIN.name = NAME_AMOUNTMIN;
                        AMOUNT_TEXTMIN.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 100);
                        AMOUNT_TEXTMIN.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
                        AMOUNT_TEXTMIN.transform.SetParent(BACKGROUND);
                        // Row layout under BACKGROUND: MIN at x -100, MAX at 0, and the joypad
                        // label at 105 over the button area. The no-cost warning sits at y -50 and
                        // the completion note at y -90 below the row.
                        AMOUNT_TEXTMIN.transform.localPosition = new Vector3(-100, 0, 0);

                        AMOUNT_TMPMin = AMOUNT_TEXTMIN.GetComponent<TMPro.TMP_Text>();
                        // Placeholder text only; ResetCurrentAmount overwrites it before
                        // ConstructButton returns.
                        AMOUNT_TMPMin.text = "1";
                        AMOUNT_TMPMin.color = Color.green;
                        ButtonDebug("Text Amount Min Created.");
                    }
                    else
                    {
                        DLog("Amount Text Min Failed.", true);
                        return false;
                    }
                }
            }

            //Amount Maximum Note
            AMOUNT_TEXTMAX = BACKGROUND.transform.Find(NAME_AMOUNTMAX) as RectTransform;
            if (AMOUNT_TEXTMAX == null)
            {
                var originTMP = inventoryGui.m_craftButton.transform.Find(CraftButtonTextName);
                if (originTMP != null)
                {
                    AMOUNT_TEXTMAX = UnityEngine.Object.Instantiate(originTMP, panelbutton.transform) as RectTransform;
                    if (AMOUNT_TEXTMAX != null)
                    {
                        AMOUNT_TEXTMAX.name = NAME_AMOUNTMAX;
                        AMOUNT_TEXTMAX.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 100);
                        AMOUNT_TEXTMAX.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
                        AMOUNT_TEXTMAX.transform.SetParent(BACKGROUND);
                        AMOUNT_TEXTMAX.transform.localPosition = new Vector3(0, 0, 0);

                        AMOUNT_TMPMax = AMOUNT_TEXTMAX.GetComponent<TMPro.TMP_Text>();
                        AMOUNT_TMPMax.text = "1";
                        AMOUNT_TMPMax.color = Color.magenta;
                        ButtonDebug("Text Amount Max Created.");
                    }
                    else
                    {
                        DLog("Amount Text Max Failed.", true);
                        return false;
                    }
                }
            }

            // Joypad Notes
            NOTE_JOYPAD = BACKGROUND.transform.Find(NAME_AMOUNTJOY) as RectTransform;
            if (NOTE_JOYPAD == null)
            {
                var originTMP = inventoryGui.m_craftButton.transform.Find(CraftButtonTextName);
                if (originTMP != null)
                {
                    NOTE_JOYPAD = UnityEngine.Object.Instantiate(originTMP, panelbutton.transform) as RectTransform;
                    if (NOTE_JOYPAD != null)
                    {
                        NOTE_JOYPAD.name = NAME_AMOUNTJOY;
                        NOTE_JOYPAD.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 100);
                        NOTE_JOYPAD.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
                        NOTE_JOYPAD.transform.SetParent(BACKGROUND);
                        NOTE_JOYPAD.transform.localPosition = new Vector3(105, 0, 0);
                        

                        var tmp = NOTE_JOYPAD.GetComponent<TMPro.TMP_Text>();
                        // The label sits where the buttons are, and BUTTON_TYP_JOY shows it in
                        // their place.
                        tmp.text = "JOYPAD";
                        tmp.color = Color.black;
                        ButtonDebug("Text Joypad Created.");
                    }
                    else
                    {
                        DLog("Text Joypad Failed.", true);
                        return false;
                    }
                }
            }

            // No Crafting Cost Notes
            NOTE_NOCOST = BACKGROUND.transform.Find(NAME_NOCOST) as RectTransform;
            if (NOTE_NOCOST == null)
            {
                var originTMP = inventoryGui.m_craftButton.transform.Find(CraftButtonTextName);
                if (originTMP != null)
                {
                    NOTE_NOCOST = UnityEngine.Object.Instantiate(originTMP, panelbutton.transform) as RectTransform;
                    if (NOTE_NOCOST != null)
                    {
                        NOTE_NOCOST.name = NAME_NOCOST;
                        NOTE_NOCOST.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 200);
                        NOTE_NOCOST.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
                        NOTE_NOCOST.transform.SetParent(BACKGROUND);
                        NOTE_NOCOST.transform.localPosition = new Vector3(0, -50, 0);
                        

                        NOTE_TMPNoCost = NOTE_NOCOST.GetComponent<TMPro.TMP_Text>();
                        NOTE_TMPNoCost.text = "NO CRAFTING COST";
                        NOTE_TMPNoCost.color = Color.yellow;
                        ButtonDebug("Text No Cost Created.");
                    }
                    else
                    {
                        DLog("Text No Cost Failed.", true);
                        return false;
                    }
                }
            }


            // Crafting Finised Notes
            NOTE_NOTE = BACKGROUND.transform.Find(NAME_NOTE) as RectTransform;
            if (NOTE_NOTE == null)
            {
                var originTMP = inventoryGui.m_craftButton.transform.Find(CraftButtonTextName);
                if (originTMP != null)
                {
                    NOTE_NOTE = UnityEngine.Object.Instantiate(originTMP, panelbutton.transform) as RectTransform;
                    if (NOTE_NOTE != null)
                    {
                        NOTE_NOTE.name = NAME_NOTE;
                        NOTE_NOTE.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 300);
                        NOTE_NOTE.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 60);
                        NOTE_NOTE.transform.SetParent(BACKGROUND);
                        NOTE_NOTE.transform.localPosition = new Vector3(0, -90, 0);

                        NOTE_TMPNote = NOTE_NOTE.GetComponent<TMPro.TMP_Text>();
                        // Placeholder text; SetCraftingCompleted replaces it, and passing an empty
                        // string hides the note.
                        NOTE_TMPNote.text = "NO CRAFTING COST";
                        NOTE_TMPNote.color = Color.green;
                        ButtonDebug("Text No Cost Created.");
                    }
                    else
                    {
                        DLog("Text No Cost Failed.", true);
                        return false;
                    }
                }
            }

            // Needs GUI, which is set at the start of this method, because UpdateCraftingAmount
            // reads the craft button's interactable state.
            ResetCurrentAmount();

            if (GUI.m_craftDuration != CraftingDuration)
            { GUI.m_craftDuration = CraftingDuration; }

            //Detect if Auga is installed then move composition
            if (MultiSupport.IsRunning_Auga)
            {
                // The MultiSupport.IsRunning_Auga layout moves the buttons closer together, with
                // stop still midway between minus at 93 and plus at 140.
                BUTTON_PLUS.localPosition = new Vector3(140, 0, 0);
                BUTTON_MINUS.localPosition = new Vector3(93, 0, 0);
                BUTTON_STOP.localPosition = new Vector3(116, 0, 0);
            }

            return true;
        }
        #endregion
        #region LogicHelper
        /// <summary>
        /// Four layouts: mouse buttons for choosing an amount, the stop button, the joypad label,
        /// or the whole panel hidden.
        /// </summary>
        public enum ButtonShowType : int
        {
            BUTTON_TYP_MULT = 0,
            BUTTON_TYP_STOP = 1,
            BUTTON_TYP_JOY = 2,
            BUTTON_TYP_HIDE = 3
        }
        /// <summary>
        /// Whenever the plugin is off, the panel is hidden and the request is ignored. MULT and
        /// STOP apply only while no gamepad is active, so they cannot replace the joypad layout;
        /// JOY and HIDE always apply. The amount texts are never toggled here and follow the
        /// background's visibility. Nothing changes until IsMultiCraftButtonReady is true.
        /// </summary>
        public static void ShowMultiCraftUI(ButtonShowType type)
        {
            if(!PluginEnable)
            {
                if (IsMultiCraftButtonReady()) SetVisible(BACKGROUND.gameObject, false);
                DLog("MultiCraft Disabled", true);
                return;
            }
            if (IsMultiCraftButtonReady())
            {

                switch (type)
                {

                    case ButtonShowType.BUTTON_TYP_MULT:
                        if (!GamepadStats)
                        {
                            SetVisible(BACKGROUND.gameObject, true);
                            SetVisible(BUTTON_STOP.gameObject, false);
                            SetVisible(BUTTON_PLUS.gameObject, true);
                            SetVisible(BUTTON_MINUS.gameObject, true);
                            SetVisible(NOTE_JOYPAD.gameObject, false);

                            if (DeveloperConsole) DLog("BUTTON_TYP_MULT", false);
                        }
                        break;

                    case ButtonShowType.BUTTON_TYP_STOP:
                        if (!GamepadStats)
                        {
                            SetVisible(BACKGROUND.gameObject, true);
                            SetVisible(BUTTON_PLUS.gameObject, false);
                            SetVisible(BUTTON_MINUS.gameObject, false);
                            SetVisible(BUTTON_STOP.gameObject, true);
                            SetVisible(NOTE_JOYPAD.gameObject, false);

                            if (DeveloperConsole) DLog("BUTTON_TYP_STOP", false);
                        }
                        break;

                    case ButtonShowType.BUTTON_TYP_JOY:
                        SetVisible(BACKGROUND.gameObject, true);
                        SetVisible(BUTTON_STOP.gameObject, false);
                        SetVisible(BUTTON_PLUS.gameObject, false);
                        SetVisible(BUTTON_MINUS.gameObject, false);
                        SetVisible(NOTE_JOYPAD.gameObject, true);

                    if (DeveloperConsole) DLog("BUTTON_TYP_JOY", false);
                    break;

                    case ButtonShowType.BUTTON_TYP_HIDE:
                        SetVisible(BACKGROUND.gameObject, false);
                        if (DeveloperConsole) DLog("BUTTON_TYP_HIDE", false);
                        break;
                    default:
                        if (DeveloperConsole) DLog("Unknown Button type", false);
                        break;
                }

                
            }
            else {

                DLog("ShowMultiCraftUI Button Not Ready", true);
            }
        }

        /// <summary>
        /// Polled input handling in three steps. With MultiSupport.IsRunning_Auga, it forwards
        /// recipe navigation and maps the gamepad craft button to cancel or craft depending on
        /// InProgress. For every layout, it switches layout when the gamepad state changes. When
        /// not crafting, it steps the amount on the gamepad plus and minus buttons.
        /// </summary>
        public static void UpdateGamepad()
        {

            //Auga handles the gamepad crafting input through its own UI
            if (MultiSupport.IsRunning_Auga)
            {
                if (GUI != null)
                {
                    if (ZInput.IsGamepadActive() && GUI.InCraftTab())
                    {
                        GUI.Invoke("UpdateRecipeGamepadInput", 0f);
                        if (ZInput.GetButtonDown(MultiPad.JYCraftButton))
                        {
                            if (InProgress)
                            {
                                //Theres no function like stop crafting in the game
                                GUI.Invoke("OnCraftCancelPressed", 0f);
                            }
                            else
                            {
                                GUI.Invoke("OnCraftPressed", 0f);
                            }
                        }
                    }
                }

            }

            //For a change since Ive know using Valheim its allow to use gamepad ingame.
            {
                // The layout changes only on a transition, so calls with a stable device do not
                // override layouts set elsewhere. Returning to mouse picks STOP or MULT from
                // InProgress.
                if (GamepadStats != ZInput.IsGamepadActive())
                    {
                        GamepadStats = ZInput.IsGamepadActive();
                        if (GamepadStats)
                        {
                            ShowMultiCraftUI(ButtonShowType.BUTTON_TYP_JOY);
                        }
                        else
                        {
                            if (InProgress)
                            {
                                ShowMultiCraftUI(ButtonShowType.BUTTON_TYP_STOP);
                            }
                            else
                            {
                                ShowMultiCraftUI(ButtonShowType.BUTTON_TYP_MULT);
                            }
                        }
                    }
            }

            // Amount presses go through OnPlusButtonPressed and OnMinusButtonPressed, so the
            // gamepad modifiers in AmountChanges apply here too.
            if (!InProgress)
            {
                
                if (ZInput.GetButtonDown(MultiPad.JYAmountPlus))
                {
                    
                    OnPlusButtonPressed();
                }

                else if (ZInput.GetButtonDown(MultiPad.JYAmountMinus))
                {
                    OnMinusButtonPressed();
                }
            }
        }

        // A helper to avoid putting redundant code.
        public static void CenterMsg(string text)
        {
            // Does nothing when there is no local player; the text is passed through localization
            // before display.
            Player.m_localPlayer?.Message(MessageHud.MessageType.Center, Localization.instance.Localize(text), 0, null);
        }

        private static bool IsNoCraftCost()
        {
            // True only when a local player exists and its no-cost cheat is on.
            return Player.m_localPlayer != null && Player.m_localPlayer.NoCostCheat();
        }
        /// <summary>
        /// While the cheat is on, the warning alternates red and yellow with the sign of
        /// sin(Time.time * 10), so each colour lasts about 0.31 s. Example: at 0.1 s, sin(1) is
        /// about 0.84, giving red; at 0.4 s, sin(4) is about -0.76, giving yellow.
        /// </summary>
        public static void ShowNoCostText()
        {
            if (IsNoCraftCost())
            {
                SetVisible(NOTE_NOCOST.gameObject, true);
                NOTE_TMPNoCost.color = (Mathf.Sin(Time.time * 10) > 0f ? Color.red : Color.yellow);
            }
            else
            {
                SetVisible(NOTE_NOCOST.gameObject, false);
            }

        }


        /// <summary>
        /// An empty string hides the note and any other text shows it; NOTE_TMPNote must already
        /// exist.
        /// </summary>
        public static void SetCraftingCompleted (string text)
        {
            NOTE_TMPNote.text = text;
            SetVisible(NOTE_NOTE.gameObject, text != "" );
        }

        /// <summary>
        /// Construction progress messages appear only with DeveloperConsole on.
        /// </summary>
        private static void ButtonDebug(string text)
        {
            if (DeveloperConsole) DLog(text, false);
        }

        /// <summary>
        /// Stops unless there is a local player and its current crafting station is usable, checked
        /// without showing a message. Each worn item is tested with InventoryGui's CanRepair,
        /// called through Traverse, and restored to full durability. Each repair plays the
        /// station's repair effect and a per-item message, and a summary follows if anything was
        /// repaired. Example: three worn items, two repairable, gives two effects, two messages and
        /// "MultiCraft: 2 items repaired".
        /// </summary>
        public static void RepairAllItems(InventoryGui inventoryGui)
        {

            if (Player.m_localPlayer == null)
            {
                return;
            }
            CraftingStation currentCraftingStation = Player.m_localPlayer.GetCurrentCraftingStation();
            if (currentCraftingStation == null || !currentCraftingStation.CheckUsable(Player.m_localPlayer, showMessage: false))
            {
                return;
            }
            int repairedScore = 0;

            // The shared buffer is cleared first so items from an earlier call are not repaired
            // twice.
            TempWornItem.Clear();
            Player.m_localPlayer.GetInventory().GetWornItems(TempWornItem);
            foreach (ItemDrop.ItemData item in TempWornItem)
            {
                if (Traverse.Create(inventoryGui).Method("CanRepair", new object[]
                {
                    item
                }).GetValue<bool>())
                {
                    repairedScore++;
                    item.m_durability = item.GetMaxDurability();
                    if (currentCraftingStation)
                    {
                        currentCraftingStation.m_repairItemDoneEffects.Create(currentCraftingStation.transform.position, Quaternion.identity, null, 1f, -1);
                    }
                    Player.m_localPlayer.Message(MessageHud.MessageType.TopLeft, Localization.instance.Localize("$msg_repaired", new string[]
                    {
                        item.m_shared.m_name
                    }));

                }
            }
            if (repairedScore > 0)
            {
                Player.m_localPlayer.Message(MessageHud.MessageType.TopLeft, "MultiCraft: " + repairedScore.ToString() + " items repaired");
            }
        }

        /// <summary>
        /// Reused by every RepairAllItems call instead of allocating a new list each time.
        /// </summary>
        private static List<ItemDrop.ItemData> TempWornItem = new List<ItemDrop.ItemData>();
#endregion
        /// <summary>
        /// Keeps duplicate warnings once per selection: the warned list is cleared only when the
        /// item name differs from the last one. Example: select A and warn about X, select A again
        /// and X stays silent, select B and then A and X is warned again.
        /// </summary>
        public static void ResetDuplicateRequirementName(ItemDrop item)
        {
            RequirementNameList.Clear();

            NewSelection = item.name;
            if (OldSelection != NewSelection)
            {
                OldSelection = NewSelection;
                DuplicateRequirementName.Clear();
            }
        }

        /// <summary>
        /// Each name is logged only the first time it is reported for the current selection, as two
        /// warning lines naming the selected item.
        /// </summary>
        public static void ShowDuplicateRequirementWarning(string itemName)
        {
            if (!DuplicateRequirementName.Contains(itemName))
            {
                DuplicateRequirementName.Add(itemName);
                DLog(" " + NewSelection +" contain duplicate requirement: " + itemName, true);
                DLog( " Check " + NewSelection + " config otherwise contact the " + NewSelection +" plugin's author", true);
            }
        }
    }
}
