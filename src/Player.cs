/*
 * First-person player controller that is also a WorkStand whose held item is whatever sits on its
 * main spawn point. Update handles per-frame tasks: auto-throwing an item carried beyond arm's
 * reach, toggling running with the QuickSteps perk, recording distance and reading crouch input.
 * FixedUpdate reads input through GetInput, which ramps currentWalkAcc along the acceleration and
 * deceleration curves. It then moves the CharacterController along the ground, keeping part of the
 * previous direction as inertia, and snaps it to the floor. In cooking-school mode an action is
 * allowed only if it is listed in specificAbilities.
 */
using CS.CookingSchool;
using CS.GUI;
using System;
using System.Collections.Generic;
using UnityEngine;
using LanleTix;
using WI;

[RequireComponent(typeof(CharacterController))]
[RequireComponent(typeof(AudioSource))]
public class Player : WorkStand
{
    /// <summary>
    /// Static instance, set in AwakeInitialize.
    /// </summary>
    public static Player Me;

    [Header("Player")]
    public float normalStandHeight;
    public float crouchingHeight;
    /// <summary>
    /// Fraction of the remaining gap to the target camera height covered on each physics step.
    /// </summary>
    public float crouchVel = 0.065f;
    /// <summary>
    /// Distance beyond which Update throws a held item that is flagged IsAutoThrown.
    /// </summary>
    public float armLength = 3f;

    /// <summary>
    /// Scaled by 0.005 and 0.001 in FixedUpdate, so the default 1000 caps the ground move vector at
    /// length 2.5.
    /// </summary>
    [SerializeField] private float m_WalkSpeed = 1000;
    public float WalkSpeed
    {
        get
        {
            return m_WalkSpeed;
        }
        set
        {
            m_WalkSpeed = value;
        }
    }

    [Range(0f, 1f)]
    public float walkZeroAcc;

    /// <summary>
    /// Rate per second at which naccTime advances while there is no input.
    /// </summary>
    public float walkNAcc;
    /// <summary>
    /// Acceleration factor from 0 to 1 produced by GetInput from accCurve or naccCurve, and it
    /// scales the Move calls in FixedUpdate.
    /// </summary>
    public float currentWalkAcc;

    bool m_IsCrouching;

    public bool CrouchAllowed { get; set; } = true;

    [SerializeField] public MouseLook m_MouseLook;

    Camera m_Camera;
    Vector2 m_Input;
    public Vector3 m_MoveDir;
    Vector3 m_lastMoveDir;
    public CharacterController m_CharacterController;
    CollisionFlags m_CollisionFlags;

    public float walkAcc;
    public AnimationCurve accCurve;
    public AnimationCurve naccCurve;

    [Range(0, 1f)]
    public float innertiaFactor = 0.2f;

    public LayerMask ignoredOnMove;
    public Transform rightHand;

    public CameraShaking cameraShaking;

    public float CurrentSpeed { get; private set; }
    public bool Smooth
    {
        get { return m_MouseLook.smooth; }
        set
        {
            m_MouseLook.smooth = value;
        }
    }

    public bool IsRunning { get; private set; } = false;

    public bool UseUnscaledDeltaTime = false;
    /// <summary>
    /// Buffer shared by the ground sphere cast and the floor-snap ray; only element 0 is read.
    /// </summary>
    RaycastHit[] checkHits = new RaycastHit[100];
    Vector3 lastPos;

    private float accTime;
    private float naccTime;

    public override IMovable ActiveMovable
    {
        get
        {
            // The held item is whatever is on the main spawn point, and the setter passes through
            // to the base.
            return MainSpawnPoint.spawn;
        }
        set
        {
            // The outline manager is told about the new held item before the base stores it.
            TemporalSingleton<CustomOutlineManager>.Me.SetCurrentMode(value);
            base.ActiveMovable = value;
        }
    }
    public override Product ActiveProduct
    {
        get
        {
            return MainSpawnPoint.spawn as Product;
        }
        set
        {
            base.ActiveProduct = value;
        }
    }
    public override Container ActiveContainer
    {
        get
        {
            Container cnt = MainSpawnPoint.spawn as Container;
            // Only containers that can hold products count as the active container.
            if (cnt != null && cnt.CanContainProducts)
            {
                return (Container)MainSpawnPoint.spawn;
            }
            return null;
        }
        set
        {
            base.ActiveContainer = value;
        }
    }
    public override Tool ActiveTool
    {
        get
        {
            return MainSpawnPoint.spawn as Tool;
        }
        set
        {
            base.ActiveTool = value;
        }
    }
    public PlayerHandSpawnPoint HandSpawnPoint
    {
        get
        {
            // Explicit cast: null when MainSpawnPoint is null, and an exception if it is another
            // spawn point type.
            return (PlayerHandSpawnPoint)MainSpawnPoint;
        }
    }
    public Transform playerDefaultPosition;

