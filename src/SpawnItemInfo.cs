/*
 * Serializable settings for one Benchmark spawn, which happens once after its SpawnTime.
 */
using System;
using UnityEngine;

[Serializable]
public class SpawnItemInfo
{
    [HideInInspector]public bool WasSpawned = false;
    public GameObject CustomGameObject;
    public Transform SpawnPlace;
    public float SpawnTime = 1;
}
