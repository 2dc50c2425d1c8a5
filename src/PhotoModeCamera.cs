/*
 * Runs a free-flying photo mode that takes over the main camera. When the mode opens, the camera
 * is parented under this rig, and game time, the player and chosen UI objects are paused or
 * hidden. Each frame, Update reads look and move input, turns the rig by accumulated yaw and
 * pitch, and moves it with a momentum value that builds up and decays. It then checks a sphere
 * collider against a list of bound boxes, so the rig slides along a touched box or stops. Opening
 * and closing share a five-frame debounce, and closing puts the camera back on its saved parent
 * and pose.
 */
using System.Collections.Generic;
using BC.GamingPlatforms;
using CS.CookingSchool;
using CS.GUI;
using CS.GUI.ScreenUI;
using Shelter;
using UnityEngine;
using LanleTix;
public class PhotoModeCamera : MonoBehaviour
{
    public bool CameraEnabled => active;
    public bool OpenByKeyShortcut { get; private set; }
    /// <summary>
    /// Maps each bound box to its PhotoModeCollider so the collision step can look up a custom
    /// normal. Null entries, boxes without the component and repeated boxes are skipped; those
    /// boxes fall back to their transform's up vector.
    /// </summary>
    private void Awake()
    {
        customColliders = new Dictionary<BoxCollider, PhotoModeCollider>();
        foreach (BoxCollider boxCollider in bounds)
        {
            if (boxCollider != null)
            {
                PhotoModeCollider customCollider = boxCollider.GetComponent<PhotoModeCollider>();
                if (customCollider != null && !customColliders.ContainsKey(boxCollider))
                {
                    customColliders.Add(boxCollider, customCollider);
                }
            }
        }
    }
    // 打开/关闭摄影模式
    public void ToggleCamera(bool enabled, bool byShortcut)
    {
        // The whole request, including a close, is ignored while a context mode is current.
        if (!Singleton<ContextStrategyController>.Me.IsCurrentContextMode)
        {
            active = enabled;
            if (active)
            {
                if (ScreenGUI.Me != null)
                {
                    ScreenGUI.Me.Locked = true;
                }
                OpenByKeyShortcut = byShortcut;
                TurnOn();
                return;
            }

            if (ScreenGUI.Me != null)
            {
                ScreenGUI.Me.Locked = false;
            }

            TurnOff();
        }
    }
    private void TurnOn()
    {
        SetCanvasVisibility(false);
        // The camera's parent and world pose are saved before it is reparented, because TurnOff
        // restores exactly these values.
        cameraCopy = Camera.main.gameObject;
        cameraParentBackup = cameraCopy.transform.parent;
        cameraPositionBackup = cameraCopy.transform.position;
        cameraRotationBackup = cameraCopy.transform.rotation;
        cameraCopy.transform.parent = base.transform;
        cameraCopy.transform.localPosition = Vector3.zero;
        cameraCopy.transform.localRotation = Quaternion.identity;
        Singleton<GameManager>.Me.PauseTime();
        Singleton<PhotoModeEffects>.Me.TurnOn(cameraCopy.GetComponent<Camera>());
        GUIKitchen.Me.photoMode.SetTutorialControlsScheme(PhotoModeControlsScheme.GeneralPhotoMode);
        // The rig is moved to the saved camera pose, so the camera, now at local zero, keeps
        // showing the same view when the mode opens.
        base.transform.position = cameraPositionBackup;
        base.transform.rotation = cameraRotationBackup;
        Player.Me.gameObject.SetActive(false);
        // Seeds yaw and pitch from the rig. Pitch is the negated Euler x, which lies in (-360, 0].
        // Looking 30° down gives x = 30, so pitch is -30. Looking 30° up gives x = 330, so pitch
        // is -330, and the wrap below turns it into 30.
        rotationX = base.transform.rotation.eulerAngles.y;
        rotationY = -base.transform.rotation.eulerAngles.x;
        if (rotationY < -90f)
        {
            rotationY = 360f + rotationY;
        }
        lastPos = base.transform.position;
        GamingPlatformManager.StatsAchievements.UnlockAchievement("PHOTOMODE_FIRST_USE");
    }
    // 关闭摄影模式
    private void TurnOff()
    {
        RevertCameraTransform(true);
        Singleton<PhotoModeEffects>.Me.TurnOff();
        Singleton<GameManager>.Me.UnpauseTime();
        SetCanvasVisibility(true);
        Player.Me.gameObject.SetActive(true);
    }
    private void SetCanvasVisibility(bool value)
    {
        foreach (GameObject gameObject in objectsToHideDuringPhotomode)
        {
            gameObject.SetActive(value);
        }
    }
    /// <summary>
    /// Needs TurnOn to have run first, since it reads cameraCopy and the saved values. With
    /// revertParent false, it restores only the world pose.
    /// </summary>
    public void RevertCameraTransform(bool revertParent = true)
    {
        if (revertParent)
        {
            cameraCopy.transform.parent = cameraParentBackup;
        }
        cameraCopy.transform.position = cameraPositionBackup;
        cameraCopy.transform.rotation = cameraRotationBackup;
    }
    public virtual bool CanBeOpened
    {
        get
        {
            // A null reference in any of these checks is caught and logged, and the property then
            // reports false, so the mode cannot open.
            try
            {
                return Time.timeScale > 0f && (!(ScreenGUI.Me != null) || !ScreenGUI.Me.IsActive) && Singleton<GameManager>.Me.GameState != GameState.Leaderboards && Singleton<GameManager>.Me.GameState != GameState.SuperhotMode && !GUIKitchen.Me.pauseMenu.IsActive && !Singleton<PhotoModeEffects>.Me.PhotoModeEnabled && !Singleton<PhotoModeEffects>.Me.BlockPhotomode && !CameraLocking.LockedOrLocking;
            }
            catch
            {
                Debug.LogError("PhotoMode not all refference are valid");
                return false;
            }
        }
    }