    public bool IsMoving
    {
        get
        {
            return m_CharacterController.velocity.magnitude > 0;
        }
    }

    private float hoverRangeBackup;

    public Quaternion LookRotation
    {
        get
        {
            return Quaternion.LookRotation(transform.forward, Vector3.up);
        }
    }

    public Quaternion InverseLookRotation
    {
        get
        {
            // Faces the player's forward with world down as up, which is LookRotation turned
            // upside down.
            return Quaternion.LookRotation(transform.forward, Vector3.down);
        }
    }


    #region perks

    QuickSteps quickStepsPerk;
    private QuickSteps QuickStepsPerk
    {
        get
        {
            // Looked up lazily, and the lookup repeats on each access until a perk is found.
            if (quickStepsPerk == null)
            {
                SkillSystem.TryGetPerkStatic(out quickStepsPerk);
            }
            return quickStepsPerk;
        }
    }
    #endregion

    public void AwakeInitialize()
    {
        Me = this;
        // The player becomes the locked stand, which IsInputUnlocked requires before it allows
        // movement.
        Stand.LockedStand = this;
        m_CharacterController = GetComponent<CharacterController>();
        lastPos = transform.position;
    }

    public void StartInitialize()
    {
        // This needs FpsCamera.Me, so it runs from Start rather than Awake.
        m_Camera = FpsCamera.Me.normalCamera;
        m_MouseLook.Init(transform, m_Camera.transform, false);
        if (HandSpawnPoint != null)
        {
            HandSpawnPoint.OnChangePlayerHandMovable += OnChangePlayerHandMovable;
        }
    }

    void OnChangePlayerHandMovable(IMovable movable, bool unregister)
    {
        // Only containers and skewers affect the hover range: when the flag is true the current
        // range is saved and hover collapses to 0, otherwise the saved range is restored.
        if (movable is Container || movable is Skewer)
        {
            if (unregister)
            {
                hoverRangeBackup = Game.KitchenServices.KitchenInput.hoverRange;
                Game.KitchenServices.KitchenInput.RefreshHover(0);
            }
            else
            {
                Game.KitchenServices.KitchenInput.RefreshHover(hoverRangeBackup);
            }
        }
    }

    public override void Awake()
    {
        base.Awake();
        AwakeInitialize();
    }

    public override void Start()
    {
        // Initialisation runs before base.Start.
        StartInitialize();
        base.Start();
    }


    // Update is called once per frame
    public override void Update()
    {
        base.Update();
        var pos = transform.position;
        // A held item flagged IsAutoThrown is thrown once it is more than armLength from the
        // player.
        if (ActiveMovable != null && Vector3.Distance(pos, ActiveMovable.gameObject.transform.position) > armLength && ActiveMovable.IsAutoThrown)
        {
            ActionsManager.Me.Throw(ActiveMovable, false, 1, false);
        }

        if (QuickStepsPerk.IsUnlock && QuickStepsPerk.CanUsePerk() && !GUIGenericWindow.AnyWindowActive && Stand.LockedStand == this && !Stand.LockedStand.locking
            && Game.Input.WalkRun.GetButtonDown(true, "tut_run") && !CameraLocking.BlockClick)
        {
            // Each press toggles running, and ClearIsRunning resets it from outside.
            IsRunning = !IsRunning;
        }

        PlayerStats.Me.ChangeDistance(Vector3.Distance(lastPos, pos));
        lastPos = pos;
        // Crouching applies only while the button is held.
        m_IsCrouching = Game.Input.Crouch.GetButton();

        // Under unscaled time the camera turns here once per frame, and otherwise FixedUpdate does
        // it, so rotation runs in exactly one of the two.
        if (Me.UseUnscaledDeltaTime && HasAbilityForSchool(PlayerActionAbility.RotateCamera) && IsInputUnlocked())
        {
            m_MouseLook.LookRotation(transform, UnityEngine.Camera.main.transform);
        }
    }

