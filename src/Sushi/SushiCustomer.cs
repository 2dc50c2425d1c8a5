/*
 * Drives one pooled customer character: placement, navigation, animation, and the GUI widgets tied
 * to its behaviour. Init places the object under a parent, records its ground height, sets speed,
 * notifies its components and installs a behaviour; Deinit undoes this before the object returns
 * to the pool. Each frame, Update fires a pending movement callback once the NavMeshAgent arrives.
 * While the object is alive, Update also lets the behaviour run and applies its reported
 * AnimationState to the Animator, but only when that state changes. Sitting swaps the agent for
 * the obstacle and lifts the model, and standing lowers it back to the recorded height.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.AI;
using Sushi.GUI.Customers;
using LanleTix;

namespace Sushi
{
	public sealed class SushiCustomer : MonoBehaviour, IMultiPoolableObject
	{
		public enum AnimationState
		{
			Invalid,
			Idle,
			SittingIdle,
			Moving,
			Reacting,
			StandingUp
		}
		
		[SerializeField] 
		private string prefabId;
		
		[SerializeField]
		private float animSpeedMultiplier = 1f;
		[SerializeField]
		private float yOffsetOnSitting = 0.55f;
		[SerializeField]
		private float yOffsetAnimationDuration = 0.2f;

		[SerializeField]
		private List<SushiCustomerGUI> customerGUICollection;
		[SerializeField]
		private Animator animator;
		[SerializeField]
		private NavMeshAgent navAgent;
		[SerializeField]
		private NavMeshObstacle navObstacle;
		[SerializeField] 
		private Clickable sushiCustomerClickable;
		[SerializeField]
		private List<SushiCustomerComponent> components;

		[SerializeField]
		private float rotateDuration = 0.4f;

		private Action movementFinishedCallback;
	
		private ICustomerBehaviour behaviour;
		
		private bool isInitialized;

		private float defaultGroundLevelOffset;

		/// <summary>
		/// Last applied animation state. Invalid forces the next reported state to be applied.
		/// </summary>
		private AnimationState oldState = AnimationState.Invalid;

		private Action<SushiCustomer> HACK_PanicCallback;
		
		public Clickable SushiCustomerClickable => sushiCustomerClickable;
		public string Id => PrefabId;
		public bool IsAlive => gameObject.activeSelf;
		public string PrefabId => prefabId;
		public NavMeshAgent NavAgent => navAgent;
		public NavMeshObstacle NavObstacle => navObstacle;
		public float DefaultAgentRadius { get; private set; }
		public float RotateDuration => rotateDuration;
		
		public float MovementSpeed
		{
			get => navAgent.speed;
			set => navAgent.speed = value;
		}
		
		private static readonly int SpeedParamHash = Animator.StringToHash("speed");
		private static readonly int IdleBoolHash = Animator.StringToHash("idle");
		private static readonly int SittingIdleTriggerHash = Animator.StringToHash("sittingIdle");
		private static readonly int WalkBoolHash = Animator.StringToHash("walk");

		private void Awake()
		{
			// The radius is read once from the prefab, before anything can change it.
			DefaultAgentRadius = navAgent.radius;
		}

		public void Init(Vector3 position, Quaternion rotation, Transform parent, float movementSpeed, ICustomerBehaviour behaviour, Action<SushiCustomer> panicCallback)
		{
			// All widgets are switched off here; SetBehaviour then switches on the matching ones.
			customerGUICollection.ForEach(x => x.Deactivate());

			isInitialized = true;

			HACK_PanicCallback = panicCallback;
			
			Transform _transform = transform;

			//Set position and parent
			_transform.position = position;
			_transform.rotation = rotation;
			_transform.SetParent(parent);
			// SetParent keeps the world position by default, so this is the y that was passed in.
			// The sitting and standing tweens are relative to it.
			defaultGroundLevelOffset = _transform.position.y;
			
			//Set Movement Speed
			MovementSpeed = movementSpeed;
		
			//Setup npc components
			components.ForEach(x =>x.OnCustomerInit());
			
			//Setup behaviour
			SetBehaviour(behaviour);
		}

		public void Deinit()
		{
			foreach (SushiCustomerGUI customerGUI in customerGUICollection)
			{
				if (customerGUI.IsActive)
				{
					customerGUI.Deactivate();
				}
			}

			behaviour?.Deinit();
			behaviour = null;
			
			movementFinishedCallback = null;
			isInitialized = false;

			HACK_PanicCallback = null;

			components.ForEach(x => x.OnCustomerDeinit());
		}
		
		public void SetAlive(bool alive)
		{
			gameObject.SetActive(alive);
			if (alive)
			{
				// Resetting to Invalid makes a reused customer apply its first state, even if that
				// state equals the one it had before pooling.
				oldState = AnimationState.Invalid;
			}
			components.ForEach(c => c.OnCustomerSetAlive(alive));
		}

		/// <summary>
		/// The new behaviour must not be null, because Init is called on it directly. Afterwards,
		/// an inactive widget that is valid for the behaviour is activated, and any widget that is
		/// already active is deactivated.
		/// </summary>
		private void SetBehaviour(ICustomerBehaviour newBehaviour)
		{
			//Clean up from last behaviour
			behaviour?.Deinit();
			
			//Setup behaviour
			behaviour = newBehaviour;
			behaviour.Init(this);
			
			//Setup/enable only Widget for behaviour
			foreach (SushiCustomerGUI customerGUI in customerGUICollection)
			{
				if (customerGUI.IsActive == false && customerGUI.IsValidForBehaviour(behaviour))
				{
					customerGUI.Activate(newBehaviour);
				}
				else if (customerGUI.IsActive)
				{
					customerGUI.Deactivate();
				}
			}
		}

		public void MoveTo(Vector3 position, Action finished, float stoppingDistance = 0.01f)
		{
			movementFinishedCallback = finished;

			// The obstacle is off while the agent moves; TransitionToSitting swaps them back.
			NavObstacle.enabled = false;
			navAgent.enabled = true;
			// Update tests arrival against this distance.
			navAgent.stoppingDistance = stoppingDistance;
			navAgent.SetDestination(position);
		}

		public void RotateTowards(Transform target)
		{
			// The target is flattened to this object's height, so the tween only turns the
			// customer around the vertical axis.
			transform.DOLookAt(target.position.With(y: transform.position.y), rotateDuration);
		}
		
		private void Update()
		{
			if (isInitialized == false)
			{
				// Update runs only on active objects, so an active customer must already have been
				// initialised.
				throw new InvalidOperationException("A customer that is not initialized should not have its update called");
			}
			
			// Arrival means the path is computed and the remaining distance is under the stopping
			// distance. The callback is cleared before it is invoked, so it fires once and may
			// call MoveTo to set a new one.
			if (navAgent.isActiveAndEnabled && navAgent.pathPending == false && navAgent.remainingDistance < navAgent.stoppingDistance)
			{
				Action movementFinished = movementFinishedCallback;
				movementFinishedCallback = null;
				movementFinished?.Invoke();
			}

			if (IsAlive == false)
			{
				return;
			}
			
			//This is a get out of jail free card
			if (behaviour == null)
			{
				Debug.LogError("null behaviour on NPC is not allowed!");
				// Hands the customer to the callback given in Init instead of updating it.
				HACK_PanicCallback.Invoke(this);
				return;
			}
			
			behaviour.UpdateBehaviour();
			UpdateAnimationSpeed();
			HandleAnimation();
		}
		
		private void HandleAnimation()
		{
			if (behaviour == null) return;
		
			AnimationState state = behaviour.GetAnimationState();
			if (oldState == state)
				return;
		
			switch (state)
			{
				case AnimationState.Idle:
				{
					// Resets every non-float parameter and sets idle to true. Float parameters
					// such as speed are excluded from the reset.
					SetAnimParam("idle", true, true, AnimatorControllerParameterType.Float);
					break;
				}
				case AnimationState.SittingIdle:
				{
					TransitionToSitting();
					break;
				}
				case AnimationState.Moving:
				{
					TransitionToMoving();
					break;
				}
				case AnimationState.StandingUp:
				{
					TransitionToStandingUp();
					break;
				}
				case AnimationState.Reacting:
				{
					SetAnimParam(behaviour.GetReactionParamName(), true, true, AnimatorControllerParameterType.Float);
					break;
				}
				default:
					throw new ArgumentOutOfRangeException();
			}
			
			// The state is recorded only after a known state; unknown states throw before reaching
			// this line.
			oldState = state;
		}

		private void TransitionToStandingUp()
		{
			transform.DOMoveY(defaultGroundLevelOffset, yOffsetAnimationDuration);
			animator.ResetTrigger(SittingIdleTriggerHash);
			animator.SetBool(IdleBoolHash, false);
		}

		private void TransitionToMoving()
		{
			animator.ResetTrigger(SittingIdleTriggerHash);
			animator.SetBool(IdleBoolHash, false);
			animator.SetBool(WalkBoolHash, true);
			// When leaving a reaction, the reaction's bool is turned off if the behaviour names
			// one.
			if (behaviour.GetReactionParamName().IsNullOrEmpty() == false)
			{
				animator.SetBool(behaviour.GetReactionParamName(), false);
			}
		}

		private void TransitionToSitting()
		{
			animator.SetBool(IdleBoolHash, true);
			animator.SetBool(WalkBoolHash, false);
			animator.SetTrigger(SittingIdleTriggerHash);
			NavAgent.enabled = false;
			NavObstacle.enabled = true;
			// With ground 0 and the default 0.55 offset, the model tweens to y 0.55 over 0.2
			// seconds.
			transform.DOMoveY(defaultGroundLevelOffset + yOffsetOnSitting, yOffsetAnimationDuration);
		}

		private void UpdateAnimationSpeed()
		{
			// For example, a velocity of 2 with multiplier 1 gives a speed value of 2.
			float speedFraction = (navAgent.velocity.magnitude * animSpeedMultiplier);
			animator.SetFloat(SpeedParamHash, speedFraction);
		}

		private const string SITTING_ANIM_NAME = "Sitting_Idle";
		public bool IsInSittingAnimation()
		{
			// A clip must be playing on layer 0, since indexing an empty clip info array throws.
			// The name is matched by substring.
			return animator.GetCurrentAnimatorClipInfo(0)[0].clip.name.Contains(SITTING_ANIM_NAME);
		}

		/// <summary>
		/// With resetOthers, each parameter that is not the named one and not of an excluded type
		/// is reset: floats and ints to 0, bools to false, triggers cleared. The named parameter is
		/// then set as a bool; an empty name performs only the reset.
		/// </summary>
		public void SetAnimParam(string desiredParamName, bool value, bool resetOthers = false, params AnimatorControllerParameterType[] excludeTypes)
		{
			if (resetOthers)
			{
				for (int i = 0; i < animator.parameterCount; i++)
				{
					string paramName = animator.parameters[i].name;
					bool isDesiredParam = paramName.Equals(desiredParamName);
					bool isExcludedType = excludeTypes.Contains(animator.parameters[i].type);
					if (isDesiredParam || isExcludedType) continue;
					
					switch (animator.parameters[i].type)
					{
						case AnimatorControllerParameterType.Float:
							animator.SetFloat(paramName, 0);
							break;
						case AnimatorControllerParameterType.Int:
							animator.SetInteger(paramName, 0);
							break;
						case AnimatorControllerParameterType.Bool:
							animator.SetBool(paramName, false);
							break;
						case AnimatorControllerParameterType.Trigger:
							animator.ResetTrigger(paramName);
							break;
						default:
							throw new ArgumentOutOfRangeException();
					}
				}
			}
			
			if (desiredParamName.IsNullOrEmpty()) return;
			animator.SetBool(desiredParamName, value);
		}
	}
}