    public bool CanMove { get; set; }
    // 相机更新逻辑
    private void Update()
    {
        // Guards run in order: not in a game, baking tutorial shown, rig locked, rifle zoom. While
        // locked under mouse control, the cursor is freed each frame.
        if (!GameManager.DuringGame)
        {
            return;
        }
        if (Game.UIFacade.IsShowingBakingInGameTutorial)
        {
            return;
        }
        if (isLocked)
        {
            if (!Game.Input.JoystickControl)
            {
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
            }
            return;
        }
        if (BlockInputDueToRifle())
        {
            return;
        }
        bool joystick = Game.Input.JoystickControl;
        bool photomodePressed = Game.Input.Photomode.GetButtonDown();
        bool leftStickPressed = Game.Input.LeftStickButton.GetButton();
        bool isPressed = photomodePressed;
        // On a joystick, the photo-mode button counts only while the left stick button is not
        // held.
        if (joystick)
        {
            isPressed = (photomodePressed && !leftStickPressed);
        }
        if (!CameraEnabled && !GUIGenericWindow.AnyWindowActive && !CookSchoolManager.Active && isPressed)
        {
            int frameCount = Time.frameCount;
            // Toggles are debounced. If the last switch was frame 100, presses are ignored until
            // frame 105. The same counter covers both opening and closing.
            int nextAllowedFrame = this.lastSwitch + 5;
            if (frameCount < nextAllowedFrame)
            {
                return;
            }
            this.lastSwitch = Time.frameCount;
            // 如果可以打开，则开启相机
            if (this.CanBeOpened)
            {
                this.ToggleCamera(true, true);
            }
            return;
        }
        else
        {
            if (this.CameraEnabled && (Game.Input.Photomode.GetButtonDown(false, "") || Game.Input.RightClick.GetButtonDown(false, "") || Game.Input.UICancel.GetButtonDown(false, "")))
            {
                int frameCount = Time.frameCount;
                int nextAllowedFrame = this.lastSwitch + 5;
                if (frameCount < nextAllowedFrame)
                {
                    return;
                }
                this.lastSwitch = Time.frameCount;
                // A close is carried out only when CanBeOpened reports false.
                if (!this.CanBeOpened)
                {
                    this.ToggleCamera(false, this.OpenByKeyShortcut);
                }
                return;
            }
        }

        if (CameraEnabled)
        {
            bool isCollide2 = false;
            if (GUIKitchen.Me.photoMode.RequireCursor)
            {
                // In cursor mode, pressing the left button over UI lets the view move only if a
                // ray on the GUI layer hits an object with a Canvas. A press outside the UI always
                // allows it, and releasing the button stops it.
                if (Game.Input.LeftClick.GetButtonDown())
                {
                    RaycastHit[] hits = Physics.RaycastAll(Camera.main.ScreenPointToRay(Input.mousePosition), float.MaxValue, _guiLayer);
                    bool hitCanvas = false;
                    foreach (RaycastHit raycastHit in hits)
                    {
                        if (raycastHit.transform.HasComponent<Canvas>())
                        {
                            hitCanvas = true;
                            break;
                        }
                    }
                    bool pointerOverUI = UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject();
                    this.CanMove = (pointerOverUI ? hitCanvas : true);
                }
                else if (Game.Input.LeftClick.GetButtonUp())
                {
                    this.CanMove = false;
                }
            }
            if ((Game.Input.JoystickControl && (Singleton<GameManager>.Me.GameState.HasFlag(GameState.Baking) || Singleton<PhotoModeEffects>.Me.HideUI)) || CanMove)
            {
                // Raw look input is rotated by the camera's local rotation, then added to yaw and
                // pitch in degrees. Pitch is clamped to ±90 so the view cannot flip, and yaw about
                // up is applied before pitch about left.
                Vector3 look = new Vector3(Game.Input.CameraHorizontal.GetAxisRaw(), Game.Input.CameraVertical.GetAxisRaw(), 0f);
                look = this.cameraCopy.transform.localRotation * look;
                this.rotationX += look.x;
                this.rotationY += look.y;
                this.rotationY = Mathf.Clamp(this.rotationY, -90f, 90f);
                base.transform.localRotation = Quaternion.AngleAxis(this.rotationX, Vector3.up);
                base.transform.localRotation *= Quaternion.AngleAxis(this.rotationY, Vector3.left);
            }
            if (GUIKitchen.Me.photoMode.RequireCursor)
            {
                Game.KitchenServices.KitchenInput.SetCursor(false, !this.CanMove);
            }
            else
            {
                Game.KitchenServices.KitchenInput.SetCursor(true, false);
            }
            // The pose from before this frame's move is kept so a collision can slide from it or
            // return to it.
            Vector3 position = base.transform.position;
            Quaternion rotation = base.transform.rotation;
            float forwardInput = 0f;
            float sideInput = 0f;
            float verticalInput = 0f;
            // Movement input is read only under keyboard control, during baking, or while the UI
            // is hidden. Otherwise all three inputs stay zero and momentum decays.
            if (Game.Input.KeyboardControl || Singleton<GameManager>.Me.GameState.HasFlag(GameState.Baking) || Singleton<PhotoModeEffects>.Me.HideUI)
            {
                forwardInput = Game.Input.MoveVertical.GetAxisRaw();
                sideInput = Game.Input.MoveHorizontal.GetAxisRaw();
                bool joystickControl = Game.Input.JoystickControl;
                bool walkRunPressed = Game.Input.WalkRun.GetButton();
                bool crouchPressed = Game.Input.Crouch.GetButton();
                bool rightShoulderPressed = Game.Input.RightShoulderButton.GetButton();
                bool leftShoulderPressed = Game.Input.LeftShoulderButton.GetButton();
                // Joystick shoulders or keyboard WalkRun/Crouch move the rig up or down. If both
                // are held, up wins.
                bool moveUp = joystickControl ? rightShoulderPressed : walkRunPressed;
                bool moveDown = joystickControl ? leftShoulderPressed : crouchPressed;
                if (moveUp)
                {
                    verticalInput = 1f;
                }
                else if (moveDown)
                {
                    verticalInput = -1f;
                }
            }
            if (forwardInput != 0f || sideInput != 0f || verticalInput != 0f)
            {
                // Momentum grows at twice the strongest input per unscaled second and stays within
                // 0..1. Full input reaches 1 in 0.5 s, and with no input it drains at 3 per
                // second. Unscaled time keeps this running regardless of Time.timeScale.
                this.momentum += Mathf.Max(new float[]
                {
                    Mathf.Abs(forwardInput),
                    Mathf.Abs(sideInput),
                    Mathf.Abs(verticalInput)
                }) * Time.unscaledDeltaTime * 2f;
                if (this.momentum > 1f)
                {
                    this.momentum = 1f;
                }
                else if (this.momentum < 0f)
                {
                    this.momentum = 0f;
                }
            }
            else
            {
                this.momentum -= Time.unscaledDeltaTime * 3f;
                if (this.momentum < 0f)
                {
                    this.momentum = 0f;
                }
            }
            // The direction is normalized, so diagonal movement is no faster. With speed 10,
            // momentum 1 and a delta of 0.02 s, the rig moves 0.2 units.
            Vector3 moveDelta = ((this.cameraCopy.transform.forward * forwardInput + this.cameraCopy.transform.right * sideInput + Vector3.up * verticalInput).normalized * this.normalMoveSpeed * this.momentum * Time.unscaledDeltaTime);
            
            base.transform.position += moveDelta;

            // 下面这段代码主要是用来确保相机在移动时不会穿过墙体等碰撞体，并且在发生碰撞时能够自动调整位置以避免穿透现象。
            bool moved = false;
            // The rig counts as moved when it differs from where it ended last frame. Only then
            // are the bound boxes tested, and only then is LockUI cleared.
            if (Vector3.Distance(this.lastPos, base.transform.position) > 0f)
            {
                
                isCollide2 = true;
                moved = true;
            }
            bool collided = false;
            bool multipleCollisions = false;
            Vector3 collisionNormal = Vector3.zero;
            if (isCollide2)
            {
                // moved 为 true，表示相机在此帧的确发生了移动。
                if (moved)
                {
                    // 循环遍历每个边界碰撞体bounds，并进一步计算出该碰撞体的大小和中心点位置。
                    foreach (BoxCollider boxCollider in this.bounds)
                    {
                        // 查看存在的边界碰撞体是否为null
                        if (boxCollider != null)
                        {
                            Vector3 size = boxCollider.size;
                            // 缩放。由于碰撞体可能有不同的缩放，这行代码确保了计算得到的相机能够正确地适应缩放后的碰撞体。
                            size.Scale(boxCollider.transform.lossyScale);
                            // Tests each bound box in world space: center is scaled, rotated and offset by
                            // the transform, half extents use the lossy-scaled size, so a size of
                            // 2 with scale 3 gives half extents of 3.
                            foreach (Collider collider in Physics.OverlapBox(boxCollider.transform.TransformPoint(boxCollider.center), size / 2f, boxCollider.transform.rotation))
                            {
                                // 如果有碰撞行为
                                if (collider == this.mySphereColl)
                                {
                                    // A second box that contains the sphere marks multiple
                                    // collisions. Normals from all containing boxes are summed.
                                    if (collided)
                                    {
                                        multipleCollisions = true;
                                    }
                                    PhotoModeCollider photoModeCollider;
                                    if (this.customColliders.TryGetValue(boxCollider, out photoModeCollider))
                                    {
                                        // 添加碰撞体的法线轴
                                        collisionNormal += photoModeCollider.GetCustomNormalAxis();
                                    }
                                    else
                                    {
                                        collisionNormal += boxCollider.transform.up;
                                    }
                                    collided = true;
                                }
                            }
                        }
                        
                    }
                }
                Singleton<PhotoModeEffects>.Me.LockUI = false;
            }
            else if (!Singleton<PhotoModeEffects>.Me.LockUI && Singleton<PhotoModeEffects>.Me.HideUI)
            {
                if (GUIKitchen.Me.photoMode.RequireCursor)
                {
                    Game.KitchenServices.KitchenInput.SetCursor(false, true);
                }
                else
                {
                    Game.KitchenServices.KitchenInput.SetCursor(true, false);
                }
            }

            if (collided)
            {
                // For a single hit, the frame's movement is projected onto the plane of the normal
                // and scaled by slideMult. For example, a move of (1,0,-1) against a normal of
                // (0,0,1) gives (1,0,0), and a slideMult of 0.5 gives (0.5,0,0) from the start
                // pose. With several hits, the rig returns to the start pose.
                Vector3 slide = Vector3.ProjectOnPlane(base.transform.position - position, collisionNormal.normalized);
                if (!multipleCollisions)
                {
                    base.transform.position = position + slide * this.slideMult;
                }
                else
                {
                    base.transform.position = position;
                }
            }
            this.lastPos = base.transform.position;
        }
    }