    public void ClearIsRunning()
    {
        IsRunning = false;
    }
    public override bool OnScroll(bool next)
    {
        var rms = Game.KitchenServices.KitchenInput.CurrentHovered as IRangeMultiSelectable;

        // When no container or skewer is held, scrolling needs a hovered range-multi-selectable in
        // a valid state; otherwise it reports the scroll as unhandled.
        if (ActiveContainer == null && ActiveMovable.IsNot<Skewer>())
        {
            if (rms == null || !rms.CanRangeMultiSelectStateWise(null))
            {
                return false;
            }
        }

        var hrange = Game.KitchenServices.KitchenInput.hoverRange;
        var maxR = Game.KitchenServices.KitchenInput.maxHoverRange;
        var step = Game.KitchenServices.KitchenInput.hoverRangeStep;
        // Scrolling to next shrinks the range. Example: with range 1, step 0.5 and max 2, next
        // gives 0.5, and previous from 1.8 gives 2.3, clamped to 2.
        hrange += next ? -step : step;
        hrange = hrange <= 0 ? 0 : (hrange > maxR ? maxR : hrange);
        // With nothing held, or in Superhot mode, the range collapses to 0.
        if (Extensions.IsNull(ActiveMovable) || GameManager.Me.GameState.HasFlag(GameState.SuperhotMode))
        {
            hrange = 0;
        }
        Game.KitchenServices.KitchenInput.RefreshHover(hrange);
        return true;
    }


