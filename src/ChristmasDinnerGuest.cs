/*
 * A seated Christmas dinner guest that tracks the dish placed at its seat and eats it at the end.
 * Awake registers the guest with the guests manager and finds its click and consumption
 * components. Start subscribes to the seat's spawn point; each dish placed there or removed
 * updates the stored movable and raises an event carrying the guest's unique ID, the movable and
 * the recipe. ConsumeMeal eats the dish and reports back when done, and Factory creates guests
 * from configured prefabs.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using LanleTix;

public class ChristmasDinnerGuest : MonoBehaviour
{
    [SerializeField] private int id;
    [SerializeField] private Sprite christmasDinnerGuestFace;
    [SerializeField] private string consumptionSoundName;

    private ChristmasDinnerGuestsManager christmasDinnerGuestsManager;
    private ChristmasDinnerRecipesManager christmasDinnerRecipesManager;
    private Consumption.ContainerContentConsumptionController contentConsumptionController;

    private IMovable movable;
    private Recipe recipe;
    private ChristmasDinnerGuestSeat seat;

    public event System.Action<ChristmasDinnerDishData> OnRegisterChristmasDinner;
    public event System.Action<ChristmasDinnerDishData> OnUpdateChristmasDinner;
    public event System.Action<ChristmasDinnerDishData> OnUnregisterChristmasDinner;
    public event System.Action<ChristmasDinnerGuest> OnLeftClickAtGuest;
    public event System.Action<int, Recipe> OnOrderRecipe;

    public int ID => id;
    public Recipe Recipe => recipe;
    public ChristmasDinnerGuestSeat Seat => seat;
    public int UniqueID { get; private set; }
    public int PreferredProductID { get; private set; }
    public ChristmasDinnerGuestClickable ChristmasDinnerGuestClickable { get; private set; }
    public Sprite ChristmasDinnerGuestFace => christmasDinnerGuestFace;
    /// <summary>
    /// Goes through Seat, so SetSeat must have run before Start and OnDestroy read it.
    /// </summary>
    private SpawnPoint SpawnPoint => Seat.DinnerSpawnPoint;
    public bool StartedConsuming { get; private set; }
    public bool FinishedConsuming { get; private set; }

    public bool IsChristmasDinnerRegistered()
    {
        return movable == null;
    }

    /// <summary>
    /// Sets StartedConsuming at once and FinishedConsuming only when the controller reports the
    /// end. Fluids play the sound at the start, other contents through the controller's second
    /// callback. With no consumption controller, the callback never runs.
    /// </summary>
    public void ConsumeMeal(System.Action callback)
    {
        StartedConsuming = true;
        var containerToConsume = movable as Container;
        if (containerToConsume.IsAnyFluid)
        {
            MasterAudio.PlaySound3DAtTransformAndForget(consumptionSoundName, transform);
        }
        contentConsumptionController?.ConsumeContainer(containerToConsume, () =>
        {
            FinishedConsuming = true;
            callback?.Invoke();
        }, () =>
        {
            if (!containerToConsume.IsAnyFluid)
            {
                MasterAudio.PlaySound3DAtTransformAndForget(consumptionSoundName, transform);
            }
        });
    }

    public void SetRecipe(Recipe recipeToSet)
    {
        recipe = recipeToSet;
        // OnOrderRecipe fires on every call; the update event fires only when a dish is already at
        // the seat.
        OnOrderRecipe?.Invoke(UniqueID, recipe);
        if (movable != null)
        {
            OnUpdateChristmasDinner?.Invoke(new ChristmasDinnerDishData(UniqueID, movable, recipe));
        }
    }

    public void SetSeat(ChristmasDinnerGuestSeat seatToSet)
    {
        // Only the first seat is kept; later calls are ignored.
        if (seat == null)
        {
            seat = seatToSet;
        }
    }
    
    private void Awake()
    {
        christmasDinnerGuestsManager = TemporalSingleton<ChristmasDinnerManager>.Me?.ChristmasDinnerModules.Get<ChristmasDinnerGuestsManager>();
        christmasDinnerRecipesManager = TemporalSingleton<ChristmasDinnerManager>.Me?.ChristmasDinnerModules.Get<ChristmasDinnerRecipesManager>();
        
        christmasDinnerGuestsManager?.RegisterChristmasDinnerGuest(this);
        ChristmasDinnerGuestClickable = GetComponentInChildren<ChristmasDinnerGuestClickable>();
        contentConsumptionController = GetComponentInChildren<Consumption.ContainerContentConsumptionController>();
    }

    private void Start()
    {
        SpawnPoint.MovableRegistered += SpawnPointMovableRegistered;
        SpawnPoint.MovableUnregistered += SpawnPointMovableUnregistered;
        ChristmasDinnerGuestClickable.OnLeftClickAtGuest += ChristmasDinnerGuestClickableOnLeftClickAtGuest;

        // A dish already at the spawn point before subscribing is registered by hand, so it is not
        // missed.
        if (SpawnPoint.spawn != null)
        {
            SpawnPointMovableRegistered(SpawnPoint.spawn);
        }
    }

    private void ChristmasDinnerGuestClickableOnLeftClickAtGuest()
    {
        OnLeftClickAtGuest?.Invoke(this);
    }

    private void SpawnPointMovableRegistered(IMovable movable)
    {
        this.movable = movable;
        OnRegisterChristmasDinner?.Invoke(new ChristmasDinnerDishData(UniqueID, movable, recipe));
    }

    private void SpawnPointMovableUnregistered(IMovable movable)
    {
        // The field is cleared on removal; listeners still receive the removed movable.
        this.movable = null;
        OnUnregisterChristmasDinner?.Invoke(new ChristmasDinnerDishData(UniqueID, movable, recipe));
    }
    
    private void OnDestroy()
    {
        christmasDinnerGuestsManager?.UnregisterChristmasDinnerGuest(this);
        SpawnPoint.MovableRegistered -= SpawnPointMovableRegistered;
        SpawnPoint.MovableUnregistered -= SpawnPointMovableUnregistered;
        ChristmasDinnerGuestClickable.OnLeftClickAtGuest -= ChristmasDinnerGuestClickableOnLeftClickAtGuest;
    }
    
    internal class Factory
    {
        /// <summary>
        /// Clones the configured prefab whose ID matches. UniqueID and PreferredProductID are
        /// assigned after Instantiate returns, so they are in place by Start but not yet during
        /// Awake.
        /// </summary>
        public static ChristmasDinnerGuest Create(int id, int uniqueID, Transform parent, Vector3 position, Quaternion rotation, int preferredProductID)
        {
            var newGuest = Instantiate(ChristmasDinnerConfigurationData.Instance.GetChristmasDinnerGuest(id), position, rotation, parent);
            newGuest.PreferredProductID = preferredProductID;
            newGuest.UniqueID = uniqueID;
            return newGuest;
        }
    }
}
