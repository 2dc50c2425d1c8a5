/*
 * Draws one order tile on a TV grid and handles clicks on it. SetData binds the recipe and its
 * TVUIOrdersChoice and takes sprites from that menu's TV. Each frame, Update turns the recipe's
 * elapsed time into a progress fraction, redraws the timer, bar and ribbon only when the
 * whole-second remaining time changes, and pulses a red overlay once time runs out. Clicking the
 * cancel cross removes the order from every TV; clicking the tile body is passed to the choice
 * menu. Start and OnDestroy subscribe and unsubscribe the refresh for the game's time-constraint
 * setting.
 */
using CS.GUI;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace CS.GUI.TV
{
    public class TVUIOrderIcon : MonoBehaviour, ITVDisplayable
    {

        public GameObject outline;

        public GUIContentMover contentMover;
        [SerializeField] GameObject ribbon;
        [SerializeField] GameObject redCross;
        [SerializeField] GameObject progressBar;
        [SerializeField] Button mainButton;
        [SerializeField] Button cancelButton;
        [SerializeField] RectTransform cancelRT;
        [SerializeField] RectTransform cancelTop;
        [SerializeField] RectTransform cancelLeft;
        [SerializeField] RectTransform cancelTopForward;
        [SerializeField] TVUIPinToHUDIcon pinToHUDIcon;
        [SerializeField] RectTransform buttonRT;
        [SerializeField] RectTransform buttonLeftSideRT;
        [SerializeField] RectTransform buttonTopSideRT;
        [SerializeField] RectTransform buttonTopForwardideRT;
        [SerializeField] Text name;
        [SerializeField] Text timer;
        [SerializeField] Image image;
        [SerializeField] Image timerBackground;
        [SerializeField] Image background;
        [SerializeField] Image mask;
        [SerializeField] Image progress;
        [SerializeField] Image subzeroBar;
        [SerializeField] Image specialIcon;

        private TVUIOrdersChoice choiceMenu;

        public LayoutElement layout;

        public TVUIPerkTimeAnimation anim;

        /// <summary>
        /// int.MaxValue forces the first Update to draw the timer; -1 forces the first border
        /// colour to be set.
        /// </summary>
        int lastTime = int.MaxValue; 
        int lastBorderType = -1;

        /// <summary>
        /// A null setting counts as constrained, so only an explicit false hides the ribbon and
        /// progress bar.
        /// </summary>
        private bool isTimeConstrained => Game.CurrentClassicGameService.StandardTime.IsRecipeTimeConstrained == true || Game.CurrentClassicGameService.StandardTime.IsRecipeTimeConstrained == null;
        private TVUI.SpritesBase spritesToUse;

        public bool Modified;

        public Recipe recipe;

        private void Start()
        {
            if (Game.CurrentClassicGameService.StandardTime.IsNotNull())
            {
                Game.CurrentClassicGameService.StandardTime.RecipeTimeConstrainChanged += RefreshIconElements;
            }
        }

        public void SetData(Recipe r, TVUIOrdersChoice choiceMenu)
        {
            recipe = r;

            this.choiceMenu = choiceMenu;

            pinToHUDIcon.Inject(choiceMenu, recipe, true);

            spritesToUse = choiceMenu.TV.Sprites;

            (name as AutoLocalizedText).text = "recipe_" + recipe.ID;
            if (r.image)
            {
                image.sprite = r.image;
                image.enabled = true;

            }
            else { image.enabled = false; }
            // Drawn at once with the current Modified value; after the frame ends the special icon
            // is set, which may change Modified, and the graphics are drawn again to match.
            SetGraphics(false, Modified);

            Game.Coroutines.StartWaitForEndOfFrame( () => {
                SetSpecialIcon(r, false);
                SetGraphics(false, Modified);
            });

            RefreshIconElements(isTimeConstrained);

            // The cancel cross appears only for cancelable recipes, and HandleInput checks it only
            // while it is active.
            redCross.SetActive(r.IsCancelable);

            contentMover.realParent = transform;
        }

        private void SetSpecialIcon(Recipe r, bool highlighted)
        {

            LanleTix.TemporalSingleton<SpecialOrderIcon>.Me.SetSpecialIcon(r, specialIcon, highlighted);

            // A tile counts as modified exactly when the special-icon service gave it a sprite;
            // SetGraphics then uses the modified mask and backgrounds.
            Modified = specialIcon.sprite != null;
        }

        public void RefreshIconElements(bool isRecipeTimeConstrained)
        {
            ribbon.SetActive(isRecipeTimeConstrained);
            progressBar.SetActive(isRecipeTimeConstrained);
        }

        public void SetHighlight(bool highlight)
        {

            Game.Coroutines.StartWaitForEndOfFrame(() => {
                SetSpecialIcon(recipe, highlight);
            });
        }

        void SetGraphics(bool highlighted, bool modified)
        {
            if (modified)
            {
                SetMask(spritesToUse.modifiedMask);
                if (highlighted)
                {
                    SetBackground(spritesToUse.modifiedHighlightedBackground);
                }
                else
                {
                    SetBackground(spritesToUse.modifiedStandardBackground);
                }
            }
            else
            {
                SetMask(spritesToUse.standardMask);
                if (highlighted)
                {
                    SetBackground(spritesToUse.highlightedBackground);
                }
                else
                {
                    SetBackground(spritesToUse.standardBackground);
                }
            }
        }

        /// <summary>
        /// Maps the remaining fraction to a tier: above 0.5 green, above 0.2 yellow, above 0
        /// orange, otherwise subzero. A value of 0.35 gives yellow. Sprites are changed only when
        /// the tier differs from the last one applied.
        /// </summary>
        public void SetBordersByProgress(float value)
        {
            int time = 0;
            if (value > 0.5f)
            {
                time = 3;
            }
            else if (value > 0.2f)
            {
                time = 2;
            }
            else if (value > 0)
            {
                time = 1;
            }
            else
            {
                time = 0;
            }

            if (time != lastBorderType)
            {
                switch (time)
                {
                    case 3:
                        SetBarGraphics(spritesToUse.green);
                        SetRibbon(spritesToUse.iconRibbons.green);
                        break;
                    case 2:
                        SetBarGraphics(spritesToUse.yellow);
                        SetRibbon(spritesToUse.iconRibbons.yellow);
                        break;
                    case 1:
                        SetBarGraphics(spritesToUse.orange);
                        SetRibbon(spritesToUse.iconRibbons.orange);
                        break;
                    case 0:
                        SetBarGraphics(spritesToUse.subzero);
                        SetRibbon(spritesToUse.iconRibbons.subzero);
                        break;
                }
                lastBorderType = time;
            }
        }

        /// <summary>
        /// A positive value scales the bar to that share of its parent's width, so a 200-wide
        /// parent and 0.25 give 50. Zero or below fills the full width, which the subzero tier
        /// shows with its own sprite.
        /// </summary>
        public void SetProgress(float value)
        {
            if (value > 0)
                (progress.rectTransform).SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, (progress.rectTransform.parent.GetComponent<RectTransform>()).rect.width * value);

            else
                (progress.rectTransform).SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, (progress.rectTransform.parent.GetComponent<RectTransform>()).rect.width);


        }

        void SetBackground(Sprite s)
        {
            background.sprite = s;
        }

        void SetRibbon(Sprite s)
        {
            timerBackground.sprite = s;
        }

        void SetMask(Sprite s)
        {
            mask.sprite = s;
        }

        public void TriggerOutline(bool active)
        {
            Debug.Log("setting outline to: " + active);
            outline.gameObject.SetActive(active);
        }

        public void SetBarGraphics(Sprite s)
        {
            progress.sprite = s;
        }

        /// <summary>
        /// While progress is positive and the overlay is already transparent, nothing changes.
        /// Below zero, the alpha pulses between 0 and 1 as the remaining time goes further
        /// negative: a time of -3 gives PingPong(1.5, 1) = 0.5. Otherwise the alpha is reset to 0.
        /// </summary>
        public void UpdateSubzeroSprite(float time, float progress)
        {
            if (progress > 0 && subzeroBar.color.a == 0) { return; }
            var col = subzeroBar.color;
            if (progress < 0)
            {
                float alpha = 0;
                if (time < 0)
                    alpha = Mathf.PingPong(-time * .5f, 1);

                if (subzeroBar.color.a != alpha)
                {
                    col.a = alpha;

                }
            }
            else if (subzeroBar.color.a != 0)
            {
                col.a = 0;
            }

            subzeroBar.color = col;
        }

        void Update()
        {
            // Fraction of the estimate still left: an estimate of 120 with 30 used gives 0.75, and
            // time past the estimate makes it negative.
            var value = (recipe.EstimatedTime - recipe.currentTime) / recipe.EstimatedTime;

            int estimatedtime = (int)recipe.RemainingTime;
            if (estimatedtime != lastTime)
            {
                timer.text = Recipe.TimeToMinuteString(recipe.RemainingTime);

                SetBordersByProgress(value);
                SetProgress(value);
                lastTime = estimatedtime;
            }
            UpdateSubzeroSprite(recipe.RemainingTime, value);

            // While any generic window is open, the tile ignores clicks but keeps updating its
            // timer.
            if (GUIGenericWindow.AnyWindowActive) { return; }
            HandleInput();
        }

        private void HandleInput()
        {
            // Hovering the pin-to-HUD icon blocks the tile's own clicks.
            if(pinToHUDIcon.IsHovered)
            {
                return;
            }

            // Joystick players confirm with UIAccept; others use left click.
            var input = Game.Input.JoystickControl ? Game.Input.UIAccept : Game.Input.LeftClick;

            // The cancel cross is checked first, so a click over both areas cancels rather than
            // opening the recipe.
            if (redCross.activeSelf && TVUIHelper.CursorInCircle(choiceMenu, cancelRT, cancelTop, cancelLeft, cancelTopForward) && input.GetButtonDown())
            {
                CancelRecipe();
            }
            else if (CursorHoveringButton && input.GetButtonDown())
            {
                Click();
            }
        }

        public void Click()
        {
            choiceMenu.ReactToClick(this);
        }

        /// <summary>
        /// Drops the recipe from the current orders, then removes its tile from every TV, which
        /// also raises TVUI.onOrderRemove.
        /// </summary>
        public void CancelRecipe()
        {
            RecipesManager.Me.currentRecipes.Remove(recipe);
            TVUI.RemoveOrder(recipe);
        }

        public GUIContentMover GetContentMover() { return this.contentMover; }

        public Transform GetTransform()
        {
            return this.transform;
        }

        public Recipe GetRecipe()
        {
            return this.recipe;
        }

        public void HideRibbon()
        {
            timerBackground.gameObject.SetActive(false);
        }

        /// <summary>
        /// The hit area is a circle around the button centre whose radius is the distance to the
        /// left-side marker. It counts only while the TV cursor is visible and the camera faces the
        /// button's front.
        /// </summary>
        private bool CursorHoveringButton => choiceMenu.TV.cursorSprite.gameObject.activeInHierarchy && Vector3.Dot(Camera.main.transform.forward, buttonTopSideRT.transform.position - buttonTopForwardideRT.transform.position) > 0 && buttonRT.InverseTransformPoint(choiceMenu.TV.cursorSprite.position).magnitude < buttonRT.InverseTransformPoint(buttonLeftSideRT.position).magnitude;

        /// <summary>
        /// Unsubscribes from the time-constraint event, tells the pin icon its tile is gone, and
        /// destroys the content mover's GameObject with the tile.
        /// </summary>
        private void OnDestroy()
        {
            if (Game.CurrentClassicGameService.StandardTime.IsNotNull())
            {
                Game.CurrentClassicGameService.StandardTime.RecipeTimeConstrainChanged -= RefreshIconElements;
            }
            pinToHUDIcon.OnRegularOrderIconDestroy();
            Destroy(contentMover.gameObject);
        }
    }
}