    void FixedUpdate()
    {
        // The run achievement event fires on any physics step with nonzero acceleration while
        // AchievementsManager.Me.isRunning is false.
        if (!AchievementsManager.Me.isRunning && currentWalkAcc != 0)
        {
            AchievementsManager.Me.ExecuteEvent(AchievementsManager.Action.Run);
        }

        if (IsInputUnlocked())
        {
            GetInput(out float speed, out float curveEvaluate);

            // With QuickSteps unlocked, speed is raised even when not running, and running applies
            // the multiplier again at each Move call.
            if (QuickStepsPerk && QuickStepsPerk.IsUnlock)
            {
                speed *= PerksConstants.Me.QuickStepsMultipler;
            }
            CurrentSpeed = speed;
            // always move along the camera forward as it is the direction that it being aimed at
            Transform t = transform;

            Vector3 point = CameraPoint.localPosition;
            if (m_IsCrouching && HasAbilityForSchool(PlayerActionAbility.Crouch) && CrouchAllowed)
            {
                // A lerp by crouchVel each step eases toward the target: at 0.065, 6.5% of the
                // remaining gap is closed per physics step.
                point.y = Mathf.Lerp(point.y, crouchingHeight, crouchVel);
            }
            else
            {
                point.y = Mathf.Lerp(point.y, normalStandHeight, crouchVel);
            }
            CameraPoint.localPosition = point;

            Vector3 desiredMove = t.forward * m_Input.y + t.right * m_Input.x;
            
            // get a normal for the surface that is being touched to move along it
            Physics.SphereCastNonAlloc(t.position, m_CharacterController.radius, Vector3.down, checkHits, m_CharacterController.height / 2,
                        ignoredOnMove, QueryTriggerInteraction.Ignore);
            // Input is projected onto the normal of the first sphere-cast hit and normalised, so
            // movement on a slope follows the surface.
            desiredMove = Vector3.ProjectOnPlane(desiredMove, checkHits[0].normal).normalized;

            if (HasAbilityForSchool(PlayerActionAbility.Walk))
            {
                // speed already includes fixedDeltaTime, so this division cancels it on scaled
                // time. Example: WalkSpeed 1000 with full input and a curve value of 1 gives 1000
                // × 0.005 = 5 per unit of direction, which the clamp below limits to 2.5 × 1000 ×
                // 0.001 = 2.5.
                float fspeed = speed * curveEvaluate * 0.005f / (UseUnscaledDeltaTime ? Time.fixedUnscaledDeltaTime : Time.fixedDeltaTime);
                // Only x and z are written, so vertical placement comes from the floor snap
                // further down.
                m_MoveDir.x = desiredMove.x * fspeed;
                m_MoveDir.z = desiredMove.z * fspeed;
                m_MoveDir = Vector3.ClampMagnitude(m_MoveDir, 2.5f * m_WalkSpeed * 0.001f);
            }
            else
            {
                m_MoveDir = Vector3.zero;
            }

            // Joystick movement uses m_MoveDir directly, without the inertia blend or the
            // acceleration factor.
            if (Game.KitchenServices.KitchenInput.IsJoystickEnabled)
            {
                if (IsRunning)
                {
                    m_CollisionFlags = m_CharacterController.Move(m_MoveDir * ((UseUnscaledDeltaTime ? Time.fixedUnscaledDeltaTime : Time.fixedDeltaTime) * PerksConstants.Me.QuickStepsMultipler));
                }
                else
                {
                    m_CollisionFlags = m_CharacterController.Move(m_MoveDir * (UseUnscaledDeltaTime ? Time.fixedUnscaledDeltaTime : Time.fixedDeltaTime));
                }
            }
            else if (HasAbilityForSchool(PlayerActionAbility.Walk))
            {
                if (speed > 0)
                {
                    // The new direction is blended with half the last velocity by t = (180 − angle
                    // × innertiaFactor) / 180. Example: a 90° turn with a factor of 0.2 gives t =
                    // 0.9, mostly the new direction.
                    var angle = Vector3.Angle(m_lastMoveDir, m_MoveDir);
                    var velocity = Vector3.Lerp(m_lastMoveDir * 0.5f,
                                         m_MoveDir,
                                         (180 - angle * innertiaFactor) / 180);
                    // The velocity is capped at length 1 and scaled to 3.5, then multiplied by
                    // currentWalkAcc and the time step in Move.
                    velocity = Vector3.ClampMagnitude(velocity, 1) * 3.5f;
                    if (IsRunning)
                    {
                        m_CollisionFlags = m_CharacterController.Move(velocity
                            * (currentWalkAcc * (UseUnscaledDeltaTime ? Time.fixedUnscaledDeltaTime : Time.fixedDeltaTime) * PerksConstants.Me.QuickStepsMultipler));
                    }
                    else
                    {
                        m_CollisionFlags = m_CharacterController.Move(velocity
                                        * (currentWalkAcc * (UseUnscaledDeltaTime ? Time.fixedUnscaledDeltaTime : Time.fixedDeltaTime)));
                    }
                    m_lastMoveDir = velocity;
                }
                else // if do nothing move with last direction
                {
                    // With no input the player coasts along the last direction while
                    // currentWalkAcc follows the deceleration curve.
                    if (IsRunning)
                    {
                        m_CollisionFlags = m_CharacterController.Move(m_lastMoveDir
                            * (currentWalkAcc * (UseUnscaledDeltaTime ? Time.fixedUnscaledDeltaTime : Time.fixedDeltaTime) * PerksConstants.Me.QuickStepsMultipler));
                    }
                    else
                    {

                        m_CollisionFlags = m_CharacterController.Move(m_lastMoveDir
                            * (currentWalkAcc * (UseUnscaledDeltaTime ? Time.fixedUnscaledDeltaTime : Time.fixedDeltaTime)));
                    }

                    // Once the controller has effectively stopped, the stored direction is cleared
                    // and the coast ends.
                    if (m_CharacterController.velocity.magnitude < 0.001f)
                        m_lastMoveDir = Vector3.zero;
                }
            }

            //floor snap
            var bottomPoint = t.position + (m_CharacterController.center) - Vector3.up * (m_CharacterController.height / 2);
            // A ray cast up to 10 units down from the capsule bottom finds the floor, and the
            // controller moves down by that gap to stay on it every step.
            if (Physics.RaycastNonAlloc(bottomPoint, Vector3.down, checkHits, 10, ignoredOnMove, QueryTriggerInteraction.UseGlobal) > 0)
            {
                float h = Vector3.Distance(bottomPoint, checkHits[0].point);
                m_CharacterController.Move(Vector3.up * (-h));
            }

            if (!Me.UseUnscaledDeltaTime && HasAbilityForSchool(PlayerActionAbility.RotateCamera))
            {
                m_MouseLook.LookRotation(transform, UnityEngine.Camera.main.transform);
            }
        }
    }

    bool IsInputUnlocked()
    {
        // Movement requires no open GUI window, this player as the locked stand and not locking,
        // no time skip, and movement enabled in kitchen input.
        return !GUIGenericWindow.AnyWindowActive && Stand.LockedStand == this && !Game.KitchenServices.KitchenInput.TimeSkipping
            && Game.KitchenServices.KitchenInput.PlayerMovementEnabled && !Stand.LockedStand.locking;
    }

