// Stand-in for the game's world objects: the network objects (ZNetScene, ZNetView, ZDO),
// containers with privacy, use and their wagon or ship, wards (PrivateArea), crafting stations,
// effects, input (ZInput), messages (MessageHud), Localization and the stable string hash.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public static class StringExtensionMethods
{
    /// <summary>A hash that is the same on every run (FNV-1a over the characters).</summary>
    public static int GetStableHashCode(this string str)
    {
        unchecked
        {
            uint hash = 2166136261;
            foreach (char c in str) hash = (hash ^ c) * 16777619;
            return (int)hash;
        }
    }
}

public class ZNetScene : MonoBehaviour
{
    public static ZNetScene instance;

    /// <summary>Runs when a world loads.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Awake() { instance = this; }
}

public class ZDO
{
    private readonly Dictionary<int, long> m_longs = new Dictionary<int, long>();
    private long m_owner;

    public long GetLong(int hash, long defaultValue = 0L) { return m_longs.TryGetValue(hash, out long v) ? v : defaultValue; }

    public void Set(int hash, long value) { m_longs[hash] = value; }

    public long GetOwner() { return m_owner; }

    public void SetOwner(long uid) { m_owner = uid; }
}

public class ZNetView : MonoBehaviour
{
    private ZDO m_zdo;

    private void Awake() { m_zdo = new ZDO(); }

    public ZDO GetZDO() { return m_zdo; }

    /// <summary>True when the local player owns the object's data.</summary>
    public bool IsOwner() { return Player.m_localPlayer != null && m_zdo.GetOwner() == Player.m_localPlayer.GetPlayerID(); }
}

public class Vagon : MonoBehaviour { }

public class Ship : MonoBehaviour { }

public class Container : MonoBehaviour
{
    public enum PrivacySetting { Private, Public }

    public string m_name = "Container";
    public int m_width = 3;
    public int m_height = 2;
    public PrivacySetting m_privacy = PrivacySetting.Public;
    public Vagon m_wagon;

    private ZNetView m_nview;
    private Piece m_piece;
    private Inventory m_inventory;
    private bool m_inUse;

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Awake()
    {
        m_nview = GetComponentInParent<ZNetView>();
        if (m_nview == null || m_nview.GetZDO() == null) return;
        m_piece = GetComponentInParent<Piece>();
        m_inventory = new Inventory(m_name, m_width, m_height);
    }

    /// <summary>Unity's call when the object is destroyed; here the container's piece is gone.</summary>
    private void OnDestroy() { OnDestroyed(); }

    /// <summary>The game drops the contents here; this stand-in has no ground to drop them on.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnDestroyed() { }

    public Inventory GetInventory() { return m_inventory; }

    public bool IsInUse() { return m_inUse; }

    public void SetInUse(bool inUse) { m_inUse = inUse; }

    /// <summary>A private container opens only for the player who built it.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool CheckAccess(long playerID)
    {
        return m_privacy == PrivacySetting.Public || (m_piece != null && m_piece.GetCreator() == playerID);
    }
}

/// <summary>A ward: inside its radius only its builder has access.</summary>
public class PrivateArea : MonoBehaviour
{
    private static readonly List<PrivateArea> m_allAreas = new List<PrivateArea>();

    public float m_radius = 10f;

    private void Awake() { m_allAreas.Add(this); }

    private void OnDestroy() { m_allAreas.Remove(this); }

    private bool HaveLocalAccess()
    {
        Piece piece = GetComponent<Piece>();
        return piece != null && piece.GetCreator() == Player.m_localPlayer.GetPlayerID();
    }

    public static bool CheckAccess(Vector3 point, float radius = 0f, bool flash = true, bool wardCheck = false)
    {
        foreach (PrivateArea area in m_allAreas)
        {
            if (area.gameObject.activeInHierarchy && Vector3.Distance(area.transform.position, point) < area.m_radius + radius && !area.HaveLocalAccess())
            {
                return false;
            }
        }
        return true;
    }
}

/// <summary>Effects need a renderer, which is not here: nothing is spawned.</summary>
public class EffectList
{
    public GameObject[] Create(Vector3 basePos, Quaternion baseRot, Transform baseParent = null, float scale = 1f, int variant = -1)
    {
        return new GameObject[0];
    }
}

public class CraftingStation : MonoBehaviour
{
    public float m_useDistance = 2f;
    public EffectList m_repairItemDoneEffects = new EffectList();

    public bool CheckUsable(Player player, bool showMessage)
    {
        return Vector3.Distance(player.transform.position, transform.position) <= m_useDistance;
    }
}

public class GuiBar : MonoBehaviour { }

public enum GamepadInput
{
    DPadLeft, DPadRight, DPadDown, DPadUp, FaceButtonA, FaceButtonB, FaceButtonX, FaceButtonY,
    StickLButton, StickRButton, BumperL, BumperR, TriggerL, TriggerR, Select, Start
}

/// <summary>The game's input by button name; the host sets the states. A press is "down" for one frame.</summary>
public static class ZInput
{
    private static bool gamepadActive;
    private static readonly HashSet<string> held = new HashSet<string>();
    private static readonly Dictionary<string, int> downFrame = new Dictionary<string, int>();

    public static bool IsGamepadActive() { return gamepadActive; }

    public static bool GetButton(string name) { return held.Contains(name) || GetButtonDown(name); }

    public static bool GetButtonDown(string name) { return downFrame.TryGetValue(name, out int frame) && frame == Time.frameCount; }

    public static void SetGamepadActive(bool active) { gamepadActive = active; }

    public static void SetButton(string name, bool down)
    {
        if (down) held.Add(name); else held.Remove(name);
    }

    /// <summary>The button is down during the next frame.</summary>
    public static void PressButton(string name) { downFrame[name] = Time.frameCount + 1; }
}

/// <summary>Shows messages to the player; here they are printed and kept in order.</summary>
public class MessageHud : MonoBehaviour
{
    public enum MessageType { TopLeft = 1, Center = 2 }

    public static MessageHud instance;
    public readonly List<string> m_centerMessages = new List<string>();

    private void Awake() { instance = this; }

    public void ShowMessage(MessageType type, string text)
    {
        Console.WriteLine($"[{type}] {text}");
        if (type == MessageType.Center) m_centerMessages.Add(text);
    }
}

/// <summary>No translation table here: tokens stay as they are, the words given fill $1, $2, ...</summary>
public class Localization
{
    public static Localization instance { get; } = new Localization();

    public string Localize(string text) { return text; }

    public string Localize(string text, params string[] words)
    {
        for (int i = 0; i < words.Length; i++) text = text.Replace("$" + (i + 1), words[i]);
        return text;
    }
}
