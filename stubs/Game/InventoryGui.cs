// Stand-in for the game's inventory window, reduced to its crafting panel: the panel as the
// game's prefab lays it out (Bkg, craft_button_panel with the craft button and its Progress bar,
// one requirement element per ingredient with its res_amount label), the craft and upgrade tabs,
// the recipe list, and crafting: a press starts a craft that completes after m_craftDuration.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InventoryGui : MonoBehaviour
{
    public static InventoryGui instance;

    public GameObject m_inventoryRoot;
    public Button m_tabCraft;
    public Button m_tabUpgrade;
    public Transform m_recipeListRoot;
    public TMP_Text m_recipeName;
    public GameObject[] m_recipeRequirementList;
    public Button m_craftButton;
    public GuiBar m_craftProgressBar;
    public float m_craftDuration = 2f;

    private List<KeyValuePair<Recipe, ItemDrop.ItemData>> m_availableRecipes = new List<KeyValuePair<Recipe, ItemDrop.ItemData>>();
    private readonly List<GameObject> m_recipeList = new List<GameObject>();
    private KeyValuePair<Recipe, ItemDrop.ItemData> m_selectedRecipe;
    private Recipe m_craftRecipe;
    private float m_craftTimer = -1f;

    private static Transform AddChild(Transform parent, string name, params Type[] components)
    {
        var types = new List<Type> { typeof(RectTransform) };
        types.AddRange(components);
        Transform child = new GameObject(name, types.ToArray()).transform;
        child.SetParent(parent);
        return child;
    }

    /// <summary>Builds the window as its prefab holds it; it opens with the craft tab selected.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Awake()
    {
        instance = this;
        m_inventoryRoot = AddChild(transform, "root").gameObject;
        m_inventoryRoot.SetActive(false);
        Transform crafting = AddChild(m_inventoryRoot.transform, "Crafting");
        AddChild(crafting, "Bkg");
        m_tabCraft = AddChild(crafting, "TabCraft", typeof(Button)).GetComponent<Button>();
        m_tabCraft.onClick.AddListener(OnTabCraftPressed);
        m_tabCraft.interactable = false;
        m_tabUpgrade = AddChild(crafting, "TabUpgrade", typeof(Button)).GetComponent<Button>();
        m_tabUpgrade.onClick.AddListener(OnTabUpgradePressed);
        m_recipeListRoot = AddChild(crafting, "RecipeList");
        Transform description = AddChild(crafting, "Decription");
        m_recipeName = AddChild(description, "recipe_name", typeof(TMP_Text)).GetComponent<TMP_Text>();
        Transform requirements = AddChild(description, "requirements");
        m_recipeRequirementList = new GameObject[4];
        for (int i = 0; i < m_recipeRequirementList.Length; i++)
        {
            Transform element = AddChild(requirements, "res_" + i);
            AddChild(element, "res_name", typeof(TMP_Text));
            AddChild(element, "res_amount", typeof(TMP_Text));
            m_recipeRequirementList[i] = element.gameObject;
        }
        Transform buttonPanel = AddChild(description, "craft_button_panel");
        m_craftButton = AddChild(buttonPanel, "CraftButton", typeof(Button)).GetComponent<Button>();
        AddChild(m_craftButton.transform, "Text", typeof(TMP_Text)).GetComponent<TMP_Text>().text = "Craft";
        m_craftButton.onClick.AddListener(OnCraftPressed);
        m_craftProgressBar = AddChild(buttonPanel, "Progress", typeof(GuiBar)).GetComponent<GuiBar>();
        m_craftProgressBar.gameObject.SetActive(false);
    }

    public bool IsVisible() { return m_inventoryRoot.activeSelf; }

    public bool InCraftTab() { return !m_tabCraft.interactable; }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Show(Container container, int activeGroup = 1)
    {
        // Unlike the game's window, this ignores the container and activeGroup arguments: it only
        // shows the root and refreshes the crafting panel, with no container panel.
        m_inventoryRoot.SetActive(true);
        UpdateCraftingPanel();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Hide()
    {
        m_inventoryRoot.SetActive(false);
    }

    private void OnTabCraftPressed()
    {
        m_tabCraft.interactable = false;
        m_tabUpgrade.interactable = true;
        UpdateCraftingPanel();
    }

    private void OnTabUpgradePressed()
    {
        m_tabCraft.interactable = true;
        m_tabUpgrade.interactable = false;
        UpdateCraftingPanel();
    }

    /// <summary>Lists the recipes of the craft tab (the upgrade tab has none here) and keeps or makes a selection.</summary>
    private void UpdateCraftingPanel()
    {
        foreach (GameObject element in m_recipeList) Destroy(element);
        m_recipeList.Clear();
        m_availableRecipes = new List<KeyValuePair<Recipe, ItemDrop.ItemData>>();
        if (InCraftTab())
        {
            // The game lists only the recipes the player knows and can make at the current
            // station; this stub offers every recipe in the database, with no station or knowledge
            // filter.
            foreach (Recipe recipe in ObjectDB.instance.m_recipes)
            {
                m_availableRecipes.Add(new KeyValuePair<Recipe, ItemDrop.ItemData>(recipe, null));
                GameObject element = AddChild(m_recipeListRoot, recipe.name, typeof(Button)).gameObject;
                element.GetComponent<Button>().onClick.AddListener(() => OnSelectedRecipe(element));
                m_recipeList.Add(element);
            }
        }
        SetRecipe(Math.Max(0, GetSelectedRecipeIndex()), true);
    }

    public List<GameObject> GetRecipeElements() { return m_recipeList; }

    private int GetSelectedRecipeIndex()
    {
        return m_availableRecipes.FindIndex(r => r.Key == m_selectedRecipe.Key);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SetRecipe(int index, bool center)
    {
        if (index < 0 || index >= m_availableRecipes.Count)
        {
            m_selectedRecipe = default(KeyValuePair<Recipe, ItemDrop.ItemData>);
            m_recipeName.text = "";
            return;
        }
        m_selectedRecipe = m_availableRecipes[index];
        m_recipeName.text = Localization.instance.Localize(m_selectedRecipe.Key.m_item.m_itemData.m_shared.m_name);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnSelectedRecipe(GameObject button)
    {
        SetRecipe(m_recipeList.IndexOf(button), false);
    }

    /// <summary>Up and down on the stick or the d-pad move the selection.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void UpdateRecipeGamepadInput()
    {
        if (m_availableRecipes.Count == 0) return;
        int index = GetSelectedRecipeIndex();
        if (ZInput.GetButtonDown("JoyLStickDown") || ZInput.GetButtonDown("JoyDPadDown"))
        {
            SetRecipe(Math.Min(m_availableRecipes.Count - 1, index + 1), true);
        }
        if (ZInput.GetButtonDown("JoyLStickUp") || ZInput.GetButtonDown("JoyDPadUp"))
        {
            SetRecipe(Math.Max(0, index - 1), true);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Update()
    {
        Player player = Player.m_localPlayer;
        if (!IsVisible() || player == null) return;
        if (ZInput.IsGamepadActive()) UpdateRecipeGamepadInput();

        Recipe recipe = m_selectedRecipe.Key;
        if (InCraftTab() && recipe != null)
        {
            // Quality is fixed at 1 here, so the panel only ever shows a craft cost and never an
            // upgrade cost; the game takes the quality from the item being upgraded.
            int quality = 1;
            bool allowedQuality = quality <= recipe.m_item.m_itemData.m_shared.m_maxQuality;
            SetupRequirementList(quality, player, allowedQuality);
            m_craftButton.interactable = allowedQuality && (player.HaveRequirements(recipe, false, quality) || player.NoCostCheat());
        }

        if (m_craftRecipe != null)
        {
            m_craftProgressBar.gameObject.SetActive(true);
            m_craftTimer += Time.deltaTime;
            if (m_craftTimer >= m_craftDuration)
            {
                DoCrafting(player);
                m_craftRecipe = null;
            }
        }
        else
        {
            m_craftProgressBar.gameObject.SetActive(false);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SetupRequirementList(int quality, Player player, bool allowedQuality)
    {
        int i = 0;
        foreach (Piece.Requirement req in m_selectedRecipe.Key.m_resources)
        {
            if (i < m_recipeRequirementList.Length && SetupRequirement(m_recipeRequirementList[i].transform, req, player, true, quality))
            {
                i++;
            }
        }
        for (int j = 0; j < m_recipeRequirementList.Length; j++) m_recipeRequirementList[j].SetActive(j < i);
    }

    /// <summary>Shows one ingredient's name and cost, red when the player holds too few; false for a cost of 0.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool SetupRequirement(Transform elementRoot, Piece.Requirement req, Player player, bool craft, int quality)
    {
        string itemName = req.m_resItem.m_itemData.m_shared.m_name;
        int amount = req.GetAmount(quality);
        if (amount <= 0) return false;
        elementRoot.Find("res_name").GetComponent<TMP_Text>().text = Localization.instance.Localize(itemName);
        TMP_Text label = elementRoot.Find("res_amount").GetComponent<TMP_Text>();
        label.text = amount.ToString();
        // When too few are held, the game makes the label blink between red and white over time;
        // in this stub it stays plain red.
        label.color = player.GetInventory().CountItems(itemName) >= amount || player.NoCostCheat() ? Color.white : Color.red;
        return true;
    }

    /// <summary>Starts crafting the selected recipe when the player can pay for it (or has the no-cost cheat).</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnCraftPressed()
    {
        Player player = Player.m_localPlayer;
        Recipe recipe = m_selectedRecipe.Key;
        if (player == null || recipe == null) return;
        if (!player.HaveRequirements(recipe, false, 1) && !player.NoCostCheat()) return;
        m_craftRecipe = recipe;
        m_craftTimer = 0f;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnCraftCancelPressed()
    {
        m_craftRecipe = null;
        m_craftTimer = -1f;
    }

    /// <summary>Adds the crafted item and takes the materials; nothing happens when it does not fit.</summary>
    private void DoCrafting(Player player)
    {
        Recipe recipe = m_craftRecipe;
        Piece.Requirement[] cost = player.GetPayableRequirements(recipe, 1);
        if (!player.NoCostCheat() && !player.HaveRequirements(recipe, false, 1)) return;
        if (!player.GetInventory().AddItem(recipe.m_item.gameObject, recipe.m_amount))
        {
            player.Message(MessageHud.MessageType.Center, "$inventory_full");
            return;
        }
        if (!player.NoCostCheat()) player.ConsumeResources(cost, 1);
    }
}
