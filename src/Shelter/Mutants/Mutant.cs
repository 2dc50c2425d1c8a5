/*
 * Drives a mutant that walks the NavMesh with health, damage, death drops and fright reactions,
 * along a route from a start spawn point through reserved destination points to an end spawn
 * point. CalculateMovementRoute picks the destination points, fits a spline through them, and
 * samples it onto the terrain and NavMesh into a queue of route points. Update then hands these to
 * the NavMeshAgent one at a time as each is reached. canMove, IsAlive and nav.enabled together
 * gate movement, and UpdateMovementState must run after they change to stop or resume the agent.
 * Rotation is done by hand in LateUpdate to follow the terrain normal, so SetMovementTerrain must
 * be called before the mutant moves. Handlers for static events (rifle shots, lures, environment
 * changes) are attached on Start and removed on destroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BehaviorDesigner.Runtime;
using DarkTonic.MasterAudio;
using Dreamteck.Splines;
using Shelter.EnvironmentScene;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI.Extensions;
using LanleTix;

namespace Shelter.Mutants
{
	public class Mutant : MonoBehaviour
	{
		/// <summary>
		/// Loot rule used by Kill: the count is a random float between countRange.x and
		/// countRange.y, rounded to the nearest integer.
		/// </summary>
		[Serializable]
		public class DropInfo
		{
			public int productID;
			public Vector2 countRange;
		}

		private const string HIDE_DUE_TO_LURE_EVENT_NAME = "Hide Due To Lure";
		private const string GOT_DAMAGE = "Got Damage";

		/// <summary>
		/// Raised from Kill with the dying mutant, after its start spawn point is released and
		/// before drops are granted.
		/// </summary>
		public static Action<Mutant> MutantDied;

		public MutantType mutantType;

		public Animator mutantAnimator;

		public Rigidbody rb;

		[ReadOnly] public bool canMove;
		
		public NavMeshAgent nav;

		/// <summary>
		/// Enabled only while halted by HaltDueToCollision, so other agents path around this
		/// mutant, and disabled again when the halt ends.
		/// </summary>
		[SerializeField] private NavMeshObstacle haltedObstacleToActivate;

		[ReadOnly] public bool isFrightened;

		[SerializeField] protected float frightenedMoveSpeed = 6;

		[SerializeField] protected float calmMoveSpeed = 3;

		/// <summary>
		/// Applied once, on the first hit: for example, calm 3 and frightened 6 become 1.5 and 3.
		/// </summary>
		[SerializeField] private float damagedSpeedDivisor = 2;

		/// <summary>
		/// Agent velocity is divided by this to get the animator speed, so 7 / 3.5 plays the
		/// animation at double speed.
		/// </summary>
		[SerializeField] private float animationSpeedDivisor = 3.5f;

		[SerializeField] private float frightenedAnimationSpeedDivisor = 3.5f;

		[SerializeField] private float angleRotationPerSecond = 90;

		/// <summary>
		/// A halt ends once the observed mutant is farther than this many units away.
		/// </summary>
		[SerializeField] private float disableHaltDistanceCheck = 3;

		/// <summary>
		/// In OnCollisionEnter, incoming rigidbodies slower than this deal no damage.
		/// </summary>
		[SerializeField] private float collisionMinimumVelocityToGetDamage = 1;

		[SerializeField] private List<DropInfo> drop = new List<DropInfo>();

		[SerializeField] private VFXType deathParticles = VFXType.ArmadilloDeath;

		[SerializeField] protected int maxHitPoints;

		[SerializeField, ReadOnly] protected float currentHitPoints;

		[SerializeField] private Behavior behaviorTree;

		[Header("Sounds")]
		[SerializeField] private string voiceSound;

		[SerializeField] private float voiceSoundDelay;

		[SerializeField] private string deathSound;

		[SerializeField] private float deathSoundDelay;

		[SerializeField] private string hitSound;

		[Header("Particles")]
		[SerializeField] private Transform particlesSpawn;

		[SerializeField] private bool spawnOnDeathParticle;

		[Header("Movement")]
		[ReadOnly] public bool releasedSpawnPoint;

		[SerializeField] protected SplineComputer splineComputer;

		/// <summary>
		/// Successive angle limits, in degrees, that CalculateNextDestPoint tries, with the widest
		/// tried last.
		/// </summary>
		protected readonly float[] angleToleration = { 10, 30, 60 };

		[SerializeField] protected int minDestPointsBeforeReturn = 2;

		[SerializeField] protected int maxDestPointsBeforeReturn = 5;

		[SerializeField] protected float closeRoutePointDistance = 0.1f;

		[SerializeField] protected float nearDestPointsDistanceLimit = 5;

		[SerializeField] protected float farDestPointsDistanceLimit = 25;

		[SerializeField] protected float releaseSpawnPointDistanceLimit = 2;

		/// <summary>
		/// Step in the spline's 0..1 parameter between route samples; 0.05 gives about 20 samples.
		/// </summary>
		[SerializeField] private double routePointsDensity = 0.05;

		[ReadOnly] public Mutant collidedMutant;

		[ReadOnly] public bool isPerformingGotDamageAnimation;

		/// <summary>
		/// Type named by the active lure; on destroy, the spawners manager is asked to replace this
		/// mutant with one of this type.
		/// </summary>
		private MutantType luredMutantType;
		
		private QualityVFXController vFxController;

		private ParticleSystem deathParticle;

		protected bool isRouteInitialized;

		/// <summary>
		/// Reserved destination points still ahead, ending with EndSpawnPoint; GetNextDestPoint
		/// consumes them.
		/// </summary>
		protected Queue<MutantDestPoint> destPoints;
		/// <summary>
		/// Route spline samples snapped to the terrain and the NavMesh; Update gives them to the
		/// agent one at a time.
		/// </summary>
		private Queue<Vector3> routePoints;
		private Vector3 nextRoutePoint;

		/// <summary>
		/// Guards the speed cut so it happens only on the first hit.
		/// </summary>
		private bool isDamaged;

		private Terrain movementTerrain;

		public bool IsAlive
		{
			get => currentHitPoints > 0;
		}

		public int MaxHitPoints
		{
			get => maxHitPoints;
		}

		public bool HaltedDueToCollisionWithMutant { get; private set; }

		public MutantSpawnPoint StartSpawnPoint { get; set; }

		public MutantDestPoint PresentDestinationPoint { get; set; }
		public virtual MutantSpawnPoint EndSpawnPoint { get; set; }
		public MutantDestPoint NextDestinationPoint { get; set; }

		public bool IsSupposedToHideDueToLure { get; private set; }

		public bool IsSpawnedViaLure { get; set; }

		/// <summary>
		/// A rigidbody that hits at or above the minimum speed, and whose parent has a
		/// MovablePhysics with CanBreak, deals the rifle's damage without upgrades. If the mutant
		/// is dead afterwards, the bottle-kill achievement is unlocked.
		/// </summary>
		private void OnCollisionEnter(Collision other)
		{
			if (other.rigidbody == null || other.rigidbody.velocity.magnitude < collisionMinimumVelocityToGetDamage) return;

			MovablePhysics physicsObject = other.collider.GetComponentInParent<MovablePhysics>();
			if (physicsObject == null) return;
			if (!physicsObject.CanBreak) return;

			var partData = Game.Configurations.Shelter.Weapons.WeaponsDataCells
				.FirstOrDefault(x => x.Type == WeaponManager.WeaponType.Rifle);

			if(partData != null) GetDamaged(partData.DamageData.withoutUpgrade);

			if (!IsAlive)
				Game.CurrentShelterGameService.AchievementsService.UnlockMutantBottleKillAchievement();
		}

		/// <summary>
		/// Returns the localization key for a mutant type's name, or an empty string for any other
		/// type.
		/// </summary>
		public static string GetNameLocId(MutantType mutantType)
		{
			switch (mutantType)
			{
				case MutantType.MutatedRat:
					return "DLC_Shelter_mutantType_MutatedRat";
				case MutantType.MutatedArmadillo:
					return "DLC_Shelter_mutantType_MutatedArmadillo";
				case MutantType.MutatedVulture:
					return "DLC_Shelter_mutantType_MutatedVulture";
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// Initialize runs first to set hit points and movement state, and then the rifle shot
		/// handler is attached.
		/// </summary>
		protected virtual void Start()
		{
			Initialize();
			InitializeRifleEvents();
		}

		/// <summary>
		/// Each handler is removed before it is added, so repeated calls leave only one
		/// subscription.
		/// </summary>
		private void Initialize()
		{
			MutantsLure.MutantLureUsed -= MutantsLure_MutantLureUsed;
			MutantsLure.MutantLureUsed += MutantsLure_MutantLureUsed;

			MutantsLure.LureFinished -= MutantsLure_MutantLureFinished;
			MutantsLure.LureFinished += MutantsLure_MutantLureFinished;

			Game.CurrentShelterGameService.EnvironmentSceneService.EnvironmentChanged -= OnEnvironmentChange;
			Game.CurrentShelterGameService.EnvironmentSceneService.EnvironmentChanged += OnEnvironmentChange;
			ShelterMutantSpawnersManager.Me.Register(this);

			// RotateTowardsDir applies rotation to follow the terrain, so the agent must not turn
			// the transform itself.
			nav.updateRotation = false;

			nav.enabled = true;

			currentHitPoints = maxHitPoints;

			// Without current scene data the mutant starts as if it were outdoors, so it can move.
			if (Game.CurrentShelterGameService.EnvironmentSceneService.CurrentEnvironmentSceneData.IsNull())
			{
				OnEnvironmentChange(EnvironmentSceneType.Outdoor);
			}
			else
			{
				OnEnvironmentChange(Game.CurrentShelterGameService.EnvironmentSceneService.CurrentEnvironmentSceneData.SceneType);
			}

			nav.speed = calmMoveSpeed;
		}

		/// <summary>
		/// Indoors, a dead mutant is destroyed and a living one is stopped; outdoors, a living one
		/// may move again. Any other type leaves canMove unchanged before the agent state is
		/// refreshed.
		/// </summary>
		private void OnEnvironmentChange(EnvironmentSceneType enviroType)
		{
			switch (enviroType)
			{
				case EnvironmentSceneType.Indoor:
					if (!IsAlive)
					{
						Destroy(gameObject);
					}
					else
					{
						canMove = false;
					}
					break;
				case EnvironmentSceneType.Outdoor:
					if (IsAlive) canMove = true;
					break;
			}

			UpdateMovementState();
		}

		/// <summary>
		/// Every mutant gets the lure event. Those of the lured type stay, all others are flagged
		/// to hide, and the behavior tree is told in both cases.
		/// </summary>
		private void MutantsLure_MutantLureUsed(MutantType mutantType)
		{
			luredMutantType = mutantType;
			if (this.mutantType == mutantType)
			{
				IsSupposedToHideDueToLure = false;
			}
			else
			{
				IsSupposedToHideDueToLure = true;
			}
			BehaviorDesigner.Runtime.BehaviorTree behA = this.behaviorTree as BehaviorDesigner.Runtime.BehaviorTree;
			if (behA != null)
			{
				behA.SendEvent(HIDE_DUE_TO_LURE_EVENT_NAME);
			}
		}

		private void MutantsLure_MutantLureFinished()
		{
			luredMutantType = MutantType.None;
			IsSupposedToHideDueToLure = false;
		}

		public void InitializeRifleEvents()
		{
			Rifle.onShot -= HeardShot;
			Rifle.onShot += HeardShot;
		}

		/// <summary>
		/// A mutant flagged to hide for a lure is replaced by one of the lured type when it is
		/// destroyed, provided the spawners manager still exists.
		/// </summary>
		protected virtual void OnDestroy()
		{
			if (IsSupposedToHideDueToLure && !LanleTix.TemporalSingleton<ShelterMutantSpawnersManager>.Me.IsNull())
			{
				LanleTix.TemporalSingleton<ShelterMutantSpawnersManager>.Me.ReplaceMutantWithLuredType(luredMutantType);
			}

			if (!Game.CurrentShelterGameService.EnvironmentSceneService.IsNull())
			{
				Game.CurrentShelterGameService.EnvironmentSceneService.EnvironmentChanged -= OnEnvironmentChange;
			}

			DeinitializeRifleEvents();
			UnlockMutant();
		}

		/// <summary>
		/// Besides the shot handler, this also detaches both lure handlers and unregisters from the
		/// spawners manager when that manager exists.
		/// </summary>
		public void DeinitializeRifleEvents()
		{
			Rifle.onShot -= HeardShot;
			
			MutantsLure.MutantLureUsed -= MutantsLure_MutantLureUsed;
			MutantsLure.LureFinished -= MutantsLure_MutantLureFinished;

			if (!LanleTix.TemporalSingleton<ShelterMutantSpawnersManager>.Me.IsNull())
				ShelterMutantSpawnersManager.Me.Unregister(this);
		}

		private void Update()
		{
			// nextRoutePoint is a struct, so the IsNull check here relies on the LanleTix extension
			// rather than on a reference being unset.
			if (!isRouteInitialized || !IsAlive || !canMove || nextRoutePoint.IsNull())
				return;

			// Distances are measured on the XZ plane, so height differences from the terrain don't
			// prevent arrival.
			Vector3 pos = new Vector3(transform.position.x, 0, transform.position.z);
			Vector3 navDest = new Vector3(nav.destination.x, 0, nav.destination.z);
			// A new route point is taken when the mutant is within closeRoutePointDistance (0.1)
			// of the current one, when the agent has no path and none is pending, or when its path
			// is stale.
			if (Vector3.Distance(pos, navDest) <= closeRoutePointDistance ||
			    !nav.hasPath && !nav.pathPending || nav.isPathStale)
			{
				ChooseNextRoutePoint();
			}
		}

		/// <summary>
		/// Runs after Update, so rotation and animation speed use this frame's agent velocity.
		/// </summary>
		private void LateUpdate()
		{
			RotateTowardsDir(nav.velocity);
			AdjustAnimationSpeedToNavMesh();
		}
		
		/// <summary>
		/// Does nothing once the mutant is dead, and hit points may drop below zero. On the first
		/// hit, speed is cut and the agent switches to the reduced frightened speed. A lethal hit
		/// stops the agent and calls Kill; any other hit sends the Got Damage event to the behavior
		/// tree.
		/// </summary>
		public void GetDamaged(float damage)
		{
			if (IsAlive)
			{
				if (!String.IsNullOrEmpty(hitSound))
				{
					MasterAudio.PlaySound3DAtTransform(hitSound, transform);
				}

				currentHitPoints -= damage;

				if (!isDamaged)
				{
					calmMoveSpeed /= damagedSpeedDivisor;
					frightenedMoveSpeed /= damagedSpeedDivisor;
					nav.speed = frightenedMoveSpeed;
					isDamaged = true;
				}

				if (!IsAlive)
				{
					canMove = false;
					UpdateMovementState();
					Kill();
				}
				else
				{
					BehaviorDesigner.Runtime.BehaviorTree behA = this.behaviorTree as BehaviorDesigner.Runtime.BehaviorTree;
					if (behA != null)
					{
						behA.SendEvent(GOT_DAMAGE);
					}
				}
			}
		}

		/// <summary>
		/// Movement stays stopped until NotifyGotDamageAnimationFinished is called, which
		/// MutantAnimatorController relays.
		/// </summary>
		public void PlayGotHitAnimation()
		{
			canMove = false;
			isPerformingGotDamageAnimation = true;
			UpdateMovementState();
			mutantAnimator.SetInteger("State", (int)MutantAnimation.GotHit);
		}
		
		public void NotifyGotDamageAnimationFinished()
		{
			isPerformingGotDamageAnimation = false;
			canMove = true;
			UpdateMovementState();
		}
		
		/// <summary>
		/// Steps run in this order: death sound, spawned count lowered, death animation, particles,
		/// start spawn point release, MutantDied event, and drops added with one notification each.
		/// After that, reserved points are freed, and finally the agent and the behavior tree are
		/// disabled.
		/// </summary>
		private void Kill()
		{
			MasterAudio.PlaySound3DAtTransform(deathSound, transform, 1, null, deathSoundDelay);
			ShelterMutantSpawnersManager.Me.LowerMutantsSpawnedCount(mutantType);
			mutantAnimator.SetInteger("State", (int) MutantAnimation.Died);
			SpawnDeathParticles();
			if (!releasedSpawnPoint)
			{
				ReleaseStartSpawnPoint();
			}

			MutantDied?.Invoke(this);
			for (var i = 0; i < drop.Count; i++)
			{
				var id = drop[i].productID;
				// For example, countRange (1, 3) rolling 2.4 grants 2 of the product.
				var range = Mathf.RoundToInt(UnityEngine.Random.Range(drop[i].countRange.x, drop[i].countRange.y));
				Game.CurrentShelterGameService.LimitedProductManager.Add(id, range);
				var notification = new ShelterNotificationIds(AssetBundleType.PARTS, id, range);
				LanleTix.TemporalSingleton<Shelter.GUI.GUIShelter>.Me.ProductNotifications.AddNotificationToQueue(notification);
			}

			ReleaseReservedPoints();

			nav.enabled = false;
			behaviorTree.enabled = false;
		}

		/// <summary>
		/// The particle is created only on the first call and then cached; later calls just
		/// re-enable its emission.
		/// </summary>
		protected virtual void SpawnDeathParticles()
		{
			if (!spawnOnDeathParticle) return;
			if (vFxController == null)
			{
				vFxController = Singleton<QualityManager>.Me.GetVFX(deathParticles);
				deathParticle = Singleton<QualityManager>.Me.CreateAndPlayParticle(vFxController,
					particlesSpawn != null ? particlesSpawn : transform);
			}

			deathParticle.EnableEmission(true);
		}

		/// <summary>
		/// Uses SetFree(this), so a point already held by another mutant stays reserved.
		/// </summary>
		protected void ReleaseReservedPoints()
		{
			StartSpawnPoint?.SetFree(this);
			PresentDestinationPoint?.SetFree(this);
			NextDestinationPoint?.SetFree(this);
			EndSpawnPoint?.SetFree(this);
		}

		/// <summary>
		/// Must be called before the mutant rotates or builds a route, because terrain normal and
		/// height sampling read this terrain.
		/// </summary>
		public void SetMovementTerrain(Terrain terrain)
		{
			movementTerrain = terrain;
		}

		/// <summary>
		/// Removes the mutant without death effects or drops, while still lowering the spawned
		/// count and freeing its points.
		/// </summary>
		public void DespawnMutant()
		{
			ShelterMutantSpawnersManager.Me.LowerMutantsSpawnedCount(mutantType);
			ReleaseReservedPoints();
			Destroy(gameObject);
		}

		/// <summary>
		/// Projects the movement direction onto the terrain plane: right = forward × normal, then
		/// new forward = normal × right, so the mutant pitches with the slope.
		/// </summary>
		protected void RotateTowardsDir(Vector3 direction)
		{
			if (nav == null || !nav.enabled || !canMove || !IsAlive || direction.magnitude < Mathf.Epsilon)
				return;

			Vector3 forwardDir = direction.normalized;
			Vector3 terrainNormalVector = GetTerrainNormalAtPosition(transform.position);
			Vector3 rightNormalVector = Vector3.Cross(forwardDir, terrainNormalVector).normalized;

			Quaternion lookRotation = Quaternion.LookRotation(Vector3.Cross(terrainNormalVector, rightNormalVector).normalized);

			float angleDifference = Quaternion.Angle(transform.rotation, lookRotation);
			// The turn is capped at angleRotationPerSecond per frame: 90°/s at 0.02 s allows 1.8°,
			// so a 30° gap gives t = 0.06.
			float toleratedRotationAngle = angleRotationPerSecond * Time.deltaTime;
			if (angleDifference > Mathf.Epsilon)
			{
				float t = Mathf.Clamp(toleratedRotationAngle, 0, angleDifference) / angleDifference;
				Quaternion newRotation = Quaternion.Lerp(transform.rotation, lookRotation, t);
				transform.rotation = newRotation;
			}
		}

		/// <summary>
		/// Converts the world position to the terrain's 0..1 coordinates, which
		/// GetInterpolatedNormal expects.
		/// </summary>
		private Vector3 GetTerrainNormalAtPosition(Vector3 position)
		{
			Vector3 terrainLocalPos = movementTerrain.transform.InverseTransformPoint(position);
			float normalizedX = (terrainLocalPos.x / movementTerrain.terrainData.size.x);
			float normalizedZ = (terrainLocalPos.z / movementTerrain.terrainData.size.z);
			return movementTerrain.terrainData.GetInterpolatedNormal(normalizedX, normalizedZ);
		}

		/// <summary>
		/// SampleHeight is relative to the terrain's origin, so the terrain's y position is added.
		/// </summary>
		private Vector3 GetPointOnTerrainAtPosition(Vector3 position)
		{
			float y = movementTerrain.SampleHeight(position) + movementTerrain.transform.position.y;
			return position.With(y: y);
		}
		
		/// <summary>
		/// A stopped or dead mutant plays at normal speed; a moving one scales with agent velocity,
		/// using the frightened or the calm divisor.
		/// </summary>
		private void AdjustAnimationSpeedToNavMesh()
		{
			if (nav == null || !nav.enabled || !canMove || !IsAlive)
			{
				mutantAnimator.speed = 1;
			}
			else
			{
				float speedDivisor = isFrightened ? frightenedAnimationSpeedDivisor : animationSpeedDivisor;
				mutantAnimator.speed = nav.velocity.magnitude / speedDivisor;
			}
		}

		/// <summary>
		/// Only horizontal distance counts, and the mutant is frightened only when strictly closer
		/// than hearingDistance.
		/// </summary>
		public void HeardShot(Vector3 hitPosition, float hearingDistance)
		{
			if (IsAlive)
			{
				hitPosition.y = 0;
				Vector3 currentPos = transform.position;
				currentPos.y = 0;
				if (Vector3.Distance(currentPos, hitPosition) < hearingDistance)
				{
					SetFrightened();
				}
			}
		}

		/// <summary>
		/// Switches to frightened speed, clears any collision halt, and rebuilds the route straight
		/// to the nearest spawn point.
		/// </summary>
		public virtual void SetFrightened()
		{
			if (IsAlive)
			{
				MasterAudio.PlaySound3DAtTransform(voiceSound, transform, 1, null, voiceSoundDelay);
				nav.speed = frightenedMoveSpeed;
				isFrightened = true;
				UnlockMutant();
				CalculateMovementRoute(null, true);
			}
		}

		/// <summary>
		/// Half the time this plays the voice, but only outdoors or when no sound manager exists.
		/// It dequeues the next reserved point, frees the present one, and marks the new one as
		/// occupied by this mutant. When the queue is empty, it returns EndSpawnPoint.
		/// </summary>
		public MutantDestPoint GetNextDestPoint()
		{
			if (UnityEngine.Random.Range(0, 2) == 1)
			{
				if ((LanleTix.TemporalSingleton<Shelter.Sounds.ShelterSoundsManager>.Me == null) ||
				    (LanleTix.TemporalSingleton<Shelter.Sounds.ShelterSoundsManager>.Me.IsOutdoor))
					MasterAudio.PlaySound3DAtTransform(voiceSound, transform, 1, null, voiceSoundDelay);
			}

			MutantDestPoint newDestPoint = null;
			if (destPoints.Count > 0)
			{
				newDestPoint = destPoints.Dequeue();
				if (PresentDestinationPoint != null)
				{
					// Frees the point regardless of which mutant holds it.
					PresentDestinationPoint.SetFree();
					PresentDestinationPoint = null;
				}

				if (newDestPoint != null)
				{
					newDestPoint.SetPointOccupiedByMutant(this);
				}

				NextDestinationPoint = newDestPoint;
			}
			else
			{
				newDestPoint = NextDestinationPoint = EndSpawnPoint;
			}

			return newDestPoint;
		}
		
		/// <summary>
		/// StartSpawnPoint must be set while it is still unreleased. When the route queue is empty,
		/// the agent keeps its last destination.
		/// </summary>
		private void ChooseNextRoutePoint()
		{
			if (!releasedSpawnPoint && Vector3.Distance(new Vector3(transform.position.x, 0, transform.position.z),
				    new Vector3(StartSpawnPoint.Position.x, 0, StartSpawnPoint.Position.z)) >
			    releaseSpawnPointDistanceLimit)
			{
				ReleaseStartSpawnPoint();
			}

			if (routePoints.Count > 0 && nav.enabled)
			{
				nextRoutePoint = routePoints.Dequeue();
				nav.SetDestination(nextRoutePoint);
			}
		}

		protected void ReleaseStartSpawnPoint()
		{
			releasedSpawnPoint = true;
			StartSpawnPoint?.SetFree(this);
		}

		/// <summary>
		/// Candidates exclude the previous and present points. For each tolerance (10°, 30°, 60°)
		/// in turn, it keeps unoccupied points within that angle of the direction to the end and
		/// 5–25 units away, then picks one at random. A point 20° off and 10 units away fails the
		/// 10° pass but can be picked in the 30° pass. If nothing is found, EndSpawnPoint is
		/// returned.
		/// </summary>
		protected virtual MutantDestPoint CalculateNextDestPoint(MutantDestPoint previousDestPoint, MutantDestPoint presentDestPoint)
		{
			MutantDestPoint nextDestPoint = null;
			List<MutantDestPoint> destPointsCpy = ShelterMutantsManager.Me.GetDestPoints(this is FlyingMutant)
				.Where(destPoint => destPoint != previousDestPoint && destPoint != presentDestPoint).ToList();
			Vector3 presentDestPointPos = new Vector3(presentDestPoint.Position.x, 0, presentDestPoint.Position.z);
			Vector3 endSpawnPointPos = new Vector3(EndSpawnPoint.Position.x, 0, EndSpawnPoint.Position.z);
			Vector3 directionToEndPoint = (endSpawnPointPos - presentDestPointPos).normalized;

			for (int i = 0; i < angleToleration.Length; i++)
			{
				var tolerancedDestPoints = destPointsCpy.Where(destPoint =>
				{
					Vector3 destPointPos = new Vector3(destPoint.Position.x, 0, destPoint.Position.z);
					float angle = Vector3.Angle(directionToEndPoint, (destPointPos - presentDestPointPos).normalized);
					float presentToNextDistance = Vector3.Distance(presentDestPointPos, destPointPos);
					return !destPoint.IsOccupied && angle <= angleToleration[i] &&
					       presentToNextDistance >= nearDestPointsDistanceLimit &&
					       presentToNextDistance <= farDestPointsDistanceLimit;
				}).ToList();
				if (tolerancedDestPoints.Any())
				{
					nextDestPoint = tolerancedDestPoints.RandomElement();
				}
				if(!nextDestPoint.IsNull()) break;
			}

			if (nextDestPoint.IsNull())
			{
				nextDestPoint = EndSpawnPoint;
			}

			return nextDestPoint;
		}

		/// <summary>
		/// Needs EndSpawnPoint, and only logs a warning without it. isRouteInitialized stays false
		/// during the rebuild, so Update ignores the half-built queues.
		/// </summary>
		public virtual void CalculateMovementRoute(MutantDestPoint startDestPoint, bool directRouteToEnd = false)
		{
			if (IsAlive && !EndSpawnPoint.IsNull())
			{
				System.Random random = new System.Random();
				isRouteInitialized = false;
				ReleaseReservedPoints();
				List<SplinePoint> splinePoints = new List<SplinePoint>();
				destPoints = new Queue<MutantDestPoint>();
				if (!directRouteToEnd)
				{
					// CalculateNextDestPoint reads presentDestPoint's position, so startDestPoint
					// must be set when directRouteToEnd is false.
					MutantDestPoint previousDestPoint = startDestPoint;
					MutantDestPoint presentDestPoint = startDestPoint;
					splinePoints.Add(new SplinePoint(StartSpawnPoint.Position));
					// Next excludes its upper bound, so min 2 and max 5 give 2 to 5 points.
					int destPointsCount = random.Next(minDestPointsBeforeReturn, maxDestPointsBeforeReturn + 1);
					for (int i = 0; i < destPointsCount; i++)
					{
						MutantDestPoint nextDestPoint = CalculateNextDestPoint(previousDestPoint, presentDestPoint);
						if (!nextDestPoint.IsNull())
						{
							destPoints.Enqueue(nextDestPoint);
							splinePoints.Add(new SplinePoint(nextDestPoint.Position));
							previousDestPoint = presentDestPoint;
							presentDestPoint = nextDestPoint;
							// Stops early once the route reaches the end point.
							if (presentDestPoint == EndSpawnPoint) break;
						}
					}
				}
				else
				{
					// The route starts at the mutant's current position; the temporary object only
					// supplies that position and is then destroyed.
					var offScreenDestPointForNav=new GameObject("Temp dest point").AddComponent<MutantDestPoint>();
					offScreenDestPointForNav.transform.position=transform.position;
					splinePoints.Add(new SplinePoint(offScreenDestPointForNav.Position));
					Destroy(offScreenDestPointForNav.gameObject);
					// The end becomes the spawn point nearest to the mutant, when one is found.
					var lureEndPoint = ShelterMutantsManager.Me.GetClosestSpawnPoint(transform.position);
					if (lureEndPoint != null)
						EndSpawnPoint = lureEndPoint;
				}
				
				// The end spawn point is always the last reserved point and the last spline point.
				destPoints.Enqueue(EndSpawnPoint);
				splinePoints.Add(new SplinePoint(EndSpawnPoint.Position));

				splineComputer.SetPoints(splinePoints.ToArray(), SplineComputer.Space.World);
				splineComputer.RebuildImmediate();

				List<Vector3> navMeshPoints = new List<Vector3>();
				// Each sample is dropped to terrain height and snapped to the NavMesh within 1
				// unit on any area; samples with no NavMesh nearby are skipped.
				for (double i = 0.0; i < 1.0; i += routePointsDensity)
				{
					if (NavMesh.SamplePosition(GetPointOnTerrainAtPosition(splineComputer.Evaluate(i).position), out NavMeshHit hit, 1.0f, int.MaxValue))
					{
						navMeshPoints.Add(hit.position);
					}
				}
				// Ensures the route always finishes exactly on the end spawn point.
				navMeshPoints.Add(EndSpawnPoint.Position);
				routePoints = new Queue<Vector3>(navMeshPoints);
				// The first sample, the route start, is discarded; ChooseNextRoutePoint then
				// dequeues the second and sends the agent there.
				nextRoutePoint = routePoints.Dequeue();
				ChooseNextRoutePoint();
				isRouteInitialized = true;
			}
			else
			{
				UnityEngine.Debug.LogWarning("Start or end walking spawn points hasn't been set");
			}
		}

		/// <summary>
		/// Only affects an enabled agent: a dead mutant is always stopped, and a living one is
		/// stopped exactly when canMove is false.
		/// </summary>
		public virtual void UpdateMovementState()
		{
			if (nav != null && nav.enabled)
			{
				if (IsAlive)
				{
					nav.isStopped = !canMove;
				}
				else
				{
					nav.isStopped = true;
				}
			}
		}

		/// <summary>
		/// Swaps the agent for the obstacle, then waits in HaltWaitCoroutine for the observed
		/// mutant to move away.
		/// </summary>
		public void HaltDueToCollision(Mutant mutantToObserve)
		{
			HaltedDueToCollisionWithMutant = true;
			collidedMutant = mutantToObserve;
			canMove = false;
			haltedObstacleToActivate.enabled = true;
			nav.enabled = false;
			UpdateMovementState();
			StartCoroutine(HaltWaitCoroutine());
		}

		/// <summary>
		/// Ends when the observed mutant is gone, is dead, or is more than disableHaltDistanceCheck
		/// away. The agent is re-enabled one frame after the obstacle is disabled, so the two are
		/// never on in the same frame.
		/// </summary>
		private IEnumerator HaltWaitCoroutine()
		{
			while (collidedMutant != null && collidedMutant.IsAlive)
			{
				if (Vector3.Distance(collidedMutant.transform.position, transform.position) >
				    disableHaltDistanceCheck)
				{
					break;
				}

				yield return null;
			}

			haltedObstacleToActivate.enabled = false;
			Game.Coroutines.StartWaitForNextFrame(delegate
			{
				nav.enabled = true;
				HaltedDueToCollisionWithMutant = false;
				UnlockMutant(true);
			});
		}

		/// <summary>
		/// Without the flag this acts only when a collided mutant is set; it then re-enables
		/// movement and clears all rigidbody constraints.
		/// </summary>
		private void UnlockMutant(bool ignoreCheckCollidedMutant = false)
		{
			if (!collidedMutant.IsNull() || ignoreCheckCollidedMutant)
			{
				canMove = true;
				collidedMutant = null;
				rb.constraints = RigidbodyConstraints.None;
				UpdateMovementState();
			}
		}

		/// <summary>
		/// On each physics step while this mutant is alive, calm and overlapping another Mutant,
		/// the manager resolves the pair.
		/// </summary>
		private void OnTriggerStay(Collider other)
		{
			if (!IsAlive) return;

			Mutant mutant = other.GetComponent<Mutant>();
			if (!mutant.IsNull() && !isFrightened)
			{
				ShelterMutantsManager.Me.ResolveMutantsCollision(this, mutant);
			}
		}
	}
}
