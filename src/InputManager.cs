/*
 * Wraps Rewired input for player 0. Public fields name the axis and button actions, and Initialize
 * copies assets from Game.Configurations into private lists. Initialize then builds or restores
 * the controller maps through DefaultMapsManager and enables the saved keyboard layout through
 * LayoutManager. Last, it creates a persistent updater object that calls CustomUpdate every frame.
 * The nested helpers read those lists and the player back through Game.Input, so Initialize
 * assigns the lists before calling their InitManager methods. CustomUpdate raises
 * OnControllerChanged when play moves between keyboard/mouse and any other controller type, and
 * joystick map setup can wait on that event.
 */
using Initialization;
using Rewired;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// Implements IInitializable: Initialize must run before the map, layout or icon members are used,
/// since Layout, DefaultMaps, Icons and the asset lists are all null until then.
/// </summary>
public class InputManager : IInitializable
{
    #region Input actions declarations

    //ui
    public InputAxis UIHorizontal = new InputAxis("UIHorizontal");
    /// <summary>
    /// The string passed to each constructor, not the field name, identifies the action. Field
    /// names and strings differ in places: UIAccept is built with "UISubmit" and AdvancedControls
    /// with "Object Manipulation".
    /// </summary>
    public InputAxis UIVertical = new InputAxis("UIVertical");
    public InputAxis UITabs = new InputAxis("UITabs");
    public InputButton UIAccept = new InputButton("UISubmit");
    public InputButton UICancel = new InputButton("UICancel");
    public InputButton UIAccept2 = new InputButton("UISubmit2");
    public InputButton UICancel2 = new InputButton("UICancel2");
    public InputButton UICancel3 = new InputButton("UICancel3");

    //gameplay
    public InputAxis MoveHorizontal = new InputAxis("Horizontal Movement");
    public InputAxis MoveVertical = new InputAxis("Vertical Movement");
    public InputAxis StrategyHorizontal = new InputAxis("Context Horizontal");
    public InputAxis StrategyVertical = new InputAxis("Context Vertical");
    public InputAxis StrategyRotateHorizontal = new InputAxis("Context Rotate Horizontal");
    public InputAxis StrategyAltRotateHorizontal = new InputAxis("Context Alt Rotate Horizontal");
    public InputAxis StrategyRotateVertical = new InputAxis("Context Rotate Vertical");
    public InputAxis CameraHorizontal = new InputAxis("Look (horizontal)");
    public InputAxis CameraVertical = new InputAxis("Look (vertical)");
    public InputAxis Scroll = new InputAxis("Scroll");
    
    public InputButton LeftClick = new InputButton("Left Click");
    public InputButton RightClick = new InputButton("Right Click");
    public InputButton Accept = new InputButton("Accept");
    public InputButton SpecialAction = new InputButton("Special Action");
    public InputButton Cancel = new InputButton("Cancel");
    public InputButton Menu = new InputButton("Menu");
    public InputButton AdvancedControls = new InputButton("Object Manipulation");
    public InputButton Throw = new InputButton("Throw");
    public InputButton Photomode = new InputButton("Photomode");
    public InputButton TimerMinutesUp = new InputButton("Timer Minutes Up");
    public InputButton TimerMinutesDown = new InputButton("Timer Minutes Down");
    public InputButton TimerSecondsUp = new InputButton("Timer Seconds Up");
    public InputButton TimerSecondsDown = new InputButton("Timer Seconds Down");
    public InputButton ChangePickMode = new InputButton("Change Pick Mode (type)");
    public InputButton PickRangeUp = new InputButton("Pick More (amount)");
    public InputButton PickRangeDown = new InputButton("Pick Less (amount)");
    public InputButton WalkRun = new InputButton("Run");
    public InputButton NoGravity = new InputButton("No Gravity");
    public InputButton TutorialWindow = new InputButton("Tutorial Window");
    public InputButton WinterTutorialWindow = new InputButton("Winter Tutorial Window");
    public InputButton Crouch = new InputButton("Crouch");
    public InputButton SortNext = new InputButton("Sort Next");
    public InputButton SortPrevious = new InputButton("Sort Previous");
    public InputButton Screenshot = new InputButton("Screenshot");
    public InputButton Quicksave = new InputButton("Quicksave");
    public InputButton Toggle = new InputButton("Toggle Action");
    public InputButton BakingTutorialTrigger = new InputButton("Baking Tutorial Trigger");
    public InputButton ChaosGunShoot = new InputButton("Chaos Gun Shoot");
    public InputButton ChaosGunShootAlt1 = new InputButton("Chaos Gun Shoot Alt1");
    public InputButton ChaosGunShootAlt2 = new InputButton("Chaos Gun Shoot Alt2");
    public InputButton ChaosGunNextMode = new InputButton("Chaos Gun Next Mode");
    public InputButton ChaosGunPreviousMode = new InputButton("Chaos Gun Previous Mode");