    private bool BlockInputDueToRifle()
    {
        // Input is blocked only in the Shelter state, while the current weapon is a Rifle that is
        // zooming, zooming in or zooming out. A missing service, manager or weapon leaves input
        // unblocked.
        if (Singleton<GameManager>.Me.GameState.HasFlag(GameState.Shelter))
        {
            Rifle rifle = Game.CurrentShelterGameService?.WeaponManager?.CurrentWeapon as Rifle;
            if (rifle != null && (rifle.CurrentState == Rifle.State.Zooming || rifle.CurrentState == Rifle.State.ZoomingIn || rifle.CurrentState == Rifle.State.ZoomingOut))
            {
                return true;
            }
        }
        return false;
    }

    // 打开相机
    public void OpenCamera()
    {
        // A programmatic open that obeys the same CanBeOpened checks, and is not marked as a
        // shortcut open.
        if (CanBeOpened)
        {
            ToggleCamera(true, false);
        }
    }

    // 关闭相机
    public void CloseCamera()
    {
        // Requests a close without checking CanBeOpened. It is still ignored while a context mode
        // is current.
        ToggleCamera(false, false);
    }

    public float cameraSensitivity = 90f;

    public float climbSpeed = 4f;

    public float normalMoveSpeed = 10f;

    private bool active;

    public bool isLocked;

    /// <summary>
    /// Speed factor from 0 to 1, which Update multiplies into the move speed.
    /// </summary>
    public float momentum;
    
    /// <summary>
    /// Fraction of the projected movement kept when sliding along a single box.
    /// </summary>
    public float slideMult;

    /// <summary>
    /// Accumulated yaw and pitch in degrees. Pitch stays within ±90.
    /// </summary>
    private float rotationX;

    private float rotationY;

    private Vector3 lastPos;

    /// <summary>
    /// Written by TurnOn and read by RevertCameraTransform.
    /// </summary>
    public Transform cameraParentBackup;

    public Vector3 cameraPositionBackup;

    public Quaternion cameraRotationBackup;

    /// <summary>
    /// Holds the GameObject of Camera.main that TurnOn reparented under this rig.
    /// </summary>
    private GameObject cameraCopy;
    
    public List<BoxCollider> bounds;

    private Dictionary<BoxCollider, PhotoModeCollider> customColliders;

    [SerializeField]
    private LayerMask _guiLayer;

    [SerializeField]
    private GameObject[] objectsToHideDuringPhotomode;

    [SerializeField]
    private SphereCollider mySphereColl;

    // 上一次开关的帧Id
    private int lastSwitch;
}
