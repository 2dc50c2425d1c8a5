/*
 * Offers recipes at the end of a day as buttons and closes once one is bought. OpenWindow opens
 * the panel and sizes its width by the number of recipes. It then destroys the old buttons,
 * creates one per recipe from a template and resets their scale. Next it computes a target
 * position for each button and starts a coroutine that slides them in from a shared start point.
 * Hovering a button fills and shows the info panel. Buying hides the virtual cursor and closes the
 * window. While enabled, controller changes switch between the virtual cursor and the system
 * cursor.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using CS.GUI.ScreenUI;
using CS.GUI.TV;
using Rewired;
using System.Linq;


namespace CS.GUI
{
    public class GUIUnlockRecipeAtEndDayManager : GUIGenericWindow
    {
        [Header("GUIUnlockRecipeAtEndDayManager")]
        [SerializeField]
        private GUIVirtualCursor virtualCursor;
        [SerializeField]
        private UnityEngine.UI.GraphicRaycaster graphicRaycaster;
        
        public List<ScreenGUIRecipeButton> RecipeButtons;
        public ScreenGUIRecipeButton ButtonTemplate;
        public TVUIRecipeInfo RecipesInfo;
        public Transform ParentForRecipeButtons;
        public RectTransform MainRectTransform;

        public float SizeXPx = 1100;
        public float MarginXPx = 50;
        public float AnimationSpeed = 0.5f;
        public float PivotMultiplerForRecipesButton = 0.3f;

        [Header("AnimationSettings")]
        public RectTransform StartPositionRecipeButton;

        public float TargetY = 0f;
        public CanvasGroup fader;


        /// <summary>
        /// One target per button, by index; filled by CalculateRecipeButtonPosition and read by
        /// StartShowAnimation.
        /// </summary>
        private List<Vector3> _targetPositionRecipeButton;


        private void Awake()
        {
            // Initialised with no lock condition, so the cursor moves whenever it is shown.
            virtualCursor.Init(graphicRaycaster);
        }

        void OnEnable()
        {
            Game.Input.OnControllerChanged += OnControllerChanged;
            // Applied once on enable so the cursor matches the device already in use.
            OnControllerChanged(Game.Input.CurrentControllerType);
        }

        void OnDisable()
        {
            Game.Input.OnControllerChanged -= OnControllerChanged;
        }

        void OnControllerChanged(ControllerType type)
        {
            // Keyboard and mouse hide the virtual cursor; joystick and custom controllers show it
            // at the centre. Other controller types change nothing.
            switch (type)
            {
                case ControllerType.Keyboard:
                case ControllerType.Mouse:
                    virtualCursor.Hide();
                    Game.KitchenServices.KitchenInput.SetCursor(false, true);
                    break;
                case ControllerType.Joystick:
                case ControllerType.Custom:
                    virtualCursor.ShowAtCenter();
                    Game.KitchenServices.KitchenInput.SetCursor(true, false);
                    break;
            }
        }

        /// <summary>
        /// The order matters: position calculation reads the panel width set by SetWindowSize and
        /// the button count from CreateRecipeButtons, and the animation needs those targets.
        /// </summary>
        public void OpenWindow(List<Recipe> recipesToShow)
        {
            OpenWindow();
            SetWindowSize(recipesToShow.Count);
            
            ClearRecipeButtons();
            CreateRecipeButtons(recipesToShow);
            ResetRecipeButtonsScale();
            CalculateRecipeButtonPosition();

            StartCoroutine(StartShowAnimation());
        }

        /// <summary>
        /// Width scales linearly with the count: with a maximum of 3 and SizeXPx 1100, two recipes
        /// give about 733 px.
        /// </summary>
        private void SetWindowSize(int recipeCount)
        {
            var ratio = SizeXPx * recipeCount / Constants.Me.MaxRecipesCountInUnlockRecipeAtEndDayManager;
            MainRectTransform.sizeDelta = new Vector2(ratio, MainRectTransform.sizeDelta.y);
        }

        private void CreateRecipeButtons(List<Recipe> recipesToShow)
        {
            foreach (var recipe in recipesToShow)
            {
                var newRecipeButton = Instantiate(ButtonTemplate);
                SetButtonReferences(ref newRecipeButton, recipe);
                RecipeButtons.Add(newRecipeButton);
            }
        }

        /// <summary>
        /// A null list is tolerated. The old buttons' GameObjects are destroyed and the list is
        /// replaced, so stale buttons never stay in it.
        /// </summary>
        private void ClearRecipeButtons()
        {
            if (RecipeButtons != null)
            {
                if (RecipeButtons.Count > 0)
                {
                    for (int i = 0; i < RecipeButtons.Count; i++)
                    {
                        Destroy(RecipeButtons[i].gameObject);
                    }
                }
            }

            RecipeButtons = new List<ScreenGUIRecipeButton>();
        }

        /// <summary>
        /// Both callbacks ignore their arguments. Hover shows info for the recipe r captured here,
        /// and buying any recipe just ends unlocking.
        /// </summary>
        private void SetButtonReferences(ref ScreenGUIRecipeButton button, Recipe r)
        {
            button.transform.SetParent(transform);
            System.Action<Recipe, bool> onEnter = (recipe, showUpgraded) =>
            {
                RecipesInfo.SetData(r);
                RecipesInfo.gameObject.SetActive(true);
            };

            System.Action<int> onBuy = recipeID => EndUnlocking();

            button.SetData(r, onEnter, onBuy);
        }

        /// <summary>
        /// Layouts exist only for one to three buttons; other counts log an error and add no
        /// targets. Example for three: with width 1100, a maximum of 3 and a margin of 50, x is
        /// about -316.7, 0 and 316.7. For two at multiplier 0.3, x is ±330.
        /// </summary>
        private void CalculateRecipeButtonPosition()
        {
            _targetPositionRecipeButton = new List<Vector3>();

            var width = MainRectTransform.rect.width;

            switch (RecipeButtons.Count)
            {
                case 1:
                    _targetPositionRecipeButton.Add(new Vector3(0, TargetY));
                    break;
                case 2:
                    _targetPositionRecipeButton.Add(new Vector3(-width * PivotMultiplerForRecipesButton, TargetY));
                    _targetPositionRecipeButton.Add(new Vector3(width * PivotMultiplerForRecipesButton, TargetY));
                    break;
                case 3:
                    _targetPositionRecipeButton.Add(new Vector3(-width / Constants.Me.MaxRecipesCountInUnlockRecipeAtEndDayManager + MarginXPx, TargetY));
                    _targetPositionRecipeButton.Add(new Vector3(0, TargetY));
                    _targetPositionRecipeButton.Add(new Vector3(+width / Constants.Me.MaxRecipesCountInUnlockRecipeAtEndDayManager - MarginXPx, TargetY));
                    break;
                default:
                    Debug.LogError("RecipeButtons positions are not specified " + RecipeButtons.Count, gameObject);
                    break;
            }
        }

        private void ResetRecipeButtonsScale()
        {
            foreach (var recipeButton in RecipeButtons)
            {
                recipeButton.transform.localScale = Vector3.one;
            }
        }

        /// <summary>
        /// Hides the virtual cursor and sets the system cursor before closing, whatever controller
        /// is active.
        /// </summary>
        private void EndUnlocking()
        {
            virtualCursor.Hide();
            Game.KitchenServices.KitchenInput.SetCursor(true, false);
            CloseWindow();
        }

        /// <summary>
        /// Every frame, each button lerps from its current position toward its target by an eased
        /// factor, so the motion compounds. lerpTime grows by deltaTime times AnimationSpeed, so at
        /// 0.5 the slide lasts about two seconds.
        /// </summary>
        private IEnumerator StartShowAnimation()
        {
            foreach (var recipeButton in RecipeButtons)
            {
                recipeButton.transform.localPosition = StartPositionRecipeButton.localPosition;
            }
            
            float lerpTime = 0;
            while (lerpTime < 1)
            {
                for (var i = 0; i < RecipeButtons.Count; i++)
                {
                    RecipeButtons[i].transform.localPosition = Vector3.Lerp(RecipeButtons[i].transform.localPosition,
                        _targetPositionRecipeButton[i], PresentationUtils.SinPow01WithMargins(lerpTime));
                }

                lerpTime += Time.deltaTime * AnimationSpeed;
                yield return null;
            }
        }
        
        private void Update()
        {
            // Cancel or right-click only hides the info panel; the window itself stays open.
            if (Game.Input.Cancel.GetButtonDown() || Game.Input.RightClick.GetButtonDown())
            {
                CloseRecipeInfo();
            }

            // Any key press switches to the same cursor setting as the keyboard and mouse path.
            if (Input.anyKeyDown)
            {
                Game.KitchenServices.KitchenInput.SetCursor(false, true);
            }
        }

        public void CloseRecipeInfo()
        {
            RecipesInfo.gameObject.SetActive(false);
        }
    }
}