    //joystick direct input
    public InputButton LeftStickButton = new InputButton("Left Stick Button");
    public InputButton RightStickButton = new InputButton("Right Stick Button");
    public InputButton LeftShoulderButton = new InputButton("Left Shoulder Button");
    public InputButton RightShoulderButton = new InputButton("Right Shoulder Button");
    public InputButton DPadUp = new InputButton("D-Pad Up");
    public InputButton DPadDown = new InputButton("D-Pad Down");

    //product station
    public InputButton SpatulaFlipProduct = new InputButton("Spatula Flip Product");
    public InputButtonCustomHintParent RecipeSelected = new InputButtonCustomHintParent("RecipeSelected");
    public InputButtonCustomHintParent ShowRecipeDetails = new InputButtonCustomHintParent("ShowRecipeDetails");
    public InputButtonCustomHintParent RecipeLevelChanged = new InputButtonCustomHintParent("RecipeLevelChanged");
    public InputButtonCustomHintParent RecipeMoreDetails = new InputButtonCustomHintParent("RecipeMoreDetails");
    public InputButtonCustomHintParent RecipeLessDetails = new InputButtonCustomHintParent("RecipeLessDetails");
    public InputButtonCustomHintParent RecipeBuy = new InputButtonCustomHintParent("RecipeBuy");
    public InputButtonCustomHintParent SelectDishOfTheDay = new InputButtonCustomHintParent("SelectDishOfTheDay");
    public InputButtonCustomHintParent RecipeMenuStartDay = new InputButtonCustomHintParent("RecipeMenuStartDay");
    public InputButtonCustomHintParent RecipeMenuAddAllRecipes = new InputButtonCustomHintParent("RecipeMenuAddAllRecipes");
    public InputButtonCustomHintParent RecipeMenuRemoveAllRecipes = new InputButtonCustomHintParent("RecipeMenuRemoveAllRecipes");
    public InputButtonCustomHintParent RecipeMenuJumpToFilters = new InputButtonCustomHintParent("RecipeMenuJumpToFilters");
    public InputButtonCustomHintParent RecipeMenuRemoveFilters = new InputButtonCustomHintParent("RecipeMenuRemoveFilters");
    public InputButtonCustomHintParent RecipeMenuEnableSort = new InputButtonCustomHintParent("RecipeMenuEnableSort");
    public InputButtonCustomHintParent RecipeMenuSort1 = new InputButtonCustomHintParent("RecipeMenuSort1");
    public InputButtonCustomHintParent RecipeMenuSort2 = new InputButtonCustomHintParent("RecipeMenuSort2");
    public InputButtonCustomHintParent RecipeMenuSort3 = new InputButtonCustomHintParent("RecipeMenuSort3");

    //shelter
    public InputButton ShelterHandbookToggle = new InputButton("ShelterHandbookToggle");
    public InputButton ShelterHandbookAccept = new InputButton("ShelterHandbookAccept");
    public InputButton ShelterHandbookBack = new InputButton("ShelterHandbookBack");
    public InputButton ShelterHandbookNextPage = new InputButton("ShelterHandbookNextPage");
    public InputButton ShelterHandbookPreviousPage = new InputButton("ShelterHandbookPreviousPage");
    public InputButton ShelterHandbookPinRecipe = new InputButton("ShelterHandbookPinRecipe");

    public InputButton ShelterReloadAmmo = new InputButton("ShelterReloadAmmo");
    public InputButton ShelterRifleZoom = new InputButton("Shelter Rifle Zoom");
    public InputButton ShelterRifleFire = new InputButton("Shelter Rifle Fire");

    public InputButton ShelterFastDeliveryAccept = new InputButton("Shelter Fast Delivery Accept");
    public InputButton ShelterFastDeliveryBack = new InputButton("Shelter Fast Delivery Back");
    public InputButton ShelterFastDeliveryNextPage = new InputButton("Shelter Fast Delivery Next Page");
    public InputButton ShelterFastDeliveryPreviousPage = new InputButton("Shelter Fast Delivery Previous Page");
    public InputButton ShelterFastDeliverySelect = new InputButton("Shelter Fast Delivery Select");

    public InputButton ShelterDaySummaryAccept = new InputButton("Shelter Day Summary Accept");
    public InputButton ShelterDaySummaryBack = new InputButton("Shelter Day Summary Back");

