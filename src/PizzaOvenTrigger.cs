/*
 * Counts the colliders inside this object's trigger volume and reports every change of the count
 * to subscribed callbacks. Enter and exit events change the count only for colliders that
 * ShouldBeCounted accepts, and subclasses can narrow that test. ResetTrigger sets the count to
 * zero and switches the collider off for one frame before switching it back on.
 */
using System;
using System.Collections;
using UnityEngine;

public class PizzaOvenTrigger : MonoBehaviour
{
    protected Action<int> CountOfObjectsChanged;

    private Collider triggerCollider;

    private int countOfobjectsInTrigger;
    public int CountOfObjectsInTrigger
    {
        get { return countOfobjectsInTrigger; }
        set
        {
            // Every assignment invokes the callback, even when the value is unchanged; for
            // example, ResetTrigger on an empty trigger still reports 0.
            countOfobjectsInTrigger = value;
            CountOfObjectsChanged?.Invoke(countOfobjectsInTrigger);
        }
    }

    public void AssignCountOfObjectsChangedAction(Action<int> toAssign, bool assign = true)
    {
        if (assign)
        {
            CountOfObjectsChanged += toAssign;
        }
        else
        {
            CountOfObjectsChanged -= toAssign;
        }
    }

    private void Awake()
    {
        triggerCollider = GetComponent<Collider>();
    }

    /// <summary>
    /// Явный метод для сброса триггера (заглушка для тех ситуаций, когда непонятно нужно засчитывать триггер или нет)
    /// </summary>
    public void ResetTrigger()
    {
        if (triggerCollider != null)
        {
            CountOfObjectsInTrigger = 0;
            // Needs the collider found in Awake; without one, neither the count nor the collider
            // is touched.
            StartCoroutine(ResetTriggerCoroutine());
        }


        IEnumerator ResetTriggerCoroutine()
        {
            triggerCollider.enabled = false;
            yield return null;
            triggerCollider.enabled = true;
        }
    }

    protected virtual bool ShouldBeCounted(Collider other)
    {
        return true;
    }
    
    private void OnTriggerEnter(Collider other)
    {
        if (ShouldBeCounted(other))
        {
            CountOfObjectsInTrigger++;   
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (ShouldBeCounted(other))
        {
            CountOfObjectsInTrigger--;   
        }
    }

    public void DecreaseRegisteredObjectsCount()
    {
        // This check stops this manual decrement from taking the count below zero; at 0 nothing
        // changes and no callback fires.
        if (countOfobjectsInTrigger > 0)
            CountOfObjectsInTrigger--;
    }
}
