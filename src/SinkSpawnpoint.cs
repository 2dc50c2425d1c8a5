/*
 * Adds nothing to SpawnPoint; it only gives sink spawn points their own type.
 */
using Configuration;
using JetBrains.Annotations;
using UnityEngine;

public class SinkSpawnPoint : SpawnPoint
{
}