    public InputButton ShelterFactionDetailsBack = new InputButton("Shelter Faction Details Back");
    public InputButton ShelterFactionDetailsAccept = new InputButton("Shelter Faction Details Accept");
    public InputButton ShelterFactionDetailsPreviousPage = new InputButton("Shelter Faction Details Previous Page");
    public InputButton ShelterFactionDetailsNextPage = new InputButton("Shelter Faction Details Next Page");

    public InputButton ShelterEarningsSummaryDetails = new InputButton("Shelter Earnings Summary Details");
    public InputButton ShelterEarningsSummaryDetailsBack = new InputButton("Shelter Earnings Summary Details Back");

    public InputButton ShelterWorldMapCaravanAccept = new InputButton("Shelter World Map Caravan Accept");

    public InputButton ShelterDishesSummaryChangeTab = new InputButton("Shelter Dishes Summary Change Tab");

    //pizza kitchen
    public InputButton PizzaChangePresetLeft = new InputButton("PizzaChangePresetLeft");
    public InputButton PizzaChangePresetRight = new InputButton("PizzaChangePresetRight");

    public InputButton RotateKnifeLeft = new InputButton("Rotate Knife Left");
    public InputButton RotateKnifeRight = new InputButton("Rotate Knife Right");

    public InputAxis KnifeRotation = new InputAxis("Knife Rotation");
    
    public InputAxis MinigameAxis1 = new InputAxis("MinigameAxis1");
    public InputAxis MinigameAxis2 = new InputAxis("MinigameAxis2");

    #endregion

    /// <summary>
    /// Icon sets chosen by TargetIcons. Keyboard and mouse share one list, and joysticks get
    /// psIcons or xIcons depending on the controller name.
    /// </summary>
    private List<InputIcons> keyboardAndMouseIcons;
    private List<InputIcons> xIcons;
    private List<InputIcons> psIcons;

    /// <summary>
    /// XML controller-map assets. The default lists are loaded on first launch, while the xone and
    /// dualshock lists are what ResetDefaultMaps uses to restore joystick maps.
    /// </summary>
    private List<TextAsset> defaultMouseMaps;
    private List<TextAsset> defaultKeyboardMaps;
    private List<TextAsset> defaultJoystickMaps;
    private List<TextAsset> xoneJoystickMaps;
    private List<TextAsset> dualshockJoystickMaps;

    /// <summary>
    /// Looks up an action name to get the map name that GetMapForAction searches.
    /// </summary>
    private ActionsMapsDictionary actionMapsAsset;

    /// <summary>
    /// Both are turned into Guid with new Guid on every comparison in GetInputLibrary and
    /// ResetDefaultMaps, so they must hold valid GUID text or those calls throw.
    /// </summary>
    private string xOneJoystickGUID;
    private string dualShockJoystickGUID;

    /// <summary>
    /// Starts as Custom so the first CustomUpdate always sees a change. A first Keyboard gives
    /// false XOR true and raises OnControllerChanged, while a first Joystick gives false XOR false
    /// and does not.
    /// </summary>
    private ControllerType lastControllerType = ControllerType.Custom;

    public const float AxisSensivityDamper = 0.005f;
    /// <summary>
    /// Used by UpdateInputSensitivity to scale mouse axes below joystick axes. A user value of 1
    /// gives 0.2 for mouse axes but 1.0 for joystick axes.
    /// </summary>
    public const float AxisBasicSensitivity = 0.2f;
    public const float JoystickSensitivityMultiplier = 5f;
    public const float JoystickScrollSensitivityMultiplier = 0.025f;

    /// <summary>
    /// PlayerPrefs keys. A missing firstInitPref reads as 1, so changing this string makes every
    /// install take the first-launch path once and rebuild its default maps.
    /// </summary>
    private const string firstInitPref  = "RewiredInputInitialized_v33";
    /// <summary>
    /// Set to 1 once joystick default maps have been added. Later launches read it to decide
    /// whether to keep waiting for a first joystick connection.
    /// </summary>
    private const string joystickInitPref = "JoystickInitialized_v33";

    public const string inputActionLocPrefix = "inputAction_";

    /// <summary>
    /// Raised by CustomUpdate with the new type only when switching between the keyboard/mouse
    /// group and any other type. Keyboard to Mouse, or Joystick to Custom, does not raise it.
    /// </summary>
    public event Action<ControllerType> OnControllerChanged;

