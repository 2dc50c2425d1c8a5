/*
 * Maps a recipe's final plating layout onto child objects named by component index, and labels
 * them with one-based component numbers plus any additional ingredients. Callers can then show
 * every group or focus on one component. Initialize must run first, because the grouping
 * dictionary, label list and layout reference it fills are what the show and toggle methods use.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class RepresentationOfFinalPositionLayout : MonoBehaviour {

    Dictionary<int, List<GameObject>> componenstToObjects = new Dictionary<int, List<GameObject>>();
    List<Text> allTexts = new List<Text>();

    public FinalPositionLayout finalPositionLayout;
    Recipe Recipe;

    public void Initialize(Recipe r, FinalPositionLayout fpl)
    {
        Recipe = r;
        finalPositionLayout = fpl;
        // Only active children whose name parses as an integer from 0 to the recipe's component
        // count minus one are labelled and grouped; all others are ignored.
        foreach (Transform child in transform)
        {
            if (child.gameObject.activeSelf)
            {
                int id = -1;
                if (int.TryParse(child.name, out id)) //numerowany
                {
                    for (int c = 0; c < r.components.Count; c++)
                    {
                        if (c == id)
                        {
                            Text t = child.GetComponentInChildren<Text>();
                            if (t)
                            {
                                // Labels are one-based: a child named 2 whose layout entry lists
                                // additional ingredients 0 and 4 reads 3+1+5.
                                t.text = (c + 1).ToString();
                                if (finalPositionLayout.additionals.ContainsKey(id))
                                {
                                    foreach (int add in finalPositionLayout.additionals[id].AdditionalIngredients)
                                    {
                                        t.text += "+" + (add + 1).ToString();
                                    }
                                }
                                allTexts.Add(t);
                                Debug.Log(t.text);
                            }

                            // Several children may share a component id, so each id maps to a list
                            // of objects.
                            List<GameObject> l = null;
                            if (!componenstToObjects.TryGetValue(id, out l))
                            {
                                l = new List<GameObject>();
                                componenstToObjects[id] = l;
                            }

                            l.Add(child.gameObject);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// The start value of -127 makes the first Update call ToggleAll(true) and then set the index
    /// to -1. Nothing shown here changes it afterwards, so later Updates skip that step.
    /// </summary>
    int lastShownIndex = -127;
    bool allTextsShown = true;


    private void Update()
    {
        if(lastShownIndex != -1)
        {
            ToggleAll(true);
            lastShownIndex = -1;
        }

        // Texts hidden by ToggleAllTexts(false) are shown again on the next Update.
        if (!allTextsShown)
            ToggleAllTexts(true);
    }

    public void ToggleAllTexts(bool on)
    {
        foreach (var at in allTexts)
        {
            at.gameObject.SetActive(on);
        }
        allTextsShown = on;
    }

    /// <summary>
    /// Shows the groups of the given component and hides all others, then also shows each target
    /// component whose additional ingredients include that id. For example, if component 1 lists
    /// ingredient 3 as additional, ShowForComponentId(3) leaves groups 3 and 1 visible.
    /// </summary>
    public void ShowForComponentId(int id)
    {
        foreach (var c in componenstToObjects)
        {
            if (c.Key == id)
            {
                foreach (var g in c.Value)
                {
                    g.SetActive(true);
                }
                continue;
            }
            foreach (var g in c.Value)
            {
                g.SetActive(false);
            }
        }

        List<int> additionals = new List<int>();
        foreach (var f in finalPositionLayout.additionals)
        {
            if(f.Value.AdditionalIngredients.Contains(id))
            {
                additionals.Add(f.Value.targetComponent);
            }
        }

        if(additionals.Count > 0)
        {
            foreach (var c in componenstToObjects)
            {
                if (additionals.Contains(c.Key))
                {
                    foreach (var g in c.Value)
                    {
                        g.SetActive(true);
                    }
                }
            }
        }
    }

    public void ToggleAll(bool show)
    {
        foreach (var c in componenstToObjects)
        {
            foreach (var g in c.Value)
            {
                g.SetActive(show);
            }
        }
    }
}
