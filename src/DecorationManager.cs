/*
 * Tracks which kitchen decorations are unlocked and bought, merging runtime lists with
 * inspector-set start lists. It looks decorations up by ID across the scene decorations' levels
 * and the special decorations found in child objects. Buying deducts RealPrice from PlayerStats
 * cash. Progress persists through the nested save pack, whose BeforeSave takes the runtime lists
 * and whose AfterLoad puts them back onto the static Me instance. Context-menu tools renumber,
 * rebuild and audit IDs in the editor.
 */
using System;
using System.Collections.Generic;
using CS.GUI;
using System.Linq;
using Rewired.Integration.UnityUI;
using UnityEngine;
using LanleTix;
using WI;

public class DecorationManager : MonoBehaviour, ISaveable
{
    /// <summary>
    /// Set in Awake, so the most recently awakened instance is the one the save pack reads and
    /// writes.
    /// </summary>
    public static DecorationManager Me {get; private set;} 

    /// <summary>
    /// Runtime-only; the OnStart lists are never merged into it, and the query methods check or
    /// union both.
    /// </summary>
    private List<int> UnlockedDecorations = new List<int>();

    private List<int> BoughtDecorations = new List<int>();

    public List<int> UnlockedOnStart = new List<int>();
    public List<int> BoughtOnStart = new List<int>();

    public List<int> FlamableDecorations = new List<int>();

    public List<KitchenSceneDecoration> KitchenSceneDecorations = new List<KitchenSceneDecoration>();
    
    [HideInInspector]
    public KitchenSpecialDecorationManager SpecialDecorationsManager;

    public GameObject KitchenSceneSetterGameObject;

    void Awake()
    {
        Me = this;
        InitSpecialDecorationsManager();
        Game.SaveLoadManager.RegisterToSave(this);
    }

    private void OnDestroy() {
        Game.SaveLoadManager.UnregisterFromSave(this);
    }

    public string GetPreviewNameByID(int ID)
    {
        var decoration = GetByID(ID);
        if (decoration != null) {
            return decoration.TextureName;
        }
        return "";
    }

    /// <summary>
    /// Levels of scene decorations are searched before special decorations and the first match is
    /// returned; the result is null when neither holds the ID.
    /// </summary>
    public IKitchenDecorationBase GetByID(int ID)
    {
        foreach (var keat in KitchenSceneDecorations) {
            foreach (var level in keat.levels) {
                if (level.ID == ID) {
                    return level;
                }
            }
        }
        if (SpecialDecorationsManager != null) {
            foreach (var specialDecoration in SpecialDecorationsManager.SpecialDecorations) {
                if (specialDecoration.ID == ID) {
                    return specialDecoration;
                }
            }
        }

        return null;
    }

    public bool IsDecorationUnlocked(int ID)
    {
        if (UnlockedOnStart.Contains(ID) || UnlockedDecorations.Contains(ID)) {
            return true;
        }
        else {
            return false;
        }
    }

    public bool IsDecorationBought(int ID)
    {
        if (BoughtOnStart.Contains(ID) || BoughtDecorations.Contains(ID)) {
            return true;
        }
        else {
            return false;
        }
    }

    public List<int> GetUnlockedDecorations()
    {
        // Union drops duplicates, so an ID in both lists appears once.
        return UnlockedDecorations.Union(UnlockedOnStart).ToList();
    }
    public List<int> GetBoughtDecorations()
    {
        return BoughtDecorations.Union(BoughtOnStart).ToList();
    }

    public bool CanBuyDecoration(int ID)
    {
        var decoration = GetByID(ID);
        if (decoration == null) {
            return false;
        }
        if (decoration.RealPrice <= PlayerStats.Me.Cash) { return true; }
        return false;
    }
    public bool CanBuyDecoration(KitchenSceneDecoration.DecorationLevel dl)
    {
        if (dl.RealPrice <= PlayerStats.Me.Cash) { return true; }
        return false;
    }


    /// <summary>
    /// An ID already in BoughtDecorations logs an error and charges nothing; otherwise cash drops
    /// by the decoration's RealPrice under the PRODUCTS cash type.
    /// </summary>
    public void BuyDecoration(int decorationID)
    {
        if (!BoughtDecorations.Contains(decorationID)) {
            var decorationLevel = GetByID(decorationID);
            BoughtDecorations.Add(decorationID);
            PlayerStats.Me.ChangeCash(-decorationLevel.RealPrice, PlayerStats.CashType.PRODUCTS);
        }
        else {
            Debug.LogErrorFormat("You tried to buy decoration with ID: {0}. This one theoretically is already bought.", decorationID);
        }
    }