    /// <summary>
    /// Chooses which layout's maps are enabled for a controller type and persists the chosen layout
    /// id per type in PlayerPrefs.
    /// </summary>
    public class LayoutManager
    {
        internal void InitManager(bool firstLaunch)
        {
            // On first launch the layout named "QWERTY" is enabled and saved. Later launches
            // reapply whatever id was saved before.
            if (firstLaunch)
            {
                EnableAndSaveLayout(ControllerType.Keyboard, ReInput.mapping.KeyboardLayouts.FirstOrDefault(x => x.name == "QWERTY").id);
            }
            else
            {
                ReloadMapsWithCurrentLayout(ControllerType.Keyboard);
            }
        }

        internal void EnableAndSaveLayout(ControllerType controllerType, int layoutID)
        {
            // Every map of this controller type is toggled, so only maps whose layoutId equals the
            // chosen id stay enabled and all others are disabled.
            foreach (var map in Game.Input.PlayerInput.controllers.maps.GetAllMaps(controllerType))
            {
                map.enabled = map.layoutId == layoutID;
            }

            // Saved after the maps are switched. GetCurrentLayoutID and
            // ReloadMapsWithCurrentLayout read this value back.
            PlayerPrefs.SetInt(LayoutPrefsID(controllerType), layoutID);
        }

        internal void EnableAndSaveLayout(ControllerType controllerType, string layoutName)
        {
            // Resolves the name to a Rewired layout id, then follows the same enable-and-save path
            // as the id overload.
            var layoutID = ReInput.mapping.GetLayout(controllerType, layoutName).id;
            EnableAndSaveLayout(controllerType, layoutID);
        }

        internal int GetCurrentLayoutID(ControllerType controllerType)
        {
            // Returns 0 when nothing has been saved for this type, for example Joystick if
            // EnableAndSaveLayout was only ever called for Keyboard.
            return PlayerPrefs.GetInt(LayoutPrefsID(controllerType), 0);
        }

        internal string GetCurrentLayoutName(ControllerType controllerType)
        {
            var layoutID = GetCurrentLayoutID(controllerType);
            return ReInput.mapping.GetLayout(controllerType, layoutID).name;
        }

        internal string LayoutPrefsID(ControllerType controllerType)
        {
            // The key is the enum name plus "layout", so ControllerType.Keyboard gives
            // "Keyboardlayout".
            return controllerType.ToString() + "layout";
        }

        internal void ReloadMapsWithCurrentLayout(ControllerType controllerType)
        {
            // Applies the same enable rule as EnableAndSaveLayout using the stored id, without
            // writing PlayerPrefs. It runs on later launches after DefaultMaps has loaded the
            // user's saved maps.
            foreach (var map in Game.Input.PlayerInput.controllers.maps.GetAllMaps(controllerType))
            {
                map.enabled = map.layoutId == GetCurrentLayoutID(controllerType);
            }
        }
    }

    /// <summary>
    /// Builds, restores and persists the default controller maps through Rewired's user data store.
    /// It also tracks whether joystick maps have been loaded yet.
    /// </summary>
    public class DefaultMapsManager
    {
        internal const string XONE_CONTROLLER_NAME = "XInput Gamepad 1";
        internal const string DUALSHOCK_CONTROLLER_NAME = "Sony DualShock 4";

        /// <summary>
        /// True once joystick maps were added, either at first launch, on a later reset, or as read
        /// from joystickInitPref.
        /// </summary>
        internal bool joystickInitialized;

        internal void InitManager(bool firstLaunch)
        {
            // Snapshots the UI maps for joystick, keyboard and mouse before anything is cleared or
            // removed. SetupDefaultUIMaps can then add these same map objects back after
            // RemoveAllInputMaps or RemoveOldDefaultMaps.
            UIMaps = GetDefaultUIMap();

            if (firstLaunch)
            {
                InitDefaultInputMaps();
            }
            else
            {
                // If an earlier launch never got joystick maps loaded, this waits for the first
                // joystick to become active and loads them then.
                joystickInitialized = PlayerPrefs.GetInt(joystickInitPref, 0) == 1;
                if (!joystickInitialized) Game.Input.OnControllerChanged += CheckForFirstJoystickConnection;

                // Loads saved user maps first, then drops maps whose categoryId is 0 and re-adds
                // the UI snapshot. This is the same cleanup order as the first-launch path, minus
                // the save.
                ReInput.userDataStore.Load();
                RemoveOldDefaultMaps();
                SetupDefaultUIMaps();
            }
        }

