/*
 * Reward is a movable prize object whose mesh texture shows its prize level, with a nested save
 * record that persists its id and chosen texture. Saving copies the id and texture index into
 * RewardSave. Loading instantiates the asset from the rewards bundle by assetId, reapplies the
 * texture through SetPrizeType and restores the id and transform.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Reward : DummyMovable, IInstantiable<Reward>
{
    public List<Texture2D> textures;

    public Text myText;
    private int currentTextureID;

    private MeshRenderer myRenderer;

    public override void Awake()
    {
        base.Awake();

        // Cached after base.Awake so SetPrizeType can retexture the first MeshRenderer found on
        // this object or its children.
        myRenderer = gameObject.GetComponentInChildren<MeshRenderer>();
    }

    public Reward GetInstance()
    {
        return Instantiate(gameObject).GetComponent<Reward>();
    }

    #region ISavable implementation

    public override MovableSave SaveMovable()
    {
        return new RewardSave().Set(this);
    }

    public void OnCreate(SpawnPoint where)
    {
    }

    /// <summary>
    /// A level at or beyond the texture count leaves both the texture and currentTextureID
    /// unchanged. For example, a saved texID of 5 with three textures loads with the prefab's
    /// default look.
    /// </summary>
    public void SetPrizeType(int prizeLevel)
    {
        if (textures.Count > prizeLevel)
        {
            currentTextureID = prizeLevel;
            myRenderer.material.SetTexture("_MainTex", textures[prizeLevel]);
        }
    }

    public class RewardSave : MovableSave
    {
        /// <summary>
        /// Declared with new, hiding any inherited id member; Set and AfterLoadMovable read and
        /// write this field.
        /// </summary>
        public new int id;
        public int texID;

        public override MovableSave Set(IMovable movable)
        {
            base.Set(movable);
            Reward reward = (Reward)movable;
            id = reward.id;
            texID = reward.currentTextureID;
            return this;
        }

        public override IMovable AfterLoadMovable()
        {
            GameObject asset = Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.REWARDS, assetId.ToString());
            if (asset != null)
            {
                Reward instance = Instantiate(asset).GetComponent<Reward>();
                instance.SetPrizeType(texID);
                instance.id = id;
                instance.transform.position = position;
                instance.transform.rotation = rotation;
                instance.transform.localScale = scale;
                return instance;
            }
            else
            {
                Debug.LogError("LOAD: Missing ProductPart " + movableId + " " + assetId);
                return null;
            }
        }
    }

    #endregion
}
