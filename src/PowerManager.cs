/*
 * Keeps a list of objects that depend on power and switches them all off, once, when
 * SwitchOffAndLock is called. The editor command fills DependOnPowerGameObjects, and Awake
 * resolves those objects to their IPossibleDependOnPower components.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PowerManager : LanleTix.TemporalSingleton<PowerManager>
{
    public List<GameObject> DependOnPowerGameObjects = new List<GameObject>();
    private List<IPossibleDependOnPower> DependOnPowerObjects = new List<IPossibleDependOnPower>();
    public bool Power = true;

    [ContextMenu("Load DependOnPowerList")]
    public void LoadDependOnPowerList()
    {
        // Resources.FindObjectsOfTypeAll also returns inactive objects and assets. Matches are
        // appended without clearing the list, so running the command twice duplicates entries.
        UnityEngine.Object[] objectsOfTypeAll = Resources.FindObjectsOfTypeAll(typeof (GameObject));
        foreach (GameObject gameObject in objectsOfTypeAll)
        {
            IPossibleDependOnPower powerDependent = gameObject.GetComponent<IPossibleDependOnPower>();
            if (powerDependent != null && powerDependent.DependOnPower)
                this.DependOnPowerGameObjects.Add(gameObject);
        }
        Debug.Log(objectsOfTypeAll.Length);
    }

    private void Awake()
    {
        // The list is built only while it is still empty.
        if (this.DependOnPowerObjects != null && this.DependOnPowerObjects.Count != 0)
            return;
        this.DependOnPowerObjects = new List<IPossibleDependOnPower>();
        foreach (GameObject dependOnPower in this.DependOnPowerGameObjects)
        {
            IPossibleDependOnPower powerDependent = dependOnPower.GetComponent<IPossibleDependOnPower>();
            if (powerDependent == null)
            {
                Debug.LogError("IPossibleDependOnPower is missing on DependOnPowerGameObjects");
                // The first object that lacks the component stops the build, which leaves all
                // later objects out of the list.
                break;
            }
            this.DependOnPowerObjects.Add(powerDependent);
        }
    }

    public void SwitchOffAndLock()
    {
        // Runs only once: Power becomes false and nothing in this class sets it back, so later
        // calls return at once.
        if (!this.Power)
            return;
        foreach (IPossibleDependOnPower dependOnPower in this.DependOnPowerObjects)
            dependOnPower.SwitchOff();
        this.Power = false;
    }
}
