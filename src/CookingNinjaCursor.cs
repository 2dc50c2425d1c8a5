/*
 * Virtual slicing cursor for the cooking ninja minigame. Each frame it takes a screen position,
 * from the mouse or from a joystick-driven point clamped to the screen, and maps it to a world
 * point at a fixed distance in front of the camera. It then casts a ray from last frame's point to
 * this frame's point and slices each sliceable object hit along that segment. The visible cursor
 * sits at an offset depth and is scaled so its on-screen size stays the same.
 */
using UnityEngine;
using CS.GUI;

public class CookingNinjaCursor : MonoBehaviour
{
    [SerializeField] private GameObject trail;

    private bool cursorEnabled = true;
    /// <summary>
    /// Fixed buffer: at most 10 hits are handled per frame, and any further hits are dropped.
    /// </summary>
    private readonly RaycastHit[] hits = new RaycastHit[10];
    private Camera fpsCamera;
    private Configuration.CookingNinjaConfigurationNode.CookingNinjaMinigameSettings minigameSettings;
    private Vector2 virtualCursorPosition;
    private Vector3 defaultScale;

    private void Awake()
    {
        fpsCamera = Camera.main;
        minigameSettings = Game.Configurations.Common.CookingNinja.MinigameSettings;
        defaultScale = transform.localScale;
        trail.SetActive(false);
    }

    public void SetEnabled(bool enabled)
    {
        cursorEnabled = enabled;
        gameObject.SetActive(enabled);
        // The cursor is re-centred whenever it is enabled or disabled, so joystick control starts
        // from the middle of the screen.
        virtualCursorPosition = new Vector2(Screen.width / 2f, Screen.height / 2f);
        transform.forward = fpsCamera.transform.forward;
    }

    private void Update()
    {
        if (!cursorEnabled)
        {
            return;
        }

        // The previous point is computed before the position updates, so the ray covers only this
        // frame's movement.
        Vector3 prevFramePosition = fpsCamera.ScreenToWorldPoint(new Vector3(virtualCursorPosition.x, virtualCursorPosition.y, minigameSettings.CameraForwardOffset));
        UpdateVirtualCursorPosition();
        Vector3 currFramePosition = fpsCamera.ScreenToWorldPoint(new Vector3(virtualCursorPosition.x, virtualCursorPosition.y, minigameSettings.CameraForwardOffset));

        HandleSlicing(currFramePosition, prevFramePosition);
    }

    private void HandleSlicing(Vector3 currFramePosition, Vector3 prevFramePosition)
    {
        var direction = (currFramePosition - prevFramePosition);

        transform.position = fpsCamera.ScreenToWorldPoint(new Vector3(virtualCursorPosition.x, virtualCursorPosition.y, minigameSettings.CameraForwardOffset + minigameSettings.CursorXOffset));
        // The factor equals (forward + XOffset) / forward, which is proportional to the cursor's
        // depth and keeps its apparent size constant under perspective. With a forward offset of 2
        // and an XOffset of -0.5, the depth is 1.5 and the scale is 0.75.
        transform.localScale = defaultScale * (1 - ((-minigameSettings.CursorXOffset) / minigameSettings.CameraForwardOffset));

        trail.SetActive(true);
        // The cast includes trigger colliders. When the cursor has not moved, the ray has zero
        // length and so finds nothing.
        var hitCount = Physics.RaycastNonAlloc(prevFramePosition, direction.normalized, hits, Vector3.Distance(prevFramePosition, currFramePosition), minigameSettings.CuttableObjectsLayerMask, QueryTriggerInteraction.Collide);

        for (int i = 0; i < hitCount; i++)
        {
            var hitGameObject = hits[i].collider.gameObject;
            var sliceableComponent = hitGameObject.GetComponent<INinjaSliceable> ();
            if (sliceableComponent != null)
            {
                sliceableComponent.Slice(direction, minigameSettings.ImpactForceMagnitude, minigameSettings.OverwriteVelocityOnImpact);
            }
        }
    }

    private void UpdateVirtualCursorPosition()
    {
        if (Game.Input.JoystickControl)
        {
            Vector2 cursorDirection = new Vector2(Game.Input.StrategyHorizontal.GetAxis(false), Game.Input.StrategyVertical.GetAxis(false));
            // Sensitivity is in pixels per second at full axis deflection. At 800 and a 0.016 s
            // frame, the cursor moves about 12.8 px.
            virtualCursorPosition += minigameSettings.ControllerSensitivityMultiplier * Time.deltaTime * cursorDirection;

            virtualCursorPosition.x = Mathf.Clamp(virtualCursorPosition.x, 0, Screen.width);
            virtualCursorPosition.y = Mathf.Clamp(virtualCursorPosition.y, 0, Screen.height);
        }
        else
        {
            virtualCursorPosition = Input.mousePosition;
        }
    }
}