        /// <summary>
        /// Used on first launch. Steps run in order: clear all maps, add the XML defaults, drop
        /// maps with categoryId 0, re-add the UI snapshot, and save last so the store holds the
        /// final set.
        /// </summary>
        internal void InitDefaultInputMaps()
        {
            RemoveAllInputMaps();
            LoadDefaultMapsFromXml();

            RemoveOldDefaultMaps();
            SetupDefaultUIMaps();
            ReInput.userDataStore.Save();
        }

        /// <summary>
        /// Restores joystick defaults and records the flag in PlayerPrefs, so later launches no
        /// longer subscribe CheckForFirstJoystickConnection.
        /// </summary>
        internal void ReInitJoystickDefaultMaps()
        {
            ResetDefaultMaps(ControllerType.Joystick);
            joystickInitialized = true;
            PlayerPrefs.SetInt(joystickInitPref, 1);
        }

        /// <summary>
        /// Handler for OnControllerChanged. It ignores keyboard and mouse changes and unsubscribes
        /// itself after the first joystick, so the reload happens once per subscription.
        /// </summary>
        internal void CheckForFirstJoystickConnection(ControllerType controllerType)
        {
            if (!joystickInitialized && controllerType == ControllerType.Joystick)
            {
                ReInitJoystickDefaultMaps();
                Game.Input.OnControllerChanged -= CheckForFirstJoystickConnection;
            }
        }

        // restores a controller's map to defaults
        internal void ResetDefaultMaps(ControllerType controllerType)
        {
            // Chooses a joystick map set by the hardware GUID of the last active joystick. When no
            // joystick is active the default Guid is compared, and anything matching neither
            // configured GUID gets the XOne maps.
            List<TextAsset> GetJoystickMaps()
            {
                var guid = Game.Input.PlayerInput.controllers.GetLastActiveController<Joystick>()?.hardwareTypeGuid ?? default;

                if (guid == new Guid(Game.Input.XOneJoystickGUID))
                {
                    return Game.Input.xoneJoystickMaps;
                }

                if (guid == new Guid(Game.Input.DualShockJoystickGUID))
                {
                    return Game.Input.dualshockJoystickMaps;
                }

                return Game.Input.xoneJoystickMaps;
            }

            // Only Keyboard, Mouse and Joystick add maps. Any other type goes straight to
            // re-adding the UI maps and saving. A failed AddMapFromXml is logged and the loop
            // continues with the next asset.
            switch (controllerType)
            {
                case ControllerType.Keyboard:
                    foreach (var keyboardMap in Game.Input.defaultKeyboardMaps)
                    {
                        if (!Game.Input.PlayerInput.controllers.maps.AddMapFromXml(ControllerType.Keyboard, 0, keyboardMap.text))
                        {
                            Debug.Log("Reset of keyboard maps ended with failure");
                        }
                    }
                    break;

                case ControllerType.Mouse:
                    foreach (var mouseMap in Game.Input.defaultMouseMaps)
                    {
                        if (!Game.Input.PlayerInput.controllers.maps.AddMapFromXml(ControllerType.Mouse, 0, mouseMap.text))
                        {
                            Debug.Log("Reset of mouse maps ended with failure");
                        }
                    }
                    break;

                case ControllerType.Joystick:
                    var JoystickMaps = GetJoystickMaps();
                    foreach (var joystickMap in JoystickMaps)
                    {
                        if (!Game.Input.PlayerInput.controllers.maps.AddMapFromXml(ControllerType.Joystick, 0, joystickMap.text))
                        {
                            Debug.Log("Reset of joystick maps ended with failure");
                        }
                    }
                    break;
            }

            // Runs for every reset, so the UI snapshot is added back and the store is saved even
            // when no map was reloaded.
            SetupDefaultUIMaps();
            ReInput.userDataStore.Save();
        }

        // remove ALL of the maps
        internal void RemoveAllInputMaps()
        {
            // Logs each map's source id, controller type, layout id and category id before the
            // clear, so the removed set can be seen in the log.
            Debug.Log("Removing maps:");
            foreach (var map in Game.Input.PlayerInput.controllers.maps.GetAllMaps())
            {
                Debug.Log(map.sourceMapId + " " + map.controllerType + " " + map.layoutId + " " + map.categoryId);
            }
            Game.Input.PlayerInput.controllers.maps.ClearAllMaps(true);
        }

