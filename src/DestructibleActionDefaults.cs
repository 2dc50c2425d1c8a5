/*
 * Serializable pairing of a destructible state with its default destroy chance.
 */
using UnityEngine;
using System;

[Serializable]
public class DestructibleActionDefaults
{
    public DestructibleBase.States state;
    public float destroyChance;
}
