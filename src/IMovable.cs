/*
 * Contract for an object the player can pick up, move between spawn points and containers, and
 * throw. It inherits the owner and click contracts, records the spawn point it sits on and the
 * previous one, and exposes hand offsets, destinations, and its physics and animation controllers.
 * The On members are hooks for a move sequence, with start, middle and end steps and separate
 * spawn-point and container variants, plus pick, drop, throw and throw-collision callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public interface IMovable : IOwnerable, IClickable
{
	int GlobalId { get; set; }

	GameObject gameObject { get; }

	SpawnPoint OwnerSpawnPoint { get; set; }

	SpawnPoint PreviousSpawnPoint { get; set; }

	bool IsAutoThrown { get; }

	Vector3 PivotOffset { get; }

	Vector3 RotateOffset { get; }

	bool IsMoving { get; set; }

	bool IsThrow { get; set; }

	bool CanThrow { get; }

	bool CanDump { get; }

	bool CanPutOnFloor { get; }

	bool BlockPuttingDown { get; set; }

	bool BlockHandRotation { get; set; }

	Vector3 PivotInHand { get; }

	Vector3 RotateInHand { get; }

	Vector3 MoveToContainerPivot { get; }

	IMovable AttachedMovable { get; set; }

	List<MovableDestination> PossibleDestinations { get; }

	MovableDestination MainDestination { get; }

	MovableAnimationController AnimationController { get; }

	MovablePhysics PhysicsController { get; }

	bool PhysicsEnabled { get; }

	List<Transform> NullParentWhenInHand { get; }

	event Action<Collision> OnThrowCollisionEvent;

	event Action OnPicked;

	event Action OnThrew;

	void RegisterToSpawnPoint(SpawnPoint spawnPoint);

	void UnRegisterFromSpawnPoint();

	Quaternion GetMoveEndRotation(SpawnPoint spawnPoint);

	/// <summary>
	/// Pick and drop both take a spawn point and return one, so callers get back a spawn point
	/// chosen by the implementation.
	/// </summary>
	SpawnPoint OnPick(SpawnPoint where);

	SpawnPoint OnDrop(SpawnPoint where);

	Vector3 MoveOffset(SpawnPoint forThis);

	void OnMoveStart(SpawnPoint to);

	void OnMoveMiddle();

	void OnMoveEnd(SpawnPoint to, Vector3 offset);

	/// <summary>
	/// Both start hooks return a bool, unlike the end hooks, so a mover can read a result before
	/// the move goes on.
	/// </summary>
	bool OnMoveToSpawnPointStart(SpawnPoint where);

	bool OnMoveToContainerStart(Container container);

	void OnMoveToSpawnPointEnd(SpawnPoint end);

	void OnMoveToContainerEnd(Container container);

	void OnThrow();

	void OnThrowCollision(Collision collision);

	int UniqueId { get; }

	int AssetId { get; }

	bool LoadStart { get; set; }

	Bounds LocalSpaceBounds { get; }
}
