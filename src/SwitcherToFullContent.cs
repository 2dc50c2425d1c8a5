/*
 * Holds lists of scene objects to enable when switching to the full version. SwitchToFullVersion
 * sets IsSwitched and activates every object in both switch-on lists. Two editor context-menu
 * helpers fill ToSwitchOn with inactive children found under Parent and log DummyMovable objects
 * whose id is 0.
 */
using System.Collections.Generic;
using UnityEngine;

public class SwitcherToFullContent : MonoBehaviour
{
    public bool IsSwitched;
    public List<GameObject> ToSwitchOn;
    public List<GameObject> ToSwitchOnWithoutLoseParent;
    public List<GameObject> FakeDishes;
    public List<GameObject> ToResetAlpha = new List<GameObject>();
    public int             OnDepth = 2;

    public GameObject GUIm;
    public Texture    Alpha;

    public GameObject Parent;

    [ContextMenu("Add to ToSwitchOn all inactive objects from parent")]
    public void SwitchOnAllObjects()
    {
        if (Parent == null)
        {
            Debug.LogError("Parent is null");
            return;
        }

        AddRecursiveDisabledObject(Parent, ToSwitchOn, OnDepth);
    }

    /// <summary>
    /// A child is added only when its own activeSelf flag is off. Entries are appended without a
    /// duplicate check, so running the menu item twice lists the same objects twice.
    /// </summary>
    public void AddRecursiveDisabledObject(GameObject gb, List<GameObject> list, int depth)
    {
        foreach (Transform child in gb.transform)
        {
            if (depth > 0)
            {
                depth--;
                AddRecursiveDisabledObject(child.gameObject, list, OnDepth);
            }
            else
            {
                if (depth < 0)
                {
                    return;
                }

                if (!child.gameObject.activeSelf) list.Add(child.gameObject);
            }
        }
    }

    [ContextMenu("Switch to full version")]
    public void SwitchToFullVersion()
    {
        IsSwitched = true;
        for (var index = 0; index < ToSwitchOn.Count; index++)
        {
            // A null entry in either list throws at SetActive, and the remaining activations then
            // do not run.
            ToSwitchOn[index].SetActive(true);
        }


        for (var index = 0; index < ToSwitchOnWithoutLoseParent.Count; index++)
        {
            ToSwitchOnWithoutLoseParent[index].SetActive(true);
        }
    }

    [ContextMenu("ListAllWithID0")]
    public void ListAllWithID0()
    {
        foreach (var VARIABLE in FindObjectsOfType<DummyMovable>())
        {
            if (VARIABLE.id == 0)
                Debug.LogError(VARIABLE.name);
        }
    }
}
