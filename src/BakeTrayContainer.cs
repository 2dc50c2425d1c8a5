/*
 * Subclass of Container that adds nothing beyond an empty parameterless constructor.
 */
using UnityEngine;

public class BakeTrayContainer : Container
{
    public BakeTrayContainer()
    {
    }
}
