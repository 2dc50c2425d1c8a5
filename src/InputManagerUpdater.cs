/*
 * A Unity component whose Update calls the action given to Initialize once per frame, and does
 * nothing until one is set.
 */
using UnityEngine;

public class InputManagerUpdater : MonoBehaviour
{
    private System.Action updateFunction;

    public void Initialize(System.Action updateFunction)
    {
        this.updateFunction = updateFunction;
    }

    private void Update()
    {
        updateFunction?.Invoke();
    }
}
