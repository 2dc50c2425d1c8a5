/*
 * Left and right clicks both raise the same configured hint and report whether it was shown.
 */
using UnityEngine;

using LanleTix;

public class HintorialClickable : MonoBehaviour
{
    public HintorialType type;
    public HintorialArgs args;

    public bool OnLeftClick()
    {
        return Hintorial.Me.Raise(type, args);
    }

    public bool OnRightClick()
    {
        return Hintorial.Me.Raise(type, args);
    }
}
