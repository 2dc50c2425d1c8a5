/*
 * Shows a score from 0 to 10 as five stars with half steps. Awake spawns five star instances from
 * the template under starsTransform, or under this object if none is set. SetScore clears every
 * star before filling whole and half ones. Show and Hide toggle that same parent.
 */
using System.Collections.Generic;
using UnityEngine;

public class StarsBar : MonoBehaviour
{
    public GUIStar starTemplate;
    public Transform starsTransform;

    /// <summary>
    /// Awake appends to this list, so any serialized entries stay ahead of the spawned stars.
    /// </summary>
    [SerializeField]
    private List<GUIStar> spawnedElements;

    void Awake()
    {
        for (int i = 0; i < 5; i++)
        {
            GUIStar element = Instantiate(starTemplate);
            element.transform.SetParent(starsTransform ? starsTransform : transform, false);
            element.SetNope();
            spawnedElements.Add(element);
        }
    }

    public void Show()
    {
        if (starsTransform)
        {
            starsTransform.gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(true);
        }
    }

    public void Hide()
    {
        if (starsTransform)
        {
            starsTransform.gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public void SetScore(float score)
    {
        SetScore(Mathf.RoundToInt(score));
    }

    public void SetScore(int score)
    {
        if (score > 10)
        {
            score = 10;
        }
        else if (score < 0)
        {
            score = 0;
        }

        foreach (var spawnedElement in spawnedElements)
        {
            spawnedElement.SetNope();
        }

        // Each full star is worth 2 points. For example, score 7 gives 3 full stars, and the
        // remainder 7 - 6 = 1 adds a half star at index 3.
        int amount = score / 2;
        int i;
        for (i = 0; i < amount; i++)
        {
            spawnedElements[i].SetFull();
        }

        // The loop leaves i equal to amount, so the half star sits right after the full ones.
        // Score 10 has no remainder, so index 5 is never used.
        if (score - amount * 2 == 1)
        {
            spawnedElements[i].SetHalf();
        }
    }
}
