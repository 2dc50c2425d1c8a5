/*
 * Drives the checkout tablet: a main screen, a recipe list, a photo preview and a dish-analyzer
 * button backed by DishAnalyzerPerk. ShowRecipeChoice swaps the main screen for
 * TabletGUIRecipeChoice, whose picks come back to ChooseRecipe. ChooseRecipe either runs the perk
 * on the recipe, or returns to the main screen, opens the checkout door and starts transporting
 * the current container. Back restores the main screen and clears the analyzer state, and a clock
 * text follows game time minute by minute.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using DG.Tweening;

namespace CS.GUI.ScreenUI
{
    public class TabletGUI : MonoBehaviour
    {
        public GameObject mainScreen;
        public TabletGUIRecipeChoice recipeChoice;
        public RawImage photoModePreview;
        public WorldSpaceVirtualCursor virtualCursor;
        Vector2 _resolution = new Vector2(800, 540); //symulowana rozdzielczość ekranu

        public bool LockedOn { get; private set; }

        [SerializeField] private Button dishAnalyzerBtn;
        public Color DishAnalyzerCooldown;
        public Color DishAnalyzerActive;
        /// <summary>
        /// Set by ShowRecipes and read by ChooseRecipe; it is cleared by Back or after the perk
        /// runs.
        /// </summary>
        private bool DishAnalyzerPerkIsActive;
        private Action<Recipe> dishAnalyzerExecute;
        /// <summary>
        /// Set when a chosen recipe starts its transport; nothing in this class clears it.
        /// </summary>
        public bool DoorClosingIsBlocked = false;



        public enum Mode
        {
            MainMenu,
            Recipes,
            Dishes,
            Photo,
            DishAnalyzer
        }
        public Mode CurrentMode { get; private set; }

        [SerializeField] private GraphicRaycaster raycaster;

        void Awake()
        {
            recipeChoice.parent = this;

            if (virtualCursor == null)
                virtualCursor = GetComponentInChildren<WorldSpaceVirtualCursor>(true);
            // The cursor gets the raycaster, a fixed 800 by 540 resolution and a callback that
            // returns true only while the tablet is not locked on.
            virtualCursor.Init(raycaster, () => _resolution, () => !LockedOn, false);

            // The plane passes through top with its normal toward topForward; Start hands it to
            // the tooltip, so it must exist before Start runs.
            aimingPlane = new Plane((topForward.position - top.position).normalized, top.position);
        }


        private void InitDishAnalyzer()
        {
            if(dishAnalyzerBtn == null)
            {
                return;
            }

            // The button stays disabled until the perk reports that it is unlocked.
            dishAnalyzerBtn.interactable = false;

            if (SkillSystem.TryGetPerkStatic(out DishAnalyzerPerk perk))
            {
                if (perk.IsUnlock)
                {
                    ActivateButton();
                }
                else
                {
                    dishAnalyzerBtn.image.color = DishAnalyzerCooldown;
                    dishAnalyzerBtn.interactable = false;
                }
                // Unlock and reset re-enable the button, and each use puts it into the cooldown
                // colour; OnDestroy removes these handlers.
                perk.OnPerkUnlock += ActivateButton;
                perk.OnPerkReset += ActivateButton;
                perk.OnPerkUsed += CoolDown;

                dishAnalyzerExecute += perk.Execute;

                dishAnalyzerBtn.onClick.AddListener(ShowRecipes);
            }
            else
            {
                // Without the perk, the button is hidden.
                dishAnalyzerBtn.gameObject.SetActive(false);
                dishAnalyzerBtn.interactable = false;
            }
        }

        private void ActivateButton()
        {
            dishAnalyzerBtn.interactable = true;
            dishAnalyzerBtn.image.color = DishAnalyzerActive;
        
        }

        private void CoolDown()
        {
            dishAnalyzerBtn.interactable = false;
            dishAnalyzerBtn.image.color = DishAnalyzerCooldown;
        }

        public void ShowRecipes()
        {
            CurrentMode = Mode.DishAnalyzer;
            Debug.Log("DishAnalyzer");
            // ShowRecipeChoice resets CurrentMode to Recipes, so this flag is what ChooseRecipe
            // checks to send the pick to the perk.
            DishAnalyzerPerkIsActive = true;
            ShowRecipeChoice();

        }

        Plane aimingPlane;
        [Header("Tooltip")]
        [SerializeField] private Transform top;
        [SerializeField] private Transform topForward;
        [SerializeField] TooltipAgentWithVirtualCursor tooltip;

        void Start()
        {
            Game.CurrentGameService.Time.Register(TimeEventType.NextMinute, UpdateTime);
            // Called once now so the clock shows the time before the first minute tick.
            UpdateTime(Game.CurrentGameService.Time);

            tooltip.plane = aimingPlane;
            tooltip.virtualCursor = virtualCursor;
            InitDishAnalyzer();
        }

        void OnDestroy()
        {
            // The null-conditional skips unregistering when no time service is present.
            Game.CurrentGameService.Time?.Unregister(TimeEventType.NextMinute, UpdateTime);

            if (dishAnalyzerBtn == null)
            {
                return;
            }
            
            if (SkillSystem.TryGetPerkStatic(out DishAnalyzerPerk perk))
            {
                perk.OnPerkUnlock -= ActivateButton;
                perk.OnPerkReset -= ActivateButton;
                perk.OnPerkUsed -= CoolDown;

                dishAnalyzerBtn.onClick.RemoveListener(ShowRecipes);
            }
        }

        public void ShowRecipeChoice()
        {
            // With no container at the checkout, the tablet and the checkout are both exited
            // instead of showing the list.
            if (CheckoutStand.Me.currentContainer == null)
            {
                CheckoutStand.Me.Tablet.Exit();
                CheckoutStand.Me.ExitCheckout(false);
                return;
            }

            battery.SetActive(false);
            mainScreen.gameObject.SetActive(false);
            recipeChoice.Show();
            CurrentMode = Mode.Recipes;
        }

        public void ShowDishChoice()
        {
            CurrentMode = Mode.Dishes;
        }

        public void ShowPhotoMode()
        {
            CurrentMode = Mode.Photo;
            photoModePreview.gameObject.SetActive(true);
            CheckoutStand.Me.StartCoroutine(CheckoutStand.Me.OpenPhotoMode());
        }

        public void Back()
        {
            mainScreen.gameObject.SetActive(true);
            photoModePreview.gameObject.SetActive(false);
            recipeChoice.Hide();
            battery.SetActive(true);
            CurrentMode = Mode.MainMenu;
            // Clearing the flag here makes the next pick start a transport rather than run the
            // perk.
            DishAnalyzerPerkIsActive = false;
        }

        public void ChooseRecipe(Recipe r)
        {
            // The current container is read before any other step and is later handed to the
            // transport along the first path.
            var temp = CheckoutStand.Me.currentContainer;

            if (DishAnalyzerPerkIsActive && dishAnalyzerExecute != null)
            {
                // In analyzer mode the pick only feeds the perk: no door, no transport, and no
                // return to the main screen.
                HideCursor();
                dishAnalyzerExecute(r);
                DishAnalyzerPerkIsActive = false;
                return;
            }

            Back();
            CheckoutStand.Me.Door.Open();
            DoorClosingIsBlocked = true;
            CheckoutStand.Me.Transporter.StartTransport(r, temp, CheckoutStand.Me.Transporter.paths[0]);
        }

        public void ShowCursor() { virtualCursor.Show(); }
        public void HideCursor() { virtualCursor.Hide(); }
        public void LockOn()
        {
            virtualCursor.ShowAtCenter();
            // While LockedOn is true, the callback passed to the cursor in Awake returns false.
            LockedOn = true;
        }
        public void Unlock()
        {
            virtualCursor.Hide();
            LockedOn = false;
        }


        [SerializeField] private Text timeText;
        [SerializeField] private GameObject battery;

        void UpdateTime(ITimeService tm)
        {
            timeText.text = tm.GetHourMinuteString();
        }
    }
}
