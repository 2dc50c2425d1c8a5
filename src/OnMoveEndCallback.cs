/*
 * Move completion delegates: a plain callback, and a coroutine form receiving movable, spawn
 * point, offset and callback.
 */
using System.Collections;
using UnityEngine;

public delegate void OnMoveEndCallback();

public delegate IEnumerator OnMoveEndCoroutineCallback(IMovable what, SpawnPoint where, Vector3 offset, OnMoveEndCallback callback);
