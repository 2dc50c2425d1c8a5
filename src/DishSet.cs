/*
 * Switches the plate at a spawn point between dish sets. SetNextSet and SetPrevSet wrap
 * SelectedSet between 0 and lastSet and start Switch, which collects the current plate's parts.
 * Switch then spawns the new set's plate through SetPlate, which replaces ActualPlate and carries
 * over fluid stats, and lifts the collected parts. untilSwitch blocks further set changes while a
 * switch runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

[Serializable]
public class DishSet
{
    [SerializeField] 
    public GameObject[] dish;
}

public class DishesSetMenager : TemporalSingleton<DishesSetMenager>
{
    public SpawnPoint plateSpawnPoint;
    public int SelectedSet = 0;
    public Container ActualPlate;
    public Recipe actualRecipe;
    public List<GameObject> partsInContainer;

    public bool created = false;
    /// <summary>
    /// Stays true from the start of Switch until it ends, including the 0.25 s wait in FlyingParts.
    /// SetNextSet and SetPrevSet ignore calls during that time.
    /// </summary>
    bool untilSwitch = false;

    int lastSet = 1;//because we should use zero
    public int lastIDPlate = 100;
    public int stepInInt = 100;
    float YpivotUnderPlatesChange = 0.1f;

    public void SetPlate()
    {
        // The factory gets the base plate id offset for the current set. A null result leaves
        // ActualPlate and created unchanged.
        Container spwaned = Game.KitchenServices.ObjectsFactory.CreateContainer(IDfromActualSet(lastIDPlate), plateSpawnPoint, false, false, true);

        if (spwaned == null)
        {
            return;
        }
        if (spwaned.GetComponent<Container>() == null)
        {
            Debug.LogError("Created plate isn't a container");
            Destroy(spwaned.gameObject);
            return;
        }
        if (ActualPlate != null)
        {
            if (ActualPlate.IsAnyFluid)
            {
                // Fluid stats are copied before the old plate is destroyed, so the fluid content
                // survives the swap.
                foreach (var stat in ActualPlate.virtualProductPartStats)
                {
                    spwaned.virtualProductPartStats.Add(stat);
                }
            }
            Destroy(ActualPlate.gameObject);
        }
        ActualPlate = spwaned;
        created = true;
    }

    public int IDfromActualSet(int id)
    {
        // The base id is stored unchanged, so later calls that pass lastIDPlate keep offsetting
        // from the base. With stepInInt 100 and SelectedSet 1, id 100 yields 200 while lastIDPlate
        // stays 100.
        lastIDPlate = id;
        return id + stepInInt * SelectedSet;
    }

    public void RefreshPlate()
    {
        Destroy(ActualPlate.gameObject);
    }

    public void SetNextSet()
    {
        if (untilSwitch)
        {
            return;
        }
        // With lastSet 1 the sets alternate: 1 wraps to 0 here, and SetPrevSet wraps 0 to 1.
        if (SelectedSet == lastSet)
        {
            SelectedSet = 0;
        }
        else
        {
            SelectedSet++;
        }

        StartCoroutine(Switch(SelectedSet));
    }

    public void SetPrevSet()
    {
        if (untilSwitch)
        {
            return;
        }
        if (SelectedSet == 0)
        {
            SelectedSet = lastSet;
        }
        else
        {
            SelectedSet--;
        }
        StartCoroutine(Switch(SelectedSet));
    }

    IEnumerator FlyingParts()
    {
        SetPlate();
        foreach (var pp in partsInContainer)
        {
            pp.transform.position = pp.transform.position + new Vector3(0, YpivotUnderPlatesChange, 0);

        }
        yield return new WaitForSeconds(0.25f);
    }

    IEnumerator Switch(int IDnew)
    {
        untilSwitch = true;

        partsInContainer = new List<GameObject>();
        partsInContainer.Clear();


        // If there is no plate or no parts list, no new plate is spawned, although SelectedSet has
        // already changed.
        if (ActualPlate != null && ActualPlate.parts != null)
        {
            if (ActualPlate.parts.Count > 0)
            {
                foreach (var temp in ActualPlate.parts)
                {
                    partsInContainer.Add(temp.gameObject);
                }
            }
            if (ActualPlate != null)
            {
                yield return FlyingParts();
            }
        }

        untilSwitch = false;
    }
}
