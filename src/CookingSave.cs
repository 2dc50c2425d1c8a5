/*
 * Holds the list of save packs that make up one game save and drives them through saving and
 * loading. BeforeSave lets each pack capture its state, ApplyLoad restores the packs in two
 * passes, and FindSaveData looks a pack up by its type.
 */
using System.Security.Cryptography;
using System.Collections.Generic;
using UnityEngine;
using System;

[System.Serializable]
public class CookingSave {

    [SerializeField]
    public List<ISavePack> toSave = new List<ISavePack>();

    [SerializeField]
    public byte[] md5;

    public static event System.Action SaveApplied;

    public void BeforeSave()
    {
        foreach (var save in toSave)
            save?.BeforeSave();

    }

    /// <summary>
    /// Every pack runs AfterLoad before any handler runs HandleAfterLoadAll, so links between packs
    /// find their objects already created. Null entries are skipped in both passes.
    /// </summary>
    public void ApplyLoad()
    {
        foreach (var save in toSave)
            if (save != null)
                save.AfterLoad();

        foreach (var save in toSave)
        {
            ILoadActionsHandler handler = save as ILoadActionsHandler;
            if (handler != null)
            {
                handler.HandleAfterLoadAll();
            }
        }

        SaveApplied?.Invoke();
    }

    /// <summary>
    /// Returns the first pack of type T in list order, or null when none matches.
    /// </summary>
    public T FindSaveData<T>()
        where T : class, ISavePack
    {
        for (int i = 0; i < toSave.Count; i++)
        {
            T a = toSave[i] as T;

            if (a != null)
                return a;
        }

        return null;
    }
}