        // initializes input, loads default maps for controllers
        internal void LoadDefaultMapsFromXml()
        {
            // The same value 0 is passed for every default map added here.
            var categoryID = 0;

            var controllersLoaded = true;
            foreach (var joystickMap in Game.Input.defaultJoystickMaps)
            {
                // The &= keeps controllersLoaded false after the first failed joystick map. One
                // failure is enough to defer joystick setup to the first joystick connection.
                controllersLoaded &= Game.Input.PlayerInput.controllers.maps.AddMapFromXml(ControllerType.Joystick, categoryID, joystickMap.text);

                if (!controllersLoaded)
                {
                    Debug.Log("Failed to load joystick map. Joystick not connected. Will try to load maps when connecting joystick.");
                }
            }
            // With an empty joystick map list controllersLoaded stays true, so joysticks are
            // marked initialized without any map being added.
            if (controllersLoaded)
            {
                joystickInitialized = true;
                PlayerPrefs.SetInt(joystickInitPref, 1);
            }
            else
            {
                Game.Input.OnControllerChanged += CheckForFirstJoystickConnection;
            }

            // Keyboard and mouse failures are only logged. Unlike joysticks, they are not retried
            // on a later connection.
            foreach (var keyboardMap in Game.Input.defaultKeyboardMaps)
            {
                if (!Game.Input.PlayerInput.controllers.maps.AddMapFromXml(ControllerType.Keyboard, categoryID, keyboardMap.text))
                {
                    Debug.Log("Loading keyboard map: failure");
                }
            }

            foreach (var mouseMap in Game.Input.defaultMouseMaps)
            {
                if (!Game.Input.PlayerInput.controllers.maps.AddMapFromXml(ControllerType.Mouse, categoryID, mouseMap.text))
                {
                    Debug.Log("Loading mouse map: failure");
                }
            }
        }

        private void RemoveOldDefaultMaps()
        {
            // ToList takes a snapshot first, so removing maps inside the loop does not change the
            // sequence being enumerated.
            foreach (var oldMap in Game.Input.PlayerInput.controllers.maps.GetAllMaps().Where(x => x.categoryId == 0).ToList())
            {
                Game.Input.PlayerInput.controllers.maps.RemoveMap(oldMap.controllerType, oldMap.categoryId, oldMap.layoutId);
            }
        }

        /// <summary>
        /// Holds the UI map snapshot taken in InitManager. It stays empty until InitManager runs.
        /// </summary>
        List<ControllerMap> UIMaps = new List<ControllerMap>();

        internal List<ControllerMap> GetDefaultUIMap()
        {
            // Union drops repeated entries, so a map returned by more than one query is stored
            // once.
            return Game.Input.PlayerInput.controllers.maps.GetMapsInCategory(ControllerType.Joystick, 0, 1)
                .Union(Game.Input.PlayerInput.controllers.maps.GetMapsInCategory(ControllerType.Keyboard, 0, 1))
                .Union(Game.Input.PlayerInput.controllers.maps.GetMapsInCategory(ControllerType.Mouse, 0, 1))
                .ToList();
        }

        private void SetupDefaultUIMaps()
        {
            // set up default ui maps
            foreach (var map in UIMaps)
            {
                // Each saved map is added back to the controller it was taken from.
                Game.Input.PlayerInput.controllers.maps.AddMap(map.controller, map);
            }
        }
    }

    /// <summary>
    /// Fetched from Rewired on every access rather than cached.
    /// </summary>
    public Rewired.Player PlayerInput => ReInput.players.GetPlayer(0);

    /// <summary>
    /// Can be null before any controller has been used.
    /// </summary>
    public Controller CurrentController => PlayerInput.controllers.GetLastActiveController();

    /// <summary>
    /// Falls back to Keyboard when no controller is active yet, so startup behaves as keyboard
    /// control.
    /// </summary>
    public ControllerType CurrentControllerType => CurrentController != null ? CurrentController.type : ControllerType.Keyboard;

    /// <summary>
    /// Custom controllers count as joystick control here and in GetInputLibrary.
    /// </summary>
    public bool JoystickControl => CurrentControllerType == ControllerType.Joystick || CurrentControllerType == ControllerType.Custom;

    public bool KeyboardControl => CurrentControllerType == ControllerType.Keyboard || CurrentControllerType == ControllerType.Mouse;

    public List<InputIcons> TargetIcons
    {
        get
        {
            // Joystick icons are picked by controller name, so a name such as "Sony DualShock 4"
            // gets psIcons and any other joystick gets xIcons. Custom uses xIcons, and types
            // outside the listed cases return null. GetInputLibrary instead matches by hardware
            // GUID.
            switch (CurrentControllerType)
            {
                case ControllerType.Keyboard:
                case ControllerType.Mouse:
                    return keyboardAndMouseIcons;

                case ControllerType.Joystick:
                    if (CurrentController.name.Contains("Sony"))
                    {
                        return psIcons;
                    }
                    else
                    {
                        return xIcons;
                    }

                case ControllerType.Custom:
                    return xIcons;

                default:
                    return null;
            }
        }
    }

