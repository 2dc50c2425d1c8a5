/*
 * GetInstance returns a new clone of the given object made with Instantiate.
 */
using System;
using UnityEngine;

public class ScriptableObjectExtended<T> : ScriptableObject where T : UnityEngine.Object
{
     public static T GetInstance(T cpy)
     {
          return Instantiate(cpy);
     }
}