    public void InitSpecialDecorationsManager()
    {
        // GetComponentInChildren also checks this GameObject; with no match
        // SpecialDecorationsManager stays null and the null-conditional skips
        // FindSpecialDecorations.
        SpecialDecorationsManager = GetComponentInChildren<KitchenSpecialDecorationManager>();
        SpecialDecorationsManager?.FindSpecialDecorations();
    }


    public List<KitchenDecoration> GetAllDecorations()
    {
        List<KitchenDecoration> allDecorations = new List<KitchenDecoration>();
        foreach (KitchenSceneDecoration keat in KitchenSceneDecorations) {
            allDecorations.Add(keat);
        }
        if (SpecialDecorationsManager != null) {
            allDecorations.Add(SpecialDecorationsManager);
        }
        return allDecorations;
    }

    /// <summary>
    /// level indexes the levels collection directly, so it is zero-based.
    /// </summary>
    public int GetDecorationCost(KitchenSceneDecoration decoration, int level)
    {
        return decoration.levels[level].RealPrice;
    }


#region EFFECTS

    /// <summary>
    /// Repeated IDs are ignored; an ID already in UnlockedOnStart can still be added here.
    /// </summary>
    public void UnlockDecoration(int ID)
    {
        if (!UnlockedDecorations.Contains(ID)) {
            UnlockedDecorations.Add(ID);
        }
    }

    #region DEV_TOOLS

    [ContextMenu("Set ID (WARNING USE RARLY, CAN DESTROY PREVIOUS SAVE)")]
    public void RenewIDToAllKitchenMaterials()
    {
        int i = 0;
        foreach (KitchenSceneDecoration keat in KitchenSceneDecorations) {
            foreach (var level in keat.levels) {
                i++;
                level.ID = i;
            }
        }
    }

    [ContextMenu("Renew KitchenDecoration list")]
    public void RenewKitchenDecorationList()
    {
        // Replaces the list with every KitchenSceneDecoration on KitchenSceneSetterGameObject, in
        // component order.
        var components = KitchenSceneSetterGameObject.GetComponents<KitchenSceneDecoration>();
        KitchenSceneDecorations.Clear();
        foreach (var component in components) {
            KitchenSceneDecorations.Add(component);
        }
    }

    [ContextMenu("FindFirstEmptyID")]
    public void FindFirstEmptyID()
    {
        InitSpecialDecorationsManager();
        var decorations = GetAllDecorations().Distinct().ToList();
        var IDs = new Dictionary<int, int>();
        foreach (var decoration in decorations) {
            var decorationIDs = decoration.GetIDs();
            foreach (var id in decorationIDs) {
                if (!IDs.ContainsKey(id)) {
                    IDs.Add(id, 0);
                }
                IDs[id]++;
            }
        }
        var sortedIDs = from entry in IDs orderby entry.Key ascending select entry;
        var minimumValue = 0;
        foreach (var id in sortedIDs) {
            if (id.Value > 1) {
                Debug.LogError("Duplicated decorations with ids: " + id.Key);
            }
            if (id.Key == minimumValue) {
                minimumValue++;
            }
        }
        Debug.Log("Min ID: " + minimumValue);
    }
    
#endregion

#endregion EFFECTS
    public ISavePack SaveYourself()
    {
        // The pack starts with empty lists; only BeforeSave fills them.
        return new DecorationManagerSave();
    }

    public bool SaveInDefaultSave => true;

    public int SavePriority => 302;

    public class DecorationManagerSave : ISavePack
    {
        public List<int> UnlockedDecorations = new List<int>();
        public List<int> BoughtDecorations = new List<int>();

        /// <summary>
        /// Assigns the loaded lists by reference; nothing happens when no manager exists yet.
        /// </summary>
        public void AfterLoad()
        {
            if (DecorationManager.Me != null) 
            {
                DecorationManager.Me.UnlockedDecorations = UnlockedDecorations;
                DecorationManager.Me.BoughtDecorations = BoughtDecorations;
            }
        }

        public void BeforeSave()
        {
            UnlockedDecorations = DecorationManager.Me.UnlockedDecorations;
            BoughtDecorations = DecorationManager.Me.BoughtDecorations;
        }

        /// <summary>
        /// Always reports no binary data; this pack carries only its two lists.
        /// </summary>
        public bool BinaryData(out int id, out byte[] data)
        {
            data = null;
            id = int.MinValue;
            return false;
        }

        public void DeserializeBinary(Dictionary<int, byte[]> data)
        {}
    }
}
