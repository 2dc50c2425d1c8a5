/*
 * Splits an object into pieces as its condition drops: each configured part has a condition
 * threshold. When the HP-change event shows the condition at or below that threshold, the attached
 * part is hidden and a detached copy is spawned from an asset bundle. Detaching also plays a
 * sound, takes this object and its DummyMovable off the save list and raises OnCompundBreak. After
 * a load, the save pack finds the object by ID and only hides the parts that are past their
 * threshold, without spawning copies. Ending a repair restores every part.
 */
#region Usings

using System;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;

#endregion

public class CompoundDestructible : DestructibleComponent, ISaveable
{
    #region Nested classes

    [Serializable]
    private class CompoundDestructibleSaveData : ISavePack
    {
        #region ISavePack

        public void AfterLoad()
        {
            // No container means nothing can be matched, so restoring is skipped.
            if (Game.KitchenServices?.ObjectContainer == null) return;
            // Every registered CompoundDestructible with a matching ID is initialised, not just
            // the first one.
            List<CompoundDestructible> destructibles = Game.KitchenServices.ObjectContainer.GetObjects<CompoundDestructible>(false);
            foreach (CompoundDestructible destructible in destructibles)
            {
                if (destructible.ID == id)
                {
                    destructible.InitializeFromSave();
                }
            }
        }

        public void BeforeSave()
        {
        }

        public bool BinaryData(out int id, out byte[] data)
        {
            id = int.MinValue;
            data = null;
            return false;
        }

        public void DeserializeBinary(Dictionary<int, byte[]> data)
        {
        }

        #endregion

        #region Global members

        public int id;

        public CompoundDestructibleSaveData()
        {
        }

        public CompoundDestructibleSaveData(int id)
        {
            this.id = id;
        }

        #endregion
    }

    [Serializable]
    private class DestructibleCompoundPartData
    {
        #region Global members

        [SerializeField]
        private float detachMinimumHPPercentage;

        [SerializeField]
        private GameObject partAttachedGameobject;

        [SerializeField]
        private Transform partDetachedSpawnPosition;

        [SerializeField]
        private AssetBundleType partDetachedAssetBundleType;

        [SerializeField]
        private int partDetachedID;

        public float DetachMinimumHpPercentage => detachMinimumHPPercentage;

        public GameObject PartAttachedGameObject => partAttachedGameobject;

        public Transform PartDetachedSpawnPosition => partDetachedSpawnPosition;

        public AssetBundleType PartDetachedAssetBundleType => partDetachedAssetBundleType;

        public int PartDetachedID => partDetachedID;

        /// <summary>
        /// Runtime flag so that each part detaches only once until a repair resets it. It has no
        /// SerializeField, so Unity doesn't store it.
        /// </summary>
        public bool DetachPerformed { get; set; }

        #endregion
    }
    #endregion

    #region Delegates & Events

    [SerializeField]
    private List<DestructibleCompoundPartData> destructibleCompoundParts;

    [SerializeField]
    private string destroySound;

    /// <summary>
    /// Raised once for each part detached through the HP-change handler. It is not raised by
    /// InitializeFromSave.
    /// </summary>
    public Action OnCompundBreak;

    #endregion

    #region Other members

    private float strength = 3f;

    public bool SaveInDefaultSave => false;

    public int SavePriority => 0;

    private bool IsDuringGameLoad => LanleTix.Singleton<GameManager>.Me.GameLoaded;

    #endregion

    #region Public & Internal methods

    /// <summary>
    /// Uses the same threshold rule as HandleDestructibleOnHpChange but only hides parts. No prefab
    /// is spawned, no sound plays and no event fires, which avoids duplicate pieces after a load.
    /// </summary>
    public void InitializeFromSave()
    {
        foreach (DestructibleCompoundPartData destructibleCompoundPartData in destructibleCompoundParts)
        {
            if (!destructibleCompoundPartData.DetachPerformed && destructibleCompoundPartData.DetachMinimumHpPercentage >= destructibleBase.PercentageCondition)
            {
                destructibleCompoundPartData.PartAttachedGameObject.SetActive(value: false);
                destructibleCompoundPartData.DetachPerformed = true;
            }
        }
    }

    /// <summary>
    /// Shows every part again and clears the flags, so the thresholds can trigger again.
    /// </summary>
    public override void OnRepairEnd()
    {
        base.OnRepairEnd();
        foreach (DestructibleCompoundPartData destructibleCompoundPartData in destructibleCompoundParts)
        {
            destructibleCompoundPartData.PartAttachedGameObject.SetActive(value: true);
            destructibleCompoundPartData.DetachPerformed = false;
        }
    }

    public ISavePack SaveYourself()
    {
        return new CompoundDestructibleSaveData(ID);
    }

    #endregion

    #region Unity lifecycle

    protected override void Awake()
    {
        base.Awake();
        Game.KitchenServices?.ObjectContainer?.RegisterObject(this);
        Game.SaveLoadManager.RegisterToSave(this);
    }

    protected virtual void Start()
    {
        // Subscribing in Start relies on destructibleBase having been set by base.Awake.
        if (destructibleBase != null) destructibleBase.OnHpChange += HandleDestructibleOnHpChange;
    }

    protected virtual void OnDestroy()
    {
        if (destructibleBase != null) destructibleBase.OnHpChange -= HandleDestructibleOnHpChange;
        Game.KitchenServices?.ObjectContainer?.UnRegisterObject(this);
        Game.SaveLoadManager.UnregisterFromSave(this);
    }

    #endregion

    #region Other methods

    private void HandleDestructibleOnHpChange()
    {
        // Returns early while GameManager.GameLoaded is true.
        if (destructibleBase == null || IsDuringGameLoad) return;
        foreach (DestructibleCompoundPartData destructibleCompoundPartData in destructibleCompoundParts)
        {
            // A threshold of 50 with a condition falling from 60 to 45 detaches the part; a later
            // drop to 30 does nothing more, because DetachPerformed is already set.
            if (!destructibleCompoundPartData.DetachPerformed && destructibleCompoundPartData.DetachMinimumHpPercentage >= destructibleBase.PercentageCondition)
            {
                destructibleCompoundPartData.PartAttachedGameObject.SetActive(value: false);
                // The asset name is the part's numeric ID as a string. A missing prefab still
                // hides the part and marks it detached.
                GameObject detachedPrefab = Game.AssetBundles.LoadAsset<GameObject>(destructibleCompoundPartData.PartDetachedAssetBundleType, destructibleCompoundPartData.PartDetachedID.ToString());
                if (detachedPrefab != null)
                {
                    GameObject detachedPart = Instantiate(detachedPrefab);
                    detachedPart.name = detachedPrefab.name;
                    detachedPart.transform.position = destructibleCompoundPartData.PartDetachedSpawnPosition.transform.position;
                    detachedPart.transform.rotation = destructibleCompoundPartData.PartDetachedSpawnPosition.transform.rotation;
                    Game.KitchenServices.FracturedObjects.AddFracturedObject(detachedPart);
                }
                destructibleCompoundPartData.DetachPerformed = true;
                PlayDestroySound();
                // Once a part has broken off, this object and its DummyMovable stop being saved.
                Game.SaveLoadManager.UnregisterFromSave(this);
                Game.SaveLoadManager.UnregisterFromSave(GetComponent<DummyMovable>());
                OnCompundBreak?.Invoke();
			}
		}
    }

    private void PlayDestroySound()
    {
        // An empty sound name means the detach happens silently.
        if (!string.IsNullOrEmpty(destroySound))
            MasterAudio.PlaySound3DAtTransformAndForget(destroySound, base.transform);
    }

    #endregion
}
