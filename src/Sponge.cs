/*
 * Lets a held sponge enter cleaning and wipe paint off surfaces. While the sponge is held, Update
 * casts a ray from the screen centre to find a cleanable surface and, on the cleaning button,
 * starts the context action. While that action is active, the sponge casts down onto paint layers,
 * paints with the clear brush and accumulates a full-clean value from how far it moves over one
 * object. Both raycasts write the shared _hit field, which FullCleanOnStandUnderSponge reads
 * later.
 */
using LanleTix;
using DarkTonic.MasterAudio;
using UnityEngine;

public class Sponge : MovableTool
{
    RaycastHit _hit,_hit2;
    [Header("Sponge")]
    public int LayerMask;
    public LayerMask lm;
    public MovableTool mt;
    public ParticleSystem CleanParticle;
    [SerializeField]
    private BrushData clearBrushData;
    public bool InHand = false;
    public bool IsCleanContextAvailable { get; private set; }
    public ContextObjectData _context;
    public ProductGroup productGroup;
    public float FullCleanValue;
    public float CleanRange=0.1f;
    public float TargetValueToFullClean = 1f;
    public float SpongeContextRange = 0.3f;
    GameObject lastCleaned;
    Vector3 lastHitPoint;
    public override void Awake()
    {
        base.Awake();
        Game.SaveLoadManager.RegisterToSave(this);
    }

    [ContextMenu("Get Mask")]
    private void Refresh()
    {
        Debug.Log(lm.value);
    }
    public override void OnLeftClick()
    {
        // The base click only runs when the player is not already holding a sponge. The pick-up
        // check then runs with whatever the base click left in the player's hand.
        if (!(Player.Me.ActiveMovable is Sponge))
        {
            base.OnLeftClick();
        }
        if(Player.Me.ActiveMovable==null && Player.Me.HasAbilityForSchool(PlayerActionAbility.PickUpTools))
        {
            ActionsManager.Me.Pick(GetComponent<MovableTool>());
        }
    }

    public override void OnHover(bool over, bool beforeClick, bool LookForRange = true)
    {
        base.OnHover(over, beforeClick, LookForRange);
        if (mt == null)
        {
            mt = GetComponent<MovableTool>();
        }

        if(mt == null)
        {
            mt.OnHover(over, beforeClick, LookForRange);
        }
    }

    public override void Update()
    {
        base.Update();
        if (Player.Me.ActiveMovable != null && Player.Me.ActiveMovable.gameObject == this.gameObject)
        {
            // The ray comes from the centre of the screen and reaches only SpongeContextRange
            // against the paint layers.
            bool rayResults = UnityEngine.Physics.Raycast(Camera.main.ScreenPointToRay(new Vector2(Screen.width / 2, Screen.height / 2)), out _hit, SpongeContextRange, (int)PaintManager.Me.PaintLayers);
            IsCleanContextAvailable = rayResults;
            if (GameManager.Paused == false && rayResults && Game.Input.SpecialAction.GetButtonDown(true, "tut_enterCleaning"))
            {
                // The context data component is looked up once and cached.
                if (_context == null)
                    _context = this.gameObject.GetComponent<ContextObjectData>();
                ContextStrategyController.Me.Execute(_context, _context);
            }
        }

        if (ContextStrategyController.Me.CurrentMovable != null && ContextStrategyController.Me.CurrentMovable == (this as IMovable))
        {
            // The ray starts 0.01 above the sponge along its up axis so that a sponge lying on a
            // surface still hits it. Leaving the surface resets FullCleanValue.
            if (UnityEngine.Physics.Raycast(transform.position + transform.up*0.01f, -transform.up, out _hit, CleanRange, (int)PaintManager.Me.PaintLayers))
            {
                PaintManager.Me.Paint(new PaintInfoData(_hit, clearBrushData, transform.position, transform.forward));

                FullCleanChecker();
            }
            else
            {
                FullCleanValue = 0;
            }
        }
    }

    private void FullCleanChecker()
    {
        // The first hit only records the object and returns, so lastHitPoint still holds an
        // earlier value when the next hit arrives.
        if(lastCleaned == null)
        {
            lastCleaned = _hit.transform.gameObject;
            return;
        }

        if(_hit.transform.gameObject == lastCleaned)
        {
            // Progress is fixedDeltaTime times the distance moved since the last hit. With a 0.02
            // step and a 0.5 move it adds 0.01. Switching to another object resets the value to 0.
            FullCleanValue += Time.fixedDeltaTime * Vector3.Distance(lastHitPoint, _hit.point);
        }
        else
        {
            FullCleanValue = 0;
        }
        // Once the value passes TargetValueToFullClean, it is reset to 0 and counting starts
        // again.
        if(FullCleanValue > TargetValueToFullClean)
        {
            FullCleanValue = 0;
        }
        lastCleaned = _hit.transform.gameObject;
        lastHitPoint = _hit.point;
    }

    /// <summary>
    /// Clears the PaintData on whatever object _hit last recorded. That hit can come from either
    /// raycast in Update.
    /// </summary>
    public void FullCleanOnStandUnderSponge()
    {
        PaintData paintLayer = _hit.transform.gameObject.GetComponent<PaintData>();
        if(paintLayer != null)
        {
            paintLayer.Clear();
        }
    }
}
