/*
 * Runs one in-world TV screen that the player aims at with a cursor projected from the mouse, and
 * keeps a static registry of every live TV so that order changes reach all screens at once. Each
 * instance registers itself in Awake and leaves the registry in OnDestroy; the static order
 * methods loop over that list and forward to each TV's orders panel. Every frame, Update moves the
 * cursor sprite onto the screen's plane, feeds its screen position to a FakeCanvasPointer while it
 * is inside the screen rectangle, and switches between the order grid and the recipe-info view.
 * ToggleSkipTime picks which of the perks panel and the day-skip panel are shown for the current
 * day phase.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI.TV
{
    public class TVUI : MonoBehaviour
    {
        /// <summary>
        /// Shared registry walked by the static helpers below; RegisterUI ignores duplicates, so an
        /// instance appears at most once.
        /// </summary>
        private static List<TVUI> all = new List<TVUI>();

        /// <summary>
        /// Raised by RemoveOrder only after every TV has dropped the order.
        /// </summary>
        public static event Action<Recipe> onOrderRemove;

        public static void UnregisterUI(TVUI to) { all.Remove(to); }
        public static void RegisterUI(TVUI to)
        {
            if (!all.Contains(to))
            {
                all.Add(to);
            }
        }
        public static List<TVUI> GetTVs() { return all; }

        /// <summary>
        /// True when the dot product of the TV's and the player's forward directions is zero or
        /// negative; Update then does nothing for this TV.
        /// </summary>
        private bool IsNotVisible => Vector3.Dot(transform.forward.normalized, Player.Me.transform.forward.normalized) is <= 0 and >= -1;
        /// <summary>
        /// Set by ShowRecipeInfo and cleared by ShowGrid; ShowingRecipeInfoInAnyTV reads it.
        /// </summary>
        private bool ClickedOnOrder { get; set; }
        /// <summary>
        /// True only when a photo camera exists and is enabled; a missing camera counts as
        /// unlocked.
        /// </summary>
        public bool Locked => Game.KitchenServices.KitchenInput.PhotoCamera?.CameraEnabled ?? false;

        private enum TVUIMode
        {
            IconGrid,
            RecipeInfo,
            Video
        }

        [Serializable]
        public class SpritesBase
        {
            [Header("Backgrounds")]
            public Sprite standardBackground;
            public Sprite modifiedStandardBackground;
            public Sprite highlightedBackground;
            public Sprite modifiedHighlightedBackground;
            [Header("Masks")]
            public Sprite standardMask;
            public Sprite modifiedMask;
            [Header("Bars")]
            public Sprite green;
            public Sprite yellow;
            public Sprite orange;
            public Sprite subzero;
            public Sprite pulsating;
            public RibbonsBase iconRibbons;
            public RibbonsBase recipeRibbons;

            [Serializable]
            public class RibbonsBase
            {
                public Sprite green;
                public Sprite yellow;
                public Sprite orange;
                public Sprite subzero;
            }
        }

        [SerializeField] public SpritesBase Sprites;
        [SerializeField] private Transform top;
        [SerializeField] private Transform bottom;
        [SerializeField] private Transform topForward;
        [SerializeField] private Transform left;
        [SerializeField] private GameObject locker;
        [SerializeField] private GameObject desktop;

        public Transform cursorSprite;
        public GameObject cursorArrow;
        public GameObject cursorScroll;
        private FakeCanvasPointer pointer;
        private TVUIMode CurrentMode { get; set; }
        private bool lockVideo;
        /// <summary>
        /// Plane of the screen face, cached by SetAimingPlane and used to place the cursor.
        /// </summary>
        private Plane aimingPlane;

        public TVUIOrdersChoice orders;
        public TVUIRecipeInfo recipeInfo;

        public TVUIDaySkipping daySkipPanel;
        [SerializeField]private TVUIDaySkipping daySkipPanelSmall;

        /// <summary>
        /// Player must be closer than this distance, in world units, for the cursor and clicks to
        /// work.
        /// </summary>
        private const float activityDistance = 1.85f;

        /// <summary>
        /// True if any registered TV has the cursor inside its screen while the player is within
        /// reach.
        /// </summary>
        public static bool CursorIsOverAnyTV
        {
            get
            {
                foreach (var tv in all)
                {
                    if (tv.CursorIsInRectangle && tv.PlayerInRange)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        private bool CursorWasInRect;
        /// <summary>
        /// True if any TV within the player's reach is showing a recipe opened by clicking an
        /// order.
        /// </summary>
        public static bool ShowingRecipeInfoInAnyTV
        {
            get
            {
                foreach (var tv in all)
                {
                    if (tv.ClickedOnOrder && tv.PlayerInRange)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        private void Awake()
        {
            RegisterUI(this);
        }

        private void OnDisable()
        {
            pointer?.OnDisable();
        }

        private void OnDestroy()
        {
            UnregisterUI(this);
        }

        public static void CreateOrder(Recipe recipe)
        {
            foreach (var tv in all)
            {
                tv.orders.CreateOrder(recipe);
            }
        }

        /// <summary>
        /// A recipe already pinned by ID is ignored, so each template is added to the TVs only
        /// once. The ID is stored in the pinned list before the loop, so Update treats the recipe
        /// as still valid when a TV shows its details.
        /// </summary>
        public static void CreateRecipeTemplate(Recipe recipe)
        {
            if (RecipesManager.Me.pinnedRecipeTemplates.Contains(recipe.ID)) { return; }
            
            recipe.ShouldDiscardNotification = false;
            recipe.recipeModifiers = null; // No Critic AT HOME!
            RecipesManager.Me.pinnedRecipeTemplates.Add(recipe.ID);
            foreach (TVUI tv in all)
            {
                tv.orders.CreateRecipeTemplate(recipe);
            }
        }


        /// <summary>
        /// Every TV removes the order before onOrderRemove subscribers run.
        /// </summary>
        public static void RemoveOrder(Recipe recipe)
        {

            foreach (var tv in all)
            {
                tv.orders.RemoveOrder(recipe);
            }

            onOrderRemove?.Invoke(recipe);
        }

        public static void ClearOrders()
        {
            foreach (var tv in all)
            {
                tv.orders.ClearOrders();
            }
        }

        /// <summary>
        /// Straight-line distance from the player to the TV, compared against activityDistance.
        /// </summary>
        private bool PlayerInRange => (Player.Me.transform.position - transform.position).magnitude < activityDistance;

        /// <summary>
        /// The screen is treated as a rectangle centred on this transform's local origin: the left
        /// marker's local x gives the half-width and the top marker's local y gives the
        /// half-height. With left at x = -0.5 and top at y = 0.3, a cursor at local (0.2, -0.1) is
        /// inside. The camera must also face the screen, checked through the vector from topForward
        /// to top.
        /// </summary>
        private bool CursorIsInRectangle
        {
            get
            {
                var localCursorPoint = transform.InverseTransformPoint(cursorSprite.position);
                var left = transform.InverseTransformPoint(this.left.position);
                var top = transform.InverseTransformPoint(this.top.position);

                return cursorSprite.gameObject.activeInHierarchy &&
                    Vector3.Dot(Camera.main.transform.forward, this.top.transform.position - topForward.transform.position) > 0 &&
                    localCursorPoint.x > left.x && localCursorPoint.x < -left.x &&
                    localCursorPoint.y < top.y && localCursorPoint.y > -top.y;
            }
        }

        void Start()
        {
            // Uses the GraphicRaycaster on this same GameObject.
            pointer = new FakeCanvasPointer(GetComponent<GraphicRaycaster>());
            // The plane is computed once here; call SetAimingPlane again if the TV is moved.
            SetAimingPlane();
            // CurrentMode already holds its default value IconGrid, so this call does not change
            // which panels are active.
            SetMode(TVUIMode.IconGrid);
        }

        public void SetAimingPlane()
        {
            // Normal points from the top marker toward topForward, and the plane passes through
            // the top marker.
            aimingPlane = new Plane((topForward.position - top.position).normalized, top.position);
        }

        void Update()
        {
            if (GameManager.Paused || GameManager.Me.IsMenu || IsNotVisible) { return; }

            // Outside the grid, fall back to it when the recipe on screen is neither a current
            // order nor a pinned template.
            if (CurrentMode != TVUIMode.IconGrid && !RecipesManager.Me.currentRecipes.Contains(recipeInfo.Recipe) && !RecipesManager.Me.pinnedRecipeTemplates.Contains(recipeInfo.Recipe.ID) )
            {
                SetMode(TVUIMode.IconGrid);
            }

            lockVideo = false;
                
            // While the photo camera is on, the locker overlay covers the screen and all cursor
            // handling stops.
            if (Locked)
            {
                if (!locker.activeSelf) { locker.SetActive(true); }
                return;
            }

            if (locker.activeSelf) { locker.SetActive(false); }

            // The cursor exists only while the desktop is shown and the player is in reach;
            // otherwise it is hidden and any hover state is cleared.
            if( desktop.activeInHierarchy && PlayerInRange )
            {
                if (!cursorSprite.gameObject.activeSelf)
                {
                    cursorSprite.gameObject.SetActive(true);
                }

                cursorSprite.position = CastMouseOnPlane();

                if (CursorIsInRectangle)
                {
                    CursorWasInRect = true;
                    pointer.Update(FpsCamera.Me.normalCamera.WorldToScreenPoint(cursorSprite.position));
                    // The scroll cursor is used when the pointer can scroll and either the order
                    // grid is active with more than 6 orders or the grid is not active. Without a
                    // scroll object the arrow is always used.
                    var useScrolls = pointer.CanScroll && (orders.gameObject.activeInHierarchy && orders.Count > 6 || orders.gameObject.activeInHierarchy == false) && cursorScroll != null;
                    if (cursorScroll != null) { cursorScroll.SetActive(useScrolls); }
                    if (cursorArrow != null) { cursorArrow.SetActive(!useScrolls); }
                    // Right-click steps back one level: recipe info returns to the grid, video
                    // returns to recipe info. It needs the RightClickTV ability.
                    if (Game.Input.RightClick.GetButtonDown() && Player.Me.HasAbilityForSchool(PlayerActionAbility.RightClickTV))
                    {
                        if(CurrentMode== TVUIMode.RecipeInfo)
                        {
                            ShowGrid();
                        }
                        else if (CurrentMode == TVUIMode.Video)
                        {
                            SetMode(TVUIMode.RecipeInfo);
                        }
                    }
                }
                else
                {
                    cursorSprite.gameObject.SetActive(false);
                    HoverOut();
                }
            }
            else
            {
                if (cursorSprite.gameObject.activeSelf)
                {
                    cursorSprite.gameObject.SetActive(false);
                }
                HoverOut();
            }
        }

        /// <summary>
        /// Runs its cleanup only once per exit from the screen, because CursorWasInRect is set
        /// again only while the cursor is inside.
        /// </summary>
        private void HoverOut()
        {
            if (CursorWasInRect)
            {
                CursorWasInRect = false;
                DeactivateExtraFunctions();
            }
        }

        private void DeactivateExtraFunctions()
        {
            orders.DeactivatePerkWindows();
        }

        private Vector3 CastMouseOnPlane()
        {
            // The mouse position is moved 20 pixels down before the ray is cast, so the cursor
            // sprite sits below the pointer tip.
            var ray = FpsCamera.Me.normalCamera.ScreenPointToRay(Input.mousePosition - new Vector3(0, 20, 0));
            aimingPlane.Raycast(ray, out float enter);
            return ray.origin + ray.direction * enter;
        }

        public void ShowGrid()
        {
            SetMode(TVUIMode.IconGrid);
            ClickedOnOrder = false;
        }

        public void ShowRecipeInfo(Recipe r)
        {
            SetMode(TVUIMode.RecipeInfo);
            this.recipeInfo.SetData(r);
            this.lockVideo = true;
            ClickedOnOrder = true;
        }

        /// <summary>
        /// Only a real change of mode swaps panels, and only IconGrid and RecipeInfo have a case
        /// here; any other value leaves the mode and the objects unchanged.
        /// </summary>
        private void SetMode(TVUIMode mode)
        {
            if (CurrentMode != mode)
            {
                switch (mode)
                {
                    case TVUIMode.IconGrid:
                        CurrentMode = mode;
                        SwitchOffAllObjects();
                        this.orders.gameObject.SetActive(true);
                        break;
                    case TVUIMode.RecipeInfo:
                        CurrentMode = mode;
                        SwitchOffAllObjects();
                        this.recipeInfo.gameObject.SetActive(true);
                        break;
                }
            }
        }

        void SwitchOffAllObjects()
        {
            this.orders.gameObject.SetActive(false);
            this.recipeInfo.gameObject.SetActive(false);
        }

        public static void ToggleOptionToSkipTime()
        {
            foreach (var tv in all)
            {
                tv.ToggleSkipTime();
            }
        }

        /// <summary>
        /// Tutorial, cooking school and sandbox always show the perks and hide the skip panel.
        /// Otherwise Preparation and Clean swap the perks for the skip panel, Serve shows both, and
        /// any other phase hides the skip panel.
        /// </summary>
        private void ToggleSkipTime()
        {
            var dayTime = Game.CurrentClassicGameService.StandardTime.GetCurrentDayTime;

            if (!(FirstPlayTutorial.Active || CS.CookingSchool.CookSchoolManager.Active || GameManager.Me.GameState.HasFlag(GameState.Sandbox)))
            {
                if (dayTime == DayTimeType.Preparation || dayTime == DayTimeType.Clean)
                {
                    orders.HidePerksPanel();
                    daySkipPanel.Show(dayTime);
                }
                else if (dayTime == DayTimeType.Serve)
                {
                    orders.ShowPerksPanel();
                    daySkipPanel.Show(dayTime);
                }
                else
                {
                    orders.ShowPerksPanel();
                    daySkipPanel.Hide();
                }
            }
            else
            {
                orders.ShowPerksPanel();
                daySkipPanel.Hide();
            }
        }
    }
}