    private void GetInput(out float speed, out float curveEvaluate)
    {
        // Read input
        float horizontal = Game.Input.MoveHorizontal.GetAxisRaw();
        float vertical = Game.Input.MoveVertical.GetAxisRaw();

        Vector2 input = new Vector2(horizontal, vertical);

        // Joystick axes are scaled to 4%, but only sqrMag uses the scaled vector, while mag and
        // speed use the raw axes.
        if (Game.Input.JoystickControl)
        {
            input *= 0.04f;
        }

        var sqrMag = input.sqrMagnitude;

        var mag = Mathf.Sqrt(vertical * vertical + horizontal * horizontal);
        // The magnitude is capped at 1 so diagonals are not faster. Example: raw (1, 1) gives √2,
        // capped to 1.
        if (mag > 1)
        {
            mag = 1;
        }
        speed = m_WalkSpeed * Time.fixedDeltaTime * mag;
        curveEvaluate = 0;

        if (sqrMag <= 0)
        {
            // Without input naccTime advances and accTime mirrors it, so the next start ramps up
            // from where deceleration left off.
            naccTime = Mathf.Clamp01(naccTime + (UseUnscaledDeltaTime ? Time.fixedUnscaledDeltaTime : Time.fixedDeltaTime) * walkNAcc);
            accTime = 1 - naccTime;
            currentWalkAcc = naccCurve.Evaluate(naccTime);
            curveEvaluate = currentWalkAcc;
            m_Input = Vector2.zero;
        }
        else
        {
            // On a step with input where currentWalkAcc is below walkZeroAcc, the factor jumps to
            // that floor and curveEvaluate stays 0, so that step gives a zero m_MoveDir.
            if (currentWalkAcc < walkZeroAcc)
            {
                currentWalkAcc = walkZeroAcc;
            }
            else
            {
                accTime += (UseUnscaledDeltaTime ? Time.fixedUnscaledDeltaTime : Time.fixedDeltaTime) * walkAcc;
                accTime = Mathf.Clamp01(accTime);
                naccTime = 1f - accTime;
                currentWalkAcc = accCurve.Evaluate(accTime);
                curveEvaluate = currentWalkAcc;
            }
            m_Input = input;
            // Keyboard diagonals have squared length 2 and are normalised to length 1.
            if (sqrMag > 1)
            {
                // normalize input if it exceeds 1 in combined length:
                m_Input.Normalize();
            }
        }

        // The final clamp keeps the factor within 0 to 1 whatever values the curves return.
        currentWalkAcc = Mathf.Clamp01(currentWalkAcc);
    }



    // Adjust rigidbodies
    void OnControllerColliderHit(ControllerColliderHit hit)
    {
        Rigidbody body = hit.collider.attachedRigidbody;

        // Hits made while the last Move touched only below push nothing.
        if (m_CollisionFlags == CollisionFlags.Below)
        {
            return;
        }

        if (body == null || body.isKinematic)
        {
            return;
        }

        // A non-kinematic body gets an impulse of one tenth of the last move vector at the contact
        // point.
        body.AddForceAtPosition(m_lastMoveDir * 0.1f, hit.point, ForceMode.Impulse);
    }

    #region ExternalMouseLock

    public void SetCameraSmooth(float value)
    {
        if (m_MouseLook != null)
        {
            // This has no effect when m_MouseLook is unassigned.
            m_MouseLook.smoothTime = value;
        }
    }
    #endregion

    #region PlayerMovementForSchool

    /// <summary>
    /// Whitelist used only while CookSchoolManager.Active; outside school every ability is allowed.
    /// </summary>
    List<PlayerActionAbility> specificAbilities = new List<PlayerActionAbility>();

    /// <summary>
    /// Get if ability is unlocked
    /// </summary>
    /// <param name="ability"></param>
    /// <returns>true if unlocked, opposite otherwise</returns>
    public bool HasAbilityForSchool(PlayerActionAbility ability)
    {
        if (CookSchoolManager.Active)
        {
            return specificAbilities.Contains(ability);
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Unlock specific ability
    /// </summary>
    /// <param name="ability"></param>
    public void UnlockAbilityForSchool(PlayerActionAbility ability)
    {
        // Duplicates are never added, so a single Remove in LockAbilityForSchool fully locks an
        // ability.
        if (!specificAbilities.Contains(ability))
        {
            specificAbilities.Add(ability);
        }
    }

    /// <summary>
    /// Unlock all player abilities
    /// </summary>
    public void UnlockAllAbilitiesForSchool()
    {
        // Replaces the list with every PlayerActionAbility value.
        specificAbilities = new List<PlayerActionAbility>((PlayerActionAbility[])Enum.GetValues(typeof(PlayerActionAbility)));
    }

    /// <summary>
    /// Lock all player abilities
    /// </summary>
    public void LockAllAbilitiesForSchool()
    {
        specificAbilities = new List<PlayerActionAbility>();
    }

    /// <summary>
    /// Lock specific ability
    /// </summary>
    /// <param name="ability"></param>
    public void LockAbilityForSchool(PlayerActionAbility ability)
    {
        if (specificAbilities.Contains(ability))
        {
            specificAbilities.Remove(ability);
        }
    }
    #endregion
}
