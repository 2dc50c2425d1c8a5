/*
 * Drives a knife on the source to a mutant plant on the destination and lets the knife's events
 * finish the context. Entry disables the source's collisions, marks it moving, and hooks the
 * knife's kill and finish-cutting events. It then tweens the knife's rigidbody to the
 * destination's start point and plays the cut swing. The kill event triggers the monster's death.
 * The finish event restores collisions and movement, invokes the callback, sets IsInitialized, and
 * completes the strategy. IsInitialized therefore stays false until cutting ends.
 */
using System;
using DG.Tweening;
using Shelter.Farm;
using UnityEngine;

public class KillMutantPlantWithToolStrategy : BaseContextStrategy {
	private IMovable srcMovable;

	private IPhysicsObject srcPhysicsObject;

	private Rigidbody srcRigidbody;

	private SeedlingMonster currentMonster;

	private ContextStrategies usedStrategy;

	private Action callbackAction;

	public float Context_MoveTime { get; set; }

	public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback = null) {
		base.ExecuteContext(srcData, destData, strategy, callback);
		// The configured time is multiplied by the controller's speed multiplier. For example, 0.5
		// × 2 gives a 1 second move.
		Context_MoveTime = GetFloatPropertyValue(strategy, "Context_MoveTime") * LanleTix.Singleton<ContextStrategyController>.Me.ContextsSpeedMutlipier;
		srcMovable = SrcData.GetComponent<IMovable>();
		srcPhysicsObject = SrcData.GetComponent<IPhysicsObject>();
		srcRigidbody = SrcData.GetComponent<Rigidbody>();
		currentMonster = DestData.GetComponent<SeedlingMonster>();
		// The strategy and callback are kept in fields because they are only used later, from the
		// knife event handlers.
		usedStrategy = strategy;
		callbackAction = callback;
		ShelterKnifeBetter knife = SrcData.GetComponent<ShelterKnifeBetter>();
		Vector3 position = DestData.StartObjectPosition.position;
		// The physics object wrapper takes precedence. The raw Rigidbody is used only when no
		// IPhysicsObject is present, and the finish handler restores the same one.
		if (srcPhysicsObject != null) {
			srcPhysicsObject.SetDetectCollisions(false);
		}
		else if (srcRigidbody != null) {
			srcRigidbody.detectCollisions = false;
		}
		srcMovable.IsMoving = true;
		// Removing the handlers before adding them keeps a single subscription if the context runs
		// again on the same knife.
		knife.OnKillMonsterPlant -= OnKillMonsterPlant;
		knife.OnFinishCuttingMonsterPlant -= OnFinishCuttingMonsterPlant;
		knife.OnKillMonsterPlant += OnKillMonsterPlant;
		knife.OnFinishCuttingMonsterPlant += OnFinishCuttingMonsterPlant;
		srcMovable.PhysicsController.MoveRigidbody.DOMove(position, Context_MoveTime).SetUpdate(LanleTix.Singleton<ContextStrategyController>.Me.UseUnscaledTime).OnComplete(delegate {
			knife.PlayCutSwingAnim();
		});
		return this;
	}

	private void OnKillMonsterPlant(ShelterKnifeBetter shelterKnifeBetter) {
		// Each handler unsubscribes itself, so it fires once per execution.
		shelterKnifeBetter.OnKillMonsterPlant -= OnKillMonsterPlant;
		currentMonster.ProcessMonsterDeath();
	}

	private void OnFinishCuttingMonsterPlant(ShelterKnifeBetter shelterKnifeBetter) {
		shelterKnifeBetter.OnFinishCuttingMonsterPlant -= OnFinishCuttingMonsterPlant;
		if (srcPhysicsObject != null) {
			srcPhysicsObject.SetDetectCollisions(true);
		}
		else if (srcRigidbody != null) {
			srcRigidbody.detectCollisions = true;
		}
		srcMovable.IsMoving = false;
		callbackAction?.Invoke();
		IsInitialized = true;
		usedStrategy.Complete();
	}
}
