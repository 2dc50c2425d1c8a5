/*
 * Empty MonoBehaviour with only a parameterless constructor and no behavior of its own.
 */
using UnityEngine;

public class AutomaticCutterContainer : MonoBehaviour
{
    public AutomaticCutterContainer()
    {
    }
}