    public string XOneJoystickGUID => xOneJoystickGUID;

    public string DualShockJoystickGUID => dualShockJoystickGUID;

    public LayoutManager Layout { get; private set; }

    public DefaultMapsManager DefaultMaps { get; private set; }

    public InputIconsManager Icons { get; private set; }


    public bool PhoneScrollable { get; set; }

    public GameObject DefaultElementToSelect { get; set; }

    private InputManagerUpdater ManagerUpdater { get; set; }

    public bool Initialized { get; private set; }

    /// <summary>
    /// Setup order matters. The helpers are created and the assets copied before
    /// DefaultMaps.InitManager, DefaultMaps runs before Layout so layouts are enabled on maps that
    /// already exist, and the updater starts last.
    /// </summary>
    public void Initialize(Action initialized)
    {
        Layout = new LayoutManager();
        DefaultMaps = new DefaultMapsManager();
        Icons = new InputIconsManager(Game.Configurations.Common.InputManager.CustomIconActions);

        // Reads the flag with default 1, then writes 0 at once. Only the first run after the key
        // is absent takes the first-launch path, and that path starts by clearing every map.
        var firstLaunch = PlayerPrefs.GetInt(firstInitPref, 1) == 1;
        PlayerPrefs.SetInt(firstInitPref, 0);

        // These must be assigned before the InitManager calls below, which read the lists and
        // GUIDs through Game.Input.
        actionMapsAsset = Game.Configurations.Common.InputManager.ActionMapsAsset;

        keyboardAndMouseIcons = Game.Configurations.Common.InputManager.KeyboardAndMouseIcons;
        xIcons = Game.Configurations.Common.InputManager.XIcons;
        psIcons = Game.Configurations.Common.InputManager.PsIcons;

        defaultMouseMaps = Game.Configurations.Common.InputManager.DefaultMouseMaps;
        defaultKeyboardMaps = Game.Configurations.Common.InputManager.DefaultKeyboardMaps;
        defaultJoystickMaps = Game.Configurations.Common.InputManager.DefaultJoystickMaps;

        xoneJoystickMaps = Game.Configurations.Common.InputManager.XoneJoystickMaps;
        dualshockJoystickMaps = Game.Configurations.Common.InputManager.DualshockJoystickMaps;

        xOneJoystickGUID = Game.Configurations.Common.InputManager.XOneJoystickGUID;
        dualShockJoystickGUID = Game.Configurations.Common.InputManager.DualShockJoystickGUID;

        DefaultMaps.InitManager(firstLaunch);
        Layout.InitManager(firstLaunch);

        // start the input manager and start updating
        var updaterGO = new GameObject("InputManagerUpdater");
        GameObject.DontDestroyOnLoad(updaterGO);
        ManagerUpdater = updaterGO.AddComponent<InputManagerUpdater>();

        ManagerUpdater.Initialize(CustomUpdate);

        // Set before the callback runs, so code inside the callback sees Initialized as true.
        Initialized = true;
        initialized?.Invoke();
    }

    /// <summary>
    /// Destroys the updater object, after which CustomUpdate is no longer called. If Initialize
    /// never ran, ManagerUpdater is null and nothing is destroyed.
    /// </summary>
    public void Deinitialize()
    {
        if (ManagerUpdater != null)
        {
            GameObject.DestroyImmediate(ManagerUpdater.gameObject);
        }
    }

    /// <summary>
    /// Compares the current type with the last one seen. For example, Joystick to Keyboard gives
    /// false XOR true and raises the event, while Keyboard to Mouse gives true XOR true and does
    /// not.
    /// </summary>
    private void CustomUpdate()
    {
        if (lastControllerType != CurrentControllerType)
        {
            var newControllerType = CurrentControllerType;

            var oldControllerTypeIsMouseOrKeyboard = lastControllerType == ControllerType.Keyboard || lastControllerType == ControllerType.Mouse;
            var newControllerTypeIsMouseOrKeyboard = newControllerType == ControllerType.Keyboard || newControllerType == ControllerType.Mouse;

            if (oldControllerTypeIsMouseOrKeyboard ^ newControllerTypeIsMouseOrKeyboard)
            {
                OnControllerChanged?.Invoke(CurrentControllerType);
            }

            // Updated on every type change, including changes that did not raise the event, so the
            // same change is not reported again next frame.
            lastControllerType = CurrentControllerType;
        }
    }

    public void SetXAxisInvert(bool inverted)
    {
        // Only the camera look axes are reversed. Movement and strategy axes are left as they are.
        CameraHorizontal.SetAxisReversal(inverted);
    }

