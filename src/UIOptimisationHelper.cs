/*
 * Edit-mode audit tool for ContentSizeFitter components that share a GameObject with a
 * LayoutGroup. Its public bools act as inspector buttons: Update clears each one that is set and
 * runs its action, in the listed order if several are set in the same frame. Each action scans
 * Resources.FindObjectsOfTypeAll, which also returns inactive objects, and prints a report of
 * counts and object paths.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class UIOptimisationHelper : MonoBehaviour
{
    /// <summary>
    /// withoutAutoUpdaters is not a trigger; it only picks which list the layout-group search
    /// prints.
    /// </summary>
    public bool FindAllCSFWithLG, withoutAutoUpdaters, FindAllWithoutAutoUpdater, AddAutoUpdaterToAll, CheckForDuplicateComponent, RemoveDuplicates;

    private void Update()
    {
        if (this.FindAllCSFWithLG)
        {
            // Clearing the flag before acting keeps the action from repeating on every editor
            // update.
            this.FindAllCSFWithLG = false;
            this.Do_FindCSFWithLG();
        }
        if (this.FindAllWithoutAutoUpdater)
        {
            this.FindAllWithoutAutoUpdater = false;
            this.Do_FindAllWithoutAutoUpdater();
        }
        if (this.AddAutoUpdaterToAll)
        {
            this.AddAutoUpdaterToAll = false;
            this.Do_AddAutoUpdaterToAll();
        }
        if (this.CheckForDuplicateComponent)
        {
            this.CheckForDuplicateComponent = false;
            this.Do_CheckForDuplicateComponent(false);
        }
        if (this.RemoveDuplicates)
        {
            this.RemoveDuplicates = false;
            this.Do_CheckForDuplicateComponent(true);
        }
    }

    private void Do_AddAutoUpdaterToAll()
    {
        string txt = "";
        // Each matching fitter gets exactly one GUIAutoUpdatableContentSizeFitter, so a second run
        // finds none left to change.
        var fitters = Resources.FindObjectsOfTypeAll<ContentSizeFitter>().Where(x => x.GetComponent<LayoutGroup>() != null && x.GetComponent<GUIAutoUpdatableContentSizeFitter>() == null).ToArray();
        txt += "Without auto updater: " + fitters.Length;
        foreach (var csf in fitters)
        {
            txt += "\n" + csf.gameObject.GetGameObjectPath();
            csf.gameObject.AddComponent<GUIAutoUpdatableContentSizeFitter>();
        }
        print(txt);
    }

    private void Do_FindAllWithoutAutoUpdater()
    {
        string txt = "";
        var fitters = Resources.FindObjectsOfTypeAll<ContentSizeFitter>().Where(x => x.GetComponent<LayoutGroup>() != null && x.GetComponent<GUIAutoUpdatableContentSizeFitter>() == null).ToArray();
        txt += "Without auto updater: " + fitters.Length;
        foreach (var csf in fitters)
            txt += "\n" + csf.gameObject.GetGameObjectPath();
        print(txt);
    }

    private void Do_FindCSFWithLG()
    {
        string txt = "";
        var FindObjectsOfTypeAll = Resources.FindObjectsOfTypeAll<ContentSizeFitter>();
        txt += "Found content size fitters: " + FindObjectsOfTypeAll.Length;
        // Counts narrow in steps, for example 40 fitters, 25 of them with a layout group, 10 of
        // those without an updater.
        var withLG = FindObjectsOfTypeAll.Where(x => x.GetComponent<LayoutGroup>() != null).ToArray();
        txt += "\nWith layout group: " + withLG.Length;
        var withoutCSFUpdater = withLG.Where(x => x.GetComponent<GUIAutoUpdatableContentSizeFitter>() == null).ToArray();
        txt += "\nWithout auto updater: " + withoutCSFUpdater.Length;
        foreach (var csf in withoutAutoUpdaters ? withoutCSFUpdater : withLG)
            txt += "\n" + csf.gameObject.GetGameObjectPath();
        print(txt);
    }

    private void Do_CheckForDuplicateComponent(bool destroy = false)
    {
        string txt = "";
        // Selects objects holding more than one updater component.
        var fitters = Resources.FindObjectsOfTypeAll<ContentSizeFitter>().Where(x => x.GetComponent<LayoutGroup>() != null).Where(x => x.GetComponents<GUIAutoUpdatableContentSizeFitter>().ToArray().Length > 1).ToArray();
        txt += "With doubled auto updater: " + fitters.Length;
        foreach (var csf in fitters)
        {
            txt += "\n" + csf.gameObject.GetGameObjectPath();
            // Only the first updater found on each object is destroyed, so an object with three
            // keeps two until the action runs again.
            if (destroy) UnityEngine.Object.DestroyImmediate(csf.gameObject.GetComponent<GUIAutoUpdatableContentSizeFitter>());
        }
        print(txt);
    }
}
