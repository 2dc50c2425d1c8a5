/*
 * Base world-space marker that floats over a transform. Each frame it handles a click on the
 * hovered marker, can follow its parent, spins its rotating part, faces the camera, scales with
 * distance, and enables its button and menu only within interaction range. ShowOver places the
 * marker and closes its menu. PointerEnter and PointerExit set a static hovered marker shared by
 * all markers, which Update reads to detect clicks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class EGUIMarker : MonoBehaviour
{
    [SerializeField]
    protected Transform rotatingPart;

    [SerializeField]
    protected Button button;

    [SerializeField]
    protected GameObject menu;

    public bool rotate = true;

    public bool lookAtCamera = true;

    public float rotationAnglesPerSecond = 90f;

    protected Transform parent;

    protected Vector3 offset;

    public const float DistanceOfInteractability = 3f;

    protected float minScale = 0.1f;

    protected float maxScale = 1f;

    private Vector3 originalScale = Vector3.one;

    public bool followParent;

    private float timeOfSpawn;

    private static EGUIMarker currentlyHoveredMarker;

    public virtual void Start()
    {
        timeOfSpawn = Time.time;
        originalScale = base.transform.localScale;
    }

    public void ShowOver(Transform t, Vector3 offset)
    {
        parent = t;
        this.offset = offset;
        base.transform.position = parent.position + offset;
        if (menu != null)
        {
            menu.SetActive(value: false);
        }
    }

    protected virtual void Update()
    {
        // Clicks are ignored for the first second after Start. The hovered reference is cleared
        // before Click so one press is not handled twice, and the rest of Update is skipped that
        // frame.
        if (Input.GetKeyDown(KeyCode.Mouse0) && currentlyHoveredMarker == this && timeOfSpawn + 1f < Time.time)
        {
            currentlyHoveredMarker = null;
            Click();
            return;
        }
        if (followParent && parent != null)
        {
            base.transform.position = parent.position + offset;
        }
        float magnitude = (base.transform.position - Camera.main.transform.position).magnitude;
        if (rotate)
        {
            Vector3 eulerAngles = rotatingPart.localRotation.eulerAngles;
            eulerAngles.y += rotationAnglesPerSecond * Time.deltaTime;
            rotatingPart.localRotation = Quaternion.Euler(eulerAngles);
        }
        if (lookAtCamera)
        {
            base.transform.LookAt(Camera.main.transform);
            // LookAt aims the forward axis at the camera; the extra 180° turn flips it to point
            // away, as world-space UI expects.
            base.transform.rotation *= Quaternion.Euler(0f, 180f, 0f);
        }
        // Example: 4 units away gives sqrt(4) × 0.4 = 0.8. At 9 units the result is 1.2, which is
        // clamped to maxScale 1.
        float scale = Mathf.Clamp(Mathf.Sqrt(magnitude) * 0.4f, minScale, maxScale);
        base.transform.localScale = originalScale * scale;
        bool isNear = magnitude < DistanceOfInteractability;
        if (button != null)
        {
            button.interactable = isNear;
        }
        if (menu != null)
        {
            // Leaving the range closes an open menu; coming back does not reopen it.
            menu.SetActive(menu.activeSelf && isNear);
        }
    }

    public virtual void Remove()
    {
        if (this != null && base.gameObject != null)
        {
            // DestroyImmediate removes the object within this call rather than at the end of the
            // frame.
            UnityEngine.Object.DestroyImmediate(base.gameObject);
        }
    }

    public virtual void Click()
    {
        if (menu != null)
        {
            menu.SetActive(!menu.activeSelf);
        }
    }

    public static string SecondsToTimeString(float passedTime)
    {
        // The sign is dropped and hours are not shown: 75 s and -75 s both give 1:15, and 3725 s
        // gives 2:05.
        TimeSpan timeSpan = TimeSpan.FromSeconds(Mathf.Abs(passedTime));
        return $"{timeSpan.Minutes}:{timeSpan.Seconds.ToString("D2")}";
    }

    public virtual void PointerEnter()
    {
        currentlyHoveredMarker = this;
    }

    public virtual void PointerExit()
    {
        currentlyHoveredMarker = null;
    }
}
