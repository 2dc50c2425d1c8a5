/*
 * Singleton for the Christmas dinner mode that holds its modules and its save data. Modules
 * register into the collection, and once the scene finishes loading they are all initialized
 * together. The winter event dishes are picked from all recipes, and the session's game time and
 * guest count are saved and then restored into the static ChristmasDinnerData.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using LanleTix;

public sealed class ChristmasDinnerManager : TemporalSingleton<ChristmasDinnerManager>, ISaveable
{
    /// <summary>
    /// Static, so AfterLoad can set it without an instance; SaveYourself reads it, so it must be
    /// set before saving.
    /// </summary>
    public static ChristmasDinnerData ChristmasDinnerData { get; set; }
    public ChristmasDinnerModuleCollection<IChristmasDinnerModule> ChristmasDinnerModules { get; private set; }
    public IEnumerable<Recipe> EventDishList { get; private set; }

    public void RegisterChristmasDinnerModule<T>(IChristmasDinnerModule christmasDinnerModule)
    {
        ChristmasDinnerModules.Add<T, IChristmasDinnerModule>(christmasDinnerModule);
    }

    public void SetDefaultData()
    {
        ChristmasDinnerModules.SetDefaultDataAll();
    }
    
    public bool SaveInDefaultSave => false;
    public int SavePriority => 900;

    [System.Serializable]
    public class ChristmasDinnerManagerSave : ISavePack
    {
        [JsonProperty] private float gameTime;
        [JsonProperty] private int guestsNumber;

        public void Set(float gameTime, int guestsNumber)
        {
            this.gameTime = gameTime;
            this.guestsNumber = guestsNumber;
        }

        public bool BinaryData(out int id, out byte[] data)
        {
            data = null;
            id = int.MinValue;
            return false;
        }

        public void DeserializeBinary(Dictionary<int, byte[]> data)
        {

        }

        public void BeforeSave()
        {

        }

        public void AfterLoad()
        {
            // Perk selection and the tutorial are always off after a load.
            ChristmasDinnerData = new ChristmasDinnerData(gameTime, guestsNumber, false, false);
        }
    }

    public ISavePack SaveYourself()
    {
        ChristmasDinnerManagerSave christmasDinnerManagerSave = new ChristmasDinnerManagerSave();
        christmasDinnerManagerSave.Set(ChristmasDinnerData.GameTime, ChristmasDinnerData.GuestsNumber);

        return christmasDinnerManagerSave;
    }

    private void InitEventDishList()
    {
        List<Recipe> recipes = Game.Configurations.Common.Recipes.AllRecipes;
        // Where is lazy: the list is filtered anew each time EventDishList is enumerated.
        EventDishList = recipes.Where(recipe => Game.Configurations.Common.EventDishes.WinterDishes.Contains(recipe.ID));
    }

    protected override void Init()
    {
        InitEventDishList();

        ChristmasDinnerModules = new ChristmasDinnerModuleCollection<IChristmasDinnerModule>();


        GameManager.Me.OnLoadSceneComplete += OnInitialize;
        Game.SaveLoadManager.RegisterToSave(this);
    }

    protected override void OnSingletonDestroy()
    {
        base.OnSingletonDestroy();

        Game.SaveLoadManager.UnregisterFromSave(this);
    }

    private void OnInitialize()
    {
        // Unhooked first, so the modules are initialized only once per manager.
        GameManager.Me.OnLoadSceneComplete -= OnInitialize;

        ChristmasDinnerModules.InitializeAll();
    }
}
