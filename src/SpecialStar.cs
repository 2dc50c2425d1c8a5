/*
 * Serializable special-star spawn slot holding a transform, an ID and a spawn-selection flag.
 */
using System;
using UnityEngine;
[Serializable]
public class SpecialStar
{
	public Transform Transform;
	public int ID;
	public bool IsMarkedToSpawn { get; set; }
}
