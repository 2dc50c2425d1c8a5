/*
 * Keeps this object only when the loaded save contained a cooking ninja entry. It registers a pack
 * that carries no data. Loading that pack sets a flag, and once GameManager reports that all saves
 * are loaded, an object without the flag destroys itself. The pack's presence alone records the
 * state.
 */
using System.Collections.Generic;
using LanleTix;
using UnityEngine;

public class CookingNinjaSaveable : MonoBehaviour, ISaveable
{
    public bool SaveInDefaultSave { get; } = false;
    public int SavePriority { get; }

    private bool wasCookingNinjaSaveLoaded;

    #region MonoBehaviour

    private void Awake()
    {
        Game.SaveLoadManager.RegisterToSave(this);
        // Subscribed in Awake so the handler is in place before saves finish loading. OnDestroy
        // removes it again.
        Singleton<GameManager>.Me.SaveLoaded += OnAllSavesLoaded;
    }

    private void OnDestroy()
    {
        Game.SaveLoadManager.UnregisterFromSave(this);
        Singleton<GameManager>.Me.SaveLoaded -= OnAllSavesLoaded;
    }

    #endregion

    private void OnCookingNinjaSaveLoaded()
    {
        wasCookingNinjaSaveLoaded = true;
    }

    private void OnAllSavesLoaded()
    {
        if (!wasCookingNinjaSaveLoaded)
        {
            Destroy(gameObject);
        }
    }

    public ISavePack SaveYourself()
    {
        return new CookingNinjaSavePack();
    }

    public class CookingNinjaSavePack : ISavePack
    {
        public void AfterLoad()
        {
            // FindObjectOfType returns a single instance, so when several exist only one gets
            // flagged.
            CookingNinjaSaveable trigger = FindObjectOfType<CookingNinjaSaveable>();
            if (trigger != null)
            {
                trigger.OnCookingNinjaSaveLoaded();
            }
        }

        public void BeforeSave()
        {
            return;
        }

        public bool BinaryData(out int id, out byte[] data)
        {
            data = null;
            // No binary payload: the method returns false and gives a placeholder id.
            id = int.MinValue;
            return false;
        }

        public void DeserializeBinary(Dictionary<int, byte[]> data)
        {
            return;
        }
    }
}
