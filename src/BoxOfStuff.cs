/*
 * A carton the player can pick up with a special action or left-click to open the box-of-stuff
 * window, unless it is burning, a checkout is running or the next-day transition is in progress.
 * Start registers it with the BoxOfStuffSpawner and subscribes to the BurnPart's fracture event,
 * so the spawner is told when it breaks. Update handles pickup input while the box is hovered, and
 * throws the box out of the player's hand once it starts burning.
 */
using CS;

public class BoxOfStuff : DummyMovable
{
    private BurnPart burnpart;

    public BurnPart Burnpart
    {
        get
        {
            if (burnpart == null)
                burnpart = GetComponent<BurnPart>();
            return burnpart;
        }
    }

    public bool HasBurnPart => Burnpart != null;

    public bool IsBurning
    {
        get
        {
            // Reads the field rather than Burnpart, so it stays false until Start or the Burnpart
            // getter has looked the component up.
            return burnpart != null && burnpart.IsBurning;
        }
    }

    public override void Start()
    {
        base.Start();
        burnpart = GetComponent<BurnPart>();
        // Without a BurnPart the box never reports its destruction to the spawner.
        if (burnpart != null)
            burnpart.OnCreateFractured += RegisterBoxDestroyed;

        LanleTix.TemporalSingleton<BoxOfStuffSpawner>.Me.RegisterBox(this);
    }

    public override void Update()
    {
        if (GameManager.Paused)
            return;

        if (IsHovered && !CS.GUI.GUIGenericWindow.AnyWindowActive)
        {
            if (!IsBurning)
            {
                // Pickup is allowed only with an empty hand or while a container is active.
                if (Player.Me.ActiveMovable == null || Player.Me.ActiveContainer != null)
                {
                    if (Game.Input.SpecialAction.GetButtonDown(true, "tut_pickup"))
                        LanleTix.Singleton<ActionsManager>.Me.Pick(this);

                    Game.Input.LeftClick.GetButtonDown(true, "tut_open_carton");
                }
            }
        }

        // A held box that catches fire is thrown at once, so the player cannot keep carrying it.
        if (Player.Me.ActiveMovable != null && Player.Me.ActiveMovable == (IMovable)this)
        {
            if (IsBurning)
            {
                LanleTix.Singleton<ActionsManager>.Me.Throw(this, false);
            }
        }
    }

    private bool CanBeOpened
    {
        get
        {
            // With no CheckoutStand instance, only the next-day coroutine blocks opening.
            if (CheckoutStand.Me == null)
                return !Game.CurrentGameService.DayFlow.DuringNextDayCoroutine;

            return !CheckoutStand.Me.DuringCheckout &&
                   !Game.CurrentGameService.DayFlow.DuringNextDayCoroutine;
        }
    }

    public override void OnLeftClick()
    {
        if (GameManager.Paused)
            return;

        if (Player.Me.ActiveMovable != null || IsBurning)
            return;

        if (!CanBeOpened)
            return;

        hideHoverWindow();
        CS.GUI.GUIKitchen.Me.boxOfStuff.OpenWindow();
        ShowOutline(false);
    }

    public void RegisterBoxDestroyed()
    {
        LanleTix.TemporalSingleton<BoxOfStuffSpawner>.Me.BoxDestroyed(this);
    }
}
