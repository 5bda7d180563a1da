// Stand-in for the game's characters: Character (messages), Humanoid (inventory) and Player
// (the local player, its id, known materials, crafting station, no-cost cheat, requirements).
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

public class Character : MonoBehaviour
{
    public virtual void Message(MessageHud.MessageType type, string msg, int amount = 0, Sprite icon = null) { }
}

public class Humanoid : Character
{
    protected Inventory m_inventory = new Inventory("Inventory", 8, 4);

    public Inventory GetInventory() { return m_inventory; }
}

public class Player : Humanoid
{
    public static Player m_localPlayer;

    private long m_playerID;
    private bool m_noPlacementCost;
    private CraftingStation m_currentStation;
    private readonly HashSet<string> m_knownMaterial = new HashSet<string>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Start() { }

    public void SetLocalPlayer() { m_localPlayer = this; }

    public void SetPlayerID(long playerID) { m_playerID = playerID; }

    public long GetPlayerID() { return m_playerID; }

    public bool IsPlayer() { return true; }

    public void AddKnownItem(ItemDrop.ItemData item) { m_knownMaterial.Add(item.m_shared.m_name); }

    public bool IsKnownMaterial(string name) { return m_knownMaterial.Contains(name); }

    public void SetCraftingStation(CraftingStation station) { m_currentStation = station; }

    public CraftingStation GetCurrentCraftingStation() { return m_currentStation; }

    public void ToggleNoPlacementCost() { m_noPlacementCost = !m_noPlacementCost; }

    public bool NoCostCheat() { return m_noPlacementCost; }

    /// <summary>The requirements the player can pay for: all of them, or for a one-ingredient recipe the first one held.</summary>
    public Piece.Requirement[] GetPayableRequirements(Recipe recipe, int qualityLevel)
    {
        Piece.Requirement[] payable = recipe.m_resources.Where(r => m_inventory.CountItems(r.m_resItem.m_itemData.m_shared.m_name) >= r.GetAmount(qualityLevel)).ToArray();
        if (recipe.m_requireOnlyOneIngredient) return payable.Take(1).ToArray();
        return payable.Length == recipe.m_resources.Length ? payable : new Piece.Requirement[0];
    }

    public bool HaveRequirements(Recipe recipe, bool discover, int qualityLevel)
    {
        // Unlike the game, this ignores the crafting station and its level, and it ignores the
        // discover flag.
        return GetPayableRequirements(recipe, qualityLevel).Length > 0 || recipe.m_resources.Length == 0;
    }

    public void ConsumeResources(Piece.Requirement[] requirements, int qualityLevel)
    {
        foreach (Piece.Requirement req in requirements)
        {
            m_inventory.RemoveItem(req.m_resItem.m_itemData.m_shared.m_name, req.GetAmount(qualityLevel));
        }
    }

    public override void Message(MessageHud.MessageType type, string msg, int amount = 0, Sprite icon = null)
    {
        // Unlike the game, this does not pass amount or icon on to the HUD, and it drops a message
        // for a player other than the local one rather than sending it to that player's owner.
        if (this == m_localPlayer && MessageHud.instance != null) MessageHud.instance.ShowMessage(type, msg);
    }
}
