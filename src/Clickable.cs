/*
 * Turns a scene object into something the player can point at and click, and draws or hides
 * outlines around its renderers. Hover calls go through OnHover and ShowOutline into Outline,
 * which picks renderers by the configured mode and then either adds and removes cakeslice Outline
 * components or toggles the renderer objects on and off. A delayed hide runs as a stored
 * coroutine, and every new show call cancels it first. The file also finds nearby movables that
 * can be range-selected together, and drives a hover window for an optional CustomHoverTarget
 * through the shouldDisplayOnHover flag and the DisplayOnHover coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using cakeslice;
using DarkTonic.MasterAudio;
using LanleTix;

public class Clickable : MonoBehaviour, IClickable
{
    [Header("Clickable")]
    public int UniqueTutorialId = 0;
    protected Collider collider;
    /// <summary>
    /// Caches the collider that ClickAllowed works through. Subclasses that override this must call
    /// base, or ClickAllowed will always read false and its setter will do nothing.
    /// </summary>
    public virtual void Awake()
    {
        collider = GetComponent<Collider>();
        hc = GetComponent<HintorialClickable>();
    }
    public virtual bool CanBeClicked { get; set; } = true;

    [HideInInspector] public HintorialClickable hc;
    /// <summary>
    /// Clicking is gated by the collider's enabled state. Without a collider, reads return false
    /// and writes are ignored.
    /// </summary>
    public virtual bool ClickAllowed
    {
        get
        {
            return collider != null ? collider.enabled : false;
        }
        set
        {
            if (collider != null)
            {
                // Only one level of history is kept. If the collider is enabled and ClickAllowed
                // is set false twice, prevClickAllowed ends up false, so RestoreClickAllowed
                // leaves clicking off.
                prevClickAllowed = collider.enabled;
                collider.enabled = value;
            }
        }
    }

    public virtual bool RaycastDisabled
    {
        get { return false; }
    }

    bool prevClickAllowed;

    /// <summary>
    /// Set by the last renderer that Outline processed, so with several renderers it shows the
    /// outcome for that last one.
    /// </summary>
    bool outlined = false;
    
    protected enum OutlineMode
    {
        Hover,
        Interact
    }
    /// <summary>
    /// When set for a mode, Outline does not add Outline components for that mode. It calls
    /// SetActive on each chosen renderer's GameObject instead.
    /// </summary>
    public bool onOffOutlineHover = false;
    public bool onOffOutlineInteract = false;
    /// <summary>
    /// Chooses which renderers Outline uses: the object's own child renderers, the matching custom
    /// list, both, one minus the other, or none.
    /// </summary>
    public enum OutlineRenderersMode
    {
        All, ChildOnly, CustomOnly, ChildsNotCustom, CustomNotChilds, None
    }

    public OutlineRenderersMode outlineHoverMode = OutlineRenderersMode.All;
    public OutlineRenderersMode outlineInteractMode = OutlineRenderersMode.All;
    /// <summary>
    /// Used for Hover mode. customInteractOutline is used for Interact mode. Destroyed entries are
    /// pruned on every Outline call.
    /// </summary>
    public List<Renderer> customOutline = new List<Renderer>();
    public List<Renderer> customInteractOutline = new List<Renderer>();

    public virtual void InteractOutline(bool active)
    {
        Outline(active, OutlineMode.Interact);
    }

    protected void Outline(bool shouldBeEnabled, OutlineMode mode)
    {
        // Unity's overloaded null check also matches destroyed renderers, so stale references are
        // dropped before any list is built.
        customOutline.RemoveAll((Renderer outline) => { return outline == null; });
        customInteractOutline.RemoveAll((Renderer outline) => { return outline == null; });

        bool onOffOutline = mode == OutlineMode.Hover ? onOffOutlineHover : onOffOutlineInteract;

        // When both custom lists are empty and outlineHoverMode is CustomOnly, both Hover and
        // Interact resolve to None and the method returns without touching anything.
        Clickable.OutlineRenderersMode specifiedOutlineRenderersMode = customOutline.Count == 0 && customInteractOutline.Count == 0 && outlineHoverMode == OutlineRenderersMode.CustomOnly ?
            OutlineRenderersMode.None :
            mode == OutlineMode.Hover ? outlineHoverMode : outlineInteractMode;

        List<Renderer> customOutl = mode == OutlineMode.Hover ? customOutline : customInteractOutline;

        List<Renderer> renderers = null;

        switch (specifiedOutlineRenderersMode)
        {
            case OutlineRenderersMode.All:
                // Particle renderers are always left out of the child-based modes.
                renderers = MovableBackup.GetComponentsInChildern<Renderer>(this.gameObject);
                renderers.RemoveAll((Renderer renderer) => { return renderer is ParticleSystemRenderer; });
                renderers.AddRange(customOutl);
                // Removes the duplicates that appear when a custom renderer is also a child.
                renderers = renderers.Distinct().ToList();
                break;
            case OutlineRenderersMode.ChildOnly:
                renderers = MovableBackup.GetComponentsInChildern<Renderer>(this.gameObject);
                renderers.RemoveAll((Renderer renderer) => { return renderer is ParticleSystemRenderer; });
                break;
            case OutlineRenderersMode.ChildsNotCustom:
                renderers = MovableBackup.GetComponentsInChildern<Renderer>(this.gameObject);
                renderers.RemoveAll((Renderer renderer) => { return renderer is ParticleSystemRenderer; });
                foreach (var rend in customOutl)
                {
                    renderers.Remove(rend);
                }
                break;
            // Unlike the child modes, particle renderers are not filtered here. They are only
            // removed if they are also children.
            case OutlineRenderersMode.CustomNotChilds:
                renderers = new List<Renderer>(customOutl);
                foreach (var childRend in MovableBackup.GetComponentsInChildern<Renderer>(this.gameObject))
                {
                    renderers.Remove(childRend);
                }
                break;
            case OutlineRenderersMode.CustomOnly:
                // This is the custom list itself, not a copy, so the IgnoreOutline filter below
                // removes entries from the serialized field permanently.
                renderers = customOutl;
                break;

            case OutlineRenderersMode.None:
                return;
        }

        renderers.RemoveAll((Renderer renderer) => { return renderer.GetComponent<IgnoreOutline>() != null; });
        
        var meshes = new List<GameObject>();

        foreach (Renderer renderer in renderers)
        {
            if (renderer != null)
            {
                // A renderer with any null shared material is skipped entirely.
                if (renderer.sharedMaterials.All(x => x != null))
                {
                    meshes.Add(renderer.gameObject);
                }
            }
        }

        if (meshes != null)
        {
            foreach (GameObject mesh in meshes)
            {
                if (mesh == null) continue;

                // On/off mode only activates or deactivates the object and never adds or removes
                // Outline components.
                if (onOffOutline == true)
                {
                    mesh.SetActive(shouldBeEnabled);
                    continue;
                }
                var outlines = mesh.GetComponents<Outline>().ToList();
                if (shouldBeEnabled) // Outline on
                {
                    // Adds a component only when none exists, so calling again with a different
                    // OutlineID does not recolour an existing outline.
                    if (outlines == null || outlines.Count == 0)
                    {
                        mesh.AddComponent<Outline>().color = OutlineID;
                        // The alpha cutoff is pushed to the main camera's OutlineEffect every time
                        // a new outline is added.
                        OutlineEffect outlineEffect = Camera.main.GetComponent<OutlineEffect>();
                        if (outlineEffect != null)
                            outlineEffect.alphaCutoff = OutlineAlphaCutoff;
                        outlined = true;
                    }
                }
                else // Outline off
                {
                    if (outlines != null)
                    {
                        for (int i = outlines.Count - 1; i >= 0; i--)
                        {
                            Outline outline = outlines[i];
                            outlines.Remove(outlines[i]);
                            // DestroyImmediate removes the components within the same frame, so a
                            // show call later in that frame sees no outline and adds a fresh one.
                            DestroyImmediate(outline);
                        }
                        outlined = false;
                    }
                }
            }
        }
    }

    public bool IsOutlined()
    {
        return outlined;
    }

    /// <summary>
    /// Reverts to the collider state recorded by the last ClickAllowed write.
    /// </summary>
    public void RestoreClickAllowed()
    {
        ClickAllowed = prevClickAllowed;
    }

    private bool isHovered;

    public bool IsHovered
    {
        // Reports false while the game is paused, and in Pizza or Baking state while the phone is
        // hidden. In all other cases it returns the stored flag that ShowOutline writes.
        get
        {
            if (GameManager.Paused)
            {
                return false;
            }
            if (GameManager.Me != null && Baking.GUI.PhoneUI.PhoneController.Me != null)
            {
                if (GameManager.Me.GameState == GameState.Pizza || GameManager.Me.GameState == GameState.Baking)
                {
                    // Disable pizza phone click at phone screen off
                    if(Baking.GUI.PhoneUI.PhoneController.Me.State == Baking.GUI.PhoneUI.PhoneController.PhoneState.Hidden)
                    {
                        return false;
                    }
                }
            }
            return isHovered;
        }
        private set
        {
            isHovered = value;
        }
    }

    public bool IsAttachedToMovableInHand
    {
        // True only when this object is an IMovable whose AttachedMovable is the player's active
        // movable.
        get
        {
            var thisMovable = this as IMovable;
            return thisMovable is not null
                && thisMovable.AttachedMovable is not null
                && thisMovable.AttachedMovable == Player.Me.ActiveMovable;
        }
    }
    public virtual void OnLeftClick() { }
    public virtual void OnRightClick() { }
    public virtual bool OnLeftHold() { return false; }
    public virtual bool OnRightHold() { return false; }
    public virtual void OnHover(bool over, bool beforeClick, bool LookForRange = true)
    {
        // If the current hand mode is in the block list, the outline is cleared and the method
        // returns early, so CustomHoverTarget is not updated on that call.
        if (OnWhichHandModeShouldBlockOutline != null)
        {
            foreach (CustomOutlineManager.Mode mode in OnWhichHandModeShouldBlockOutline)
            {
                if(mode == CustomOutlineManager.Me.CurrentMode)
                {
                    ShowOutline(false, false);
                    return;
                }    
            }
        }
        ShowOutline(over, beforeClick);
        if(CustomHoverTarget != null)
        {
            if (over)
            {
                CustomHoverTarget.shouldDisplayOnHover = true;
                // Every hover-in starts another DisplayOnHover on the shared coroutine runner. All
                // the running copies end together once the flag is cleared.
                Game.Coroutines.StartCoroutine(CustomHoverTarget.DisplayOnHover(0));
            }
            else
            {
                CustomHoverTarget.shouldDisplayOnHover = false;
            }
        }
    }

    public int OutlineID = 0;
    public List<CustomOutlineManager.Mode> OnWhichHandModeShouldBlockOutline;
    
    public virtual void ShowOutline(bool over, bool beforeClick = false)
    {
        StopOutlineCoroutine();
        // The outline is only rebuilt when the hover state changes. For example, repeated
        // OnHover(true) calls redraw once.
        if ((IsHovered == false && over) || (IsHovered && over == false))
        {
            Outline(over, OutlineMode.Hover);
        }
        IsHovered = over;
    }

    public void HideOutline()
    {
        Outline(false, OutlineMode.Hover);
    }

    /// <summary>
    /// Unlike ShowOutline, this ignores the hover state and always applies the change.
    /// </summary>
    public void ShowTutorialOutline(bool over)
    {
        StopOutlineCoroutine();
        Outline(over, OutlineMode.Hover);
    }

    public void ShowRedOutline()
    {
        StopOutlineCoroutine();
        // Uses colour index 1 through ShowCustomOutline.
        ShowCustomOutline(true, 1);
    }

    public float OutlineAlphaCutoff;

    public void HideOutlineAfterTime(float time)
    {
        // Only the latest handle is stored. An earlier timer started here can no longer be
        // cancelled by StopOutlineCoroutine.
        outlineCoroutine = StartCoroutine(HideOutlineAfterTimeCoroutine(time));
    }

    protected void StopOutlineCoroutine()
    {
        if (outlineCoroutine != null)
        {
            StopCoroutine(outlineCoroutine);
            outlineCoroutine = null;
        }
    }

    private IEnumerator HideOutlineAfterTimeCoroutine(float time)
    {
        yield return new WaitForSeconds(time);
        HideOutline();
    }

    public void ShowCustomOutline(bool over, int colorID)
    {
        int backupOutlineID = this.OutlineID;
        // Outline reads OutlineID when it adds components, so the ID is swapped for this one call
        // and then restored. The restore only affects outlines added later.
        this.OutlineID = colorID;
        Outline(over, OutlineMode.Hover);
        this.OutlineID = backupOutlineID;
    }
    private Coroutine outlineCoroutine = null;

    public virtual bool OnScroll(bool next)
    {
        return false;
    }
    /// <summary>
    /// Gets IMovables in range.
    /// </summary>
    public List<IMovable> GetMovablesInRange(IMovable movable, float range, bool allTypes = false, bool includeSelf = false, System.Type[] ownersToIgnore = null)
    {
        // The sphere is centred on the movable passed in, not on this object, and only hits the
        // group pick-up layer.
        var thisPos = movable.gameObject.transform.position;
        var layerMask = ActionsManager.Me.groupPickUpLayer;
        Collider[] hitColliders = Physics.OverlapSphere(thisPos, range, (int)layerMask);
        List<IMovable> movables = new List<IMovable>();

        foreach (var item in hitColliders)
        {
            var rangeMovable = MovableBackup.TryGetComponent<IMovable>(item.gameObject);
            if (rangeMovable != null && !movables.Contains(rangeMovable))
            {
                if (rangeMovable is IRangeMultiSelectable rmsel)
                {
                    // With allTypes, only the state check with no arguments applies. Otherwise the
                    // candidate must pass both the type check and the state check against the
                    // given movable.
                    if ((allTypes && rmsel.CanRangeMultiSelectStateWise()) || (rmsel.CanRangeMultiSelectTypeWise(movable) && rmsel.CanRangeMultiSelectStateWise(movable)))
                    {
                        movables.Add(rangeMovable);
                    }
                }
            }
        }

        movables.RemoveAll((x) =>
        {
            if (x != null)
            {
                // A candidate is dropped when its owner differs from movable's owner, unless its
                // owner's type is in ownersToIgnore. It is also dropped when its UniqueId matches
                // and includeSelf is false. Example: movable owned by A, candidate owned by B, and
                // B's type listed in ownersToIgnore: the candidate is kept.
                return (x.Owner != null && ownersToIgnore != null ? !ownersToIgnore.Any((System.Type type) => { return x.Owner.GetType() == type; }) && x.Owner != movable.Owner : x.Owner != movable.Owner) || (movable.UniqueId == x.UniqueId && !includeSelf);
            } 
            else 
            { 
                return true; 
            }
        });

        return movables;
    }

    protected virtual void sendInfoToHoverWindow()
    {
        if (CustomHoverTarget != null)
        {
            CS.GUI.GUIKitchen.Me.hoverWindow.Show(CustomHoverTarget);
        }
    }

    /// <summary>
    /// Falls back to hiding this object's own entry when no custom target is set.
    /// </summary>
    protected virtual void hideHoverWindow()
    {
        if (CustomHoverTarget != null)
        {
            CS.GUI.GUIKitchen.Me.hoverWindow.Hide(CustomHoverTarget);
        }
        else
        {
            CS.GUI.GUIKitchen.Me.hoverWindow.Hide(this);
        }
    }

    public Clickable CustomHoverTarget 
    { 
        get { return customHoverTarget; } 
    }

    [SerializeField] 
    protected Clickable customHoverTarget;

    public bool shouldDisplayOnHover;

    /// <summary>
    /// Runs until shouldDisplayOnHover is cleared. It shows the window once after more than delay
    /// seconds of frame time have passed, and hides it when the loop ends. With delay 0.5 at 60
    /// fps, the window appears on about frame 31.
    /// </summary>
    public IEnumerator DisplayOnHover(float delay = 0f)
    {
        float timePassed = 0f;
        bool displayedAlready = false;
        while (shouldDisplayOnHover == true)
        {
            if (!displayedAlready)
            {
                timePassed += Time.deltaTime;
                if (timePassed > delay)
                {
                    sendInfoToHoverWindow();
                    displayedAlready = true;
                }
            }
            yield return null;
        }
        hideHoverWindow();
    }
}
