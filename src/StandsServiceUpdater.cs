/*
 * MonoBehaviour that calls the delegate given to Initialize once per frame and does nothing before
 * that.
 */
using System;
using UnityEngine;

public class StandsServiceUpdater : MonoBehaviour
{
    private Action updateFunction;

    public void Initialize(Action updateFunction)
    {
        this.updateFunction = updateFunction;
    }

    private void Update()
    {
        updateFunction?.Invoke();
    }
}