    public void SetYAxisInvert(bool inverted)
    {
        CameraVertical.SetAxisReversal(inverted);
    }

    public float LookHorizontalSensitivity { get; private set; }
    public float LookVerticalSensitivity { get; private set; }

    /// <summary>
    /// Throws if the action is missing from actionMapsAsset. Otherwise it returns the first map in
    /// the named category whose layoutId equals the saved layout, or null. With no saved layout
    /// that id is 0.
    /// </summary>
    public ControllerMap GetMapForAction(ControllerType controllerType, string action)
    {
        if (!actionMapsAsset.ActionMaps.TryGetValue(action, out var mapName))
        {
            throw new Exception("Map name not found for action: " + action);
        }
        return PlayerInput.controllers.maps.GetMapsInCategory(controllerType, 0, mapName).FirstOrDefault(x => x.layoutId == Layout.GetCurrentLayoutID(controllerType));
    }

    /// <summary>
    /// Classifies the active controller. Keyboard and mouse return KeyboardAndMouse, and joystick
    /// or custom controllers are matched by hardware GUID against the two configured values, with
    /// Custom as the fallback.
    /// </summary>
    public InputLibrary GetInputLibrary()
    {
        if (!Game.Input.JoystickControl)
        {
            return InputLibrary.KeyboardAndMouse;
        }

        // With no active controller the default Guid is compared.
        var guid = CurrentController?.hardwareTypeGuid ?? default;

        if (guid == new Guid(xOneJoystickGUID))
        {
            return InputLibrary.XOneController;
        }

        if (guid == new Guid(dualShockJoystickGUID))
        {
            return InputLibrary.DualShockController;
        }

        return InputLibrary.Custom;
    }

    public void ClearInputIconsCache()
    {
        Icons.ClearCache();
    }

    #region Input axis sensitivity methods

    /// <summary>
    /// Applies to every input behavior of player 0. A user value of 2 sets the mouse axes to 0.2 ×
    /// 2 = 0.4 and the joystick and custom controller axes to 2.
    /// </summary>
    public void UpdateInputSensitivity(float userValue)
    {
        foreach (var behaviour in PlayerInput.controllers.maps.InputBehaviors)
        {
            behaviour.mouseXYAxisSensitivity = behaviour.mouseOtherAxisSensitivity = AxisBasicSensitivity * userValue;
            behaviour.joystickAxisSensitivity = behaviour.customControllerAxisSensitivity = 1f * userValue;
        }
    }

    public void UpdateLookHorizontalSensitivity(float userValue)
    {
        LookHorizontalSensitivity = userValue;
    }

    public void UpdateLookVerticalSensitivity(float userValue)
    {
        LookVerticalSensitivity = userValue;        
    }
    #endregion

    /// <summary>
    /// Writes every map of player 0 to its own XML file through InputDataSave.
    /// </summary>
    [ContextMenu("Save maps")]
    public void SaveMap()
    {
        foreach (var map in PlayerInput.controllers.maps.GetAllMaps())
        {
            InputDataSave.SaveControllerToXml(map);
        }
    }

    private static class InputDataSave
    {
        /// <summary>
        /// Logs and returns on a null map. Any exception while formatting or writing is logged
        /// instead of thrown, so SaveMap moves on to the next map.
        /// </summary>
        public static void SaveControllerToXml(ControllerMap controllerMap)
        {
            if (controllerMap == null)
            {
                Debug.LogError("Null map");
                return;
            }

            Debug.Log("Saved map: " + controllerMap.sourceMapId + " " + controllerMap.controllerType + " " + controllerMap.layoutId + " " + controllerMap.categoryId);
            try
            {
                // Parsing and re-serializing through XDocument writes the map XML indented.
                var xdoc = XDocument.Parse(controllerMap.ToXmlString());

                // The maps go to a Maps folder under the user's Personal folder.
                var targetDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Maps") + Path.DirectorySeparatorChar;

                // targetDirectory ends with a separator so the file name can be appended by plain
                // concatenation below.
                if (!Directory.Exists(targetDirectory))
                {
                    Directory.CreateDirectory(targetDirectory);
                }

                // The file name is controller type, layout id and category id. A keyboard map with
                // layout 0 and category 0 becomes "Keyboard 0 0.xml", and a later map with the
                // same three values overwrites it.
                File.WriteAllText(targetDirectory + controllerMap.controllerType + " " + controllerMap.layoutId + " " + controllerMap.categoryId + ".xml", xdoc.ToString());
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }
    }
}
