/*
 * Keeps a single MagicWand in the scene while the perk is unlocked. After each scene load, it
 * copies the unlock flag from the FairyTouch that SkillSystem returns. It subscribes to whichever
 * transition can come next, then ensures a wand exists. The unlock and lock handlers swap those
 * subscriptions, so at most one of them is attached at a time. Locking destroys every wand found.
 */
using System.Linq;
using UnityEngine;
using AssetBundles;

public class FairyTouch : BasicPerk
{
    public AssetBundleAssetReference MagicWand;
    public MagicWand spawnedWand = null;

    private void Start()
    {
        GameManager.Me.OnLoadSceneComplete += SceneLoaded;
    }


    private void SceneLoaded()
    {
        if (SkillSystem.TryGetPerkStatic<FairyTouch>(out var perk))
        {
            // Only the opposite transition is subscribed, so a locked perk waits for unlock and an
            // unlocked one waits for lock.
            isUnlock = perk.IsUnlock;
            if (!isUnlock)
            {
                perk.OnPerkUnlock += SkillUnlock;
            }
            else
            {
                perk.OnPerkLocked += SkillLocked;
            }
        }

        CreateMagicWand();
    }


    private void SkillUnlock()
    {
        isUnlock = true;

        CreateMagicWand();

        if (SkillSystem.TryGetPerkStatic<FairyTouch>(out var perk))
        {
            perk.OnPerkUnlock -= SkillUnlock;
            perk.OnPerkLocked += SkillLocked;
        }
    }

    private void SkillLocked()
    {
        isUnlock = false;

        DestroyMultipleWand(FindObjectsOfType<MagicWand>().ToList());

        if (SkillSystem.TryGetPerkStatic<FairyTouch>(out var perk))
        {
            perk.OnPerkLocked -= SkillLocked;
            perk.OnPerkUnlock += SkillUnlock;
        }
    }

    public void CreateMagicWand()
    {
        // Does nothing while a wand is already referenced or the perk is locked.
        if (spawnedWand != null || !isUnlock)
            return;

        var list = FindObjectsOfType<MagicWand>().ToList();
        // An existing wand is reused and any others are destroyed. A new one is loaded from the
        // asset reference only when none is found.
        spawnedWand = list.FirstOrDefault();

        if (spawnedWand != null)
        {
            // The wand is left in place while the player's active movable is a MagicWand.
            if (Player.Me.ActiveMovable as MagicWand == null)
            {
                spawnedWand.SetProperPosition();
            }
            list.Remove(spawnedWand);
            DestroyMultipleWand(list);
        }
        else
        {
            GameObject magicWand = Instantiate<GameObject>(this.MagicWand.LoadAsset<GameObject>());
            spawnedWand = magicWand.GetComponent<MagicWand>();
            spawnedWand.SetProperPosition();
        }
    }

    private void DestroyMultipleWand(System.Collections.Generic.List<MagicWand> magicWand)
    {
        if (magicWand.Count == 0)
            return;

        for (int i = 0; i < magicWand.Count; i++)
        {
            Destroy(magicWand[i].gameObject);
        }
    }
}
