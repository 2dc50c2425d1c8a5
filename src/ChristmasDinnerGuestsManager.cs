/*
 * Builds and tracks the dinner guests. Seats register themselves into a list, and guests are added
 * or removed through the register methods. Before Initialize, either SetDefaultData (random picks)
 * or a loaded save (AfterLoad) must fill the guest creation list. Initialize turns that list into
 * spawned guests and then subscribes to each listed guest's dish events. Those events keep
 * ChristmasDinnerGuestsMeals current, are forwarded as put and take events, and raise one extra
 * event once every guest has a dish. Saving stores each guest's type, preferred product, seat ID
 * and recipe ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;
using Random = UnityEngine.Random;

/// <summary>
/// Runs Awake before the seats (order 12), so they can fetch this module when they register.
/// </summary>
[DefaultExecutionOrder(11)]
public class ChristmasDinnerGuestsManager : MonoBehaviour, IChristmasDinnerModule, ISaveable
{   
    public event Action<List<ChristmasDinnerDishData>> OnPutAllChrsitmasDinnerDishes;
    public event Action<ChristmasDinnerDishData> OnPutChristmasDinnerDish;
    public event Action<ChristmasDinnerDishData> OnTakeChristmasDinnerDish;
    
    public List<ChristmasDinnerGuest> ChristmasDinnerGuests { get; private set; }
    public List<ChristmasDinnerGuestSeat> ChristmasDinnerGuestSeats { get; private set; }

    public event Action<List<ChristmasDinnerGuest>> OnCreateAllChristmasDinnerGuest;
    
    /// <summary>
    /// Holds one entry per dish ID: an update replaces the entry and an unregister removes it.
    /// </summary>
    public List<ChristmasDinnerDishData> ChristmasDinnerGuestsMeals { get; private set; }
    
    private List<ChristmasDinnerGuestCreationData> GuestCreationDataCollection { get; set; }

    /// <summary>
    /// Save pack that uses only the object data; the binary hooks report no data and read nothing.
    /// </summary>
    private class ChristmasDinnerGuestsManagerSave : ISavePack
    {
        public List<ChristmasDinnerGuestSaveData> GuestSaveDataCollection = new List<ChristmasDinnerGuestSaveData>();

        public void Set(ChristmasDinnerGuestsManager christmasDinnerGuestsManager)
        {
            foreach (var guest in christmasDinnerGuestsManager.ChristmasDinnerGuests)
            {
                var guestData = new ChristmasDinnerGuestSaveData();
                guestData.Set(guest);
                GuestSaveDataCollection.Add(guestData);
            }
        }
        
        public bool BinaryData(out int id, out byte[] data)
        {
            data = null;
            id = int.MinValue;
            return false;
        }

        public void DeserializeBinary(Dictionary<int, byte[]> data)
        { }

        public void BeforeSave()
        {
            
        }

        /// <summary>
        /// Runs on load and hands the restored data to the live manager, which rebuilds
        /// GuestCreationDataCollection. Guests are only spawned later, by Initialize.
        /// </summary>
        public void AfterLoad()
        {
            var christmasDinnerGuestsManager =
                TemporalSingleton<ChristmasDinnerManager>.Me.ChristmasDinnerModules.Get<ChristmasDinnerGuestsManager>();
            
            christmasDinnerGuestsManager.InitializeFromSave(this);
        }
    }

    private void Awake()
    {
        ChristmasDinnerGuests = new List<ChristmasDinnerGuest>();
        ChristmasDinnerGuestSeats = new List<ChristmasDinnerGuestSeat>();

        ChristmasDinnerGuestsMeals = new List<ChristmasDinnerDishData>();

        var christmasDinnerManager = TemporalSingleton<ChristmasDinnerManager>.Me;
        christmasDinnerManager?.RegisterChristmasDinnerModule<ChristmasDinnerGuestsManager>(this);

        Game.SaveLoadManager.RegisterToSave(this);
    }

    private void OnDestroy()
    {
        Game.SaveLoadManager.UnregisterFromSave(this);
    }

    public void RegisterChristmasDinnerGuest(ChristmasDinnerGuest christmasDinnerGuest)
    {
        ChristmasDinnerGuests.Add(christmasDinnerGuest);
    }
    
    public void RegisterChristmasDinnerSeat(ChristmasDinnerGuestSeat christmasDinnerSeat)
    {
        ChristmasDinnerGuestSeats.Add(christmasDinnerSeat);
    }
    
    public void UnregisterChristmasDinnerGuest(ChristmasDinnerGuest christmasDinnerGuest)
    {
        ChristmasDinnerGuests.Remove(christmasDinnerGuest);
    }
    
    public void UnregisterChristmasDinnerSeat(ChristmasDinnerGuestSeat christmasDinnerSeat)
    {
        ChristmasDinnerGuestSeats.Remove(christmasDinnerSeat);
    }

    /// <summary>
    /// GuestCreationDataCollection must already be filled by SetDefaultData or a loaded save, or
    /// InitializeGuests dereferences null. Handlers are attached after spawning, and only to guests
    /// in ChristmasDinnerGuests at that moment.
    /// </summary>
    public void Initialize()
    {
        InitializeGuests();
        InitializeEventsHandlers();
    }

    public void SetDefaultData()
    {
        CreateGuestCreationDataCollectionFromDefaults();
    }
    
    private void InitializeFromSave(ChristmasDinnerGuestsManagerSave save)
    {
        CreateGuestCreationDataCollectionFromSave(save);
    }
    
    /// <summary>
    /// Stops at the first entry with no seat and skips all later entries. For example, a saved seat
    /// ID that matches no registered seat becomes null and ends spawning there. The loop index is
    /// passed to the factory along with the guest type ID.
    /// </summary>
    private void InitializeGuests()
    {
        for (var guestIndex = 0; guestIndex < GuestCreationDataCollection.Count; guestIndex++)
        {
            var seat = GuestCreationDataCollection[guestIndex].Seat;
            if (seat == null) break;
            
            var seatTransform = seat.gameObject.transform;
            var position = seatTransform.position;
            var rotation = seatTransform.rotation;

            var preferredProductId = GuestCreationDataCollection[guestIndex].PreferredProductID;
            
            var guest = ChristmasDinnerGuest.Factory.Create(GuestCreationDataCollection[guestIndex].GuestID, guestIndex,
                seatTransform.transform, position, rotation, preferredProductId);

            // Only save data carries a recipe; default entries leave it null.
            if (GuestCreationDataCollection[guestIndex].Recipe != null && guest != null)
            {
                guest.SetRecipe(GuestCreationDataCollection[guestIndex].Recipe);
            }
            
            guest?.SetSeat(seat);
            seat.SetGuestIn();
        }
        
        // Raised once, after the loop, with the whole registered guest list.
        OnCreateAllChristmasDinnerGuest?.Invoke(ChristmasDinnerGuests);
    }
    
    /// <summary>
    /// SingleOrDefault returns null when no guest has the ID and throws if two guests share it.
    /// </summary>
    public ChristmasDinnerGuest GetChristmasDinnerGuestByUniqueID(int id)
    {
        return ChristmasDinnerGuests.SingleOrDefault(guest => guest.UniqueID == id);
    }

    /// <summary>
    /// Seats are used in registration order, and ChristmasDinnerGuestSeats[i] is indexed directly,
    /// so GuestsNumber must not exceed the registered seat count. Type IDs are drawn without
    /// repeats: with GuestsNumber 4 and only three type IDs, three entries are made and then the
    /// loop ends.
    /// </summary>
    private void CreateGuestCreationDataCollectionFromDefaults()
    {
        GuestCreationDataCollection = new List<ChristmasDinnerGuestCreationData>();
        
        var productsUsedAsPrsonalDishPref = new List<int>();
        
        var isChristmasDinnerGuestType = ChristmasDinnerConfigurationData.Instance.GetAllChristmasDinnerGuestsIDs();

        for (var i = 0; i < ChristmasDinnerManager.ChristmasDinnerData.GuestsNumber; i++)
        {
            var seat = ChristmasDinnerGuestSeats[i];
            if (seat == null || isChristmasDinnerGuestType.Count < 1) break;

            var randomTypeID = isChristmasDinnerGuestType.RandomElement();
            isChristmasDinnerGuestType.Remove(randomTypeID);
            
            // Keeps each guest's preferred product distinct from those already picked for earlier
            // guests.
            var randomProductID = GetRandomPreferredProductID(productsUsedAsPrsonalDishPref);
            GuestCreationDataCollection.Add(new ChristmasDinnerGuestCreationData
            {
                GuestID = randomTypeID, 
                PreferredProductID = randomProductID, 
                Seat = seat, 
                Recipe = null
            }); 
            productsUsedAsPrsonalDishPref.Add(randomProductID);
        }
    }

    /// <summary>
    /// Picks a random dish, then a random product of that dish, and retries until the product is
    /// not yet in the given list; the chosen product is added to that list. The loop has no other
    /// exit, so EventDishList must offer enough distinct products. A dish with no products logs an
    /// error and another draw follows.
    /// </summary>
    private int GetRandomPreferredProductID(List<int> productsUsedAsPreferences)
    {
        var preferredProductID = -1;

        var filteredRecipesList = TemporalSingleton<ChristmasDinnerManager>.Me.EventDishList.ToList();
        
        while (preferredProductID == -1)
        {
            // The int overload of Random.Range excludes the upper bound, so the index stays within
            // 0 to Count-1.
            var randomRecipe = filteredRecipesList[Random.Range(0, filteredRecipesList.Count)];
            var recipeProducts = randomRecipe.GetRecipeNeededProducts(false, ProductType.Garnish, ProductType.Liquid,
                ProductType.Spice);

            if (recipeProducts.Count == 0)
            {
                Debug.LogError($"Recipe with ID {randomRecipe.ID} needs no products!");
                continue;
            }

            var randomProductID = recipeProducts[Random.Range(0, recipeProducts.Count)];
            
            if (productsUsedAsPreferences.Contains(randomProductID))
            {
                continue;
            }
            
            productsUsedAsPreferences.Add(randomProductID);
            preferredProductID = randomProductID;
        }

        return preferredProductID;
    }

    /// <summary>
    /// Rebuilds the creation list in saved order. A seat or recipe ID that matches nothing,
    /// including -1, becomes null through Find.
    /// </summary>
    private void CreateGuestCreationDataCollectionFromSave(ChristmasDinnerGuestsManagerSave christmasDinnerGuestsManagerSave)
    {
        GuestCreationDataCollection = new List<ChristmasDinnerGuestCreationData>();
        
        foreach (var saveData in christmasDinnerGuestsManagerSave.GuestSaveDataCollection)
        {
            GuestCreationDataCollection.Add(new ChristmasDinnerGuestCreationData
            {
               GuestID = saveData.GuestID, 
               PreferredProductID = saveData.PreferredProductID,
               Seat = FindSeatByID(saveData.SeatID),
               Recipe = TemporalSingleton<RecipesManager>.Me.currentRecipes.Find(recipe => recipe.globalId == saveData.RecipeGlobalID)
            });
        }
    }
    
    private ChristmasDinnerGuestSeat FindSeatByID(int id)
    {
        return ChristmasDinnerGuestSeats.Find(christmasDinnerGuestSeat => christmasDinnerGuestSeat.ID == id);
    }

    private void InitializeEventsHandlers()
    {
        foreach (var guest in ChristmasDinnerGuests)
        {
            guest.OnRegisterChristmasDinner += GuestOnRegisterChristmasDinner;
            guest.OnUpdateChristmasDinner += GuestOnUpdateChristmasDinner;
            guest.OnUnregisterChristmasDinner += GuestOnUnregisterChristmasDinner;
        }
    }

    /// <summary>
    /// Fires the all-dishes event when the count equals GuestsNumber exactly. With 4 guests the
    /// fourth put fires it; an update keeps the count at 4, and taking a dish and putting one back
    /// fires it again.
    /// </summary>
    private void GuestOnRegisterChristmasDinner(ChristmasDinnerDishData dishData)
    {
        ChristmasDinnerGuestsMeals.Add(dishData);
        OnPutChristmasDinnerDish?.Invoke(dishData);

        if (ChristmasDinnerGuestsMeals.Count == ChristmasDinnerManager.ChristmasDinnerData.GuestsNumber)
        {
            OnPutAllChrsitmasDinnerDishes?.Invoke(ChristmasDinnerGuestsMeals);
        }
    }

    /// <summary>
    /// Removing any entry with the same dish ID first keeps each ID listed only once.
    /// </summary>
    private void GuestOnUpdateChristmasDinner(ChristmasDinnerDishData dishData)
    {
        ChristmasDinnerGuestsMeals.RemoveAll(data => data.ID == dishData.ID);
        ChristmasDinnerGuestsMeals.Add(dishData);
    }

    private void GuestOnUnregisterChristmasDinner(ChristmasDinnerDishData dishData)
    {
        ChristmasDinnerGuestsMeals.RemoveAll(data => data.ID == dishData.ID);
        
        OnTakeChristmasDinnerDish?.Invoke(dishData);
    }

    public bool SaveInDefaultSave => false;
    public int SavePriority => 901;
    /// <summary>
    /// Builds a fresh pack from the current guest list each time a save is made.
    /// </summary>
    public ISavePack SaveYourself()
    {
        var christmasDinnerGuestsManagerSave = new ChristmasDinnerGuestsManagerSave();
        christmasDinnerGuestsManagerSave.Set(this);

        return christmasDinnerGuestsManagerSave;
    }
}
