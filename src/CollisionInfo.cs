/*
 * Event arguments that carry one raycast hit to event handlers.
 */
using System;
using UnityEngine;

public class CollisionInfo : EventArgs
{
   public RaycastHit Hit;
}
