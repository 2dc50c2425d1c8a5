/*
 * Slides a pinned-recipe panel horizontally between an off-screen and an on-screen local x
 * position. Pin and unpin events record whether the player wants the panel. Photo mode and any
 * open generic window suppress it, and the handbook toggle button flips isWindowOpen. Each frame,
 * Update first picks the slide direction from that state. It then advances a timer by unscaled
 * time in that direction and eases the position with SmoothStep, and finally updates the hint
 * object and arrow. Event subscriptions live only between OnEnable and OnDisable.
 */
using CS.GUI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BaseGamePinnedRecipe : MonoBehaviour
{
 #region Serialized Fields ################################
 [SerializeField] private GUIPinnedRecipeView pinnedRecipeView;
 [SerializeField] private GameObject         hidingRecipeHint;
 [SerializeField] private Image              arrowImage;

 [SerializeField] private float       pinnedRecipePanelSlideTime = 0.3f;
 [SerializeField] private RectTransform guiViewParent;
 [SerializeField] private float       paddingHorizontal = 50;
 #endregion ############################### Serialized Fields

 private float panelOnScreenXLocal;
 private float panelOffScreenXLocal;

 private bool  isPhotoModeOpen;
 private bool  playerWantsPanelToBeOpen;
 /// <summary>
 /// Values are -1 and +1 and are used as the sign of each timer step.
 /// </summary>
 private PanelAnimationDirection xDirection = PanelAnimationDirection.OffScreen;
 private bool  isWindowOpen = false;

 /// <summary>
 /// 0 means fully off-screen, 1 fully on-screen.
 /// </summary>
 private float progressAlongCurve01 = 0.0f;
 /// <summary>
 /// Only progress is clamped. The timer can end a slide slightly past 0 or past the slide time.
 /// </summary>
 private float timer = 0.0f;

 #region Init ###################################################
 void OnEnable()
 {
  TVUIPinToHUDIcon.PinRecipeToHUDRequested   += OnRecipePinRequested;
  TVUIPinToHUDIcon.UnpinRecipeFromHUDRequested += OnUnpinRecipeRequested;
  PhotoModeEffects.OnTurnOn += OnPhotoModeTurnOn;
  PhotoModeEffects.OnTurnOff += OnPhotoModeTurnOff;
 }
 private void OnRectTransformDimensionsChange()
 {
  // Forcing bypasses the at-rest early return, so the current progress is reapplied to the new
  // positions. This also advances the timer by one frame's step.
  ComputeOnAndOffScreenPositions();
  HandlePanelPositioning(true);
 }
 void OnDisable()
 {
  TVUIPinToHUDIcon.PinRecipeToHUDRequested   -= OnRecipePinRequested;
  TVUIPinToHUDIcon.UnpinRecipeFromHUDRequested -= OnUnpinRecipeRequested;
  PhotoModeEffects.OnTurnOn -= OnPhotoModeTurnOn;
  PhotoModeEffects.OnTurnOff -= OnPhotoModeTurnOff;
 }
 #endregion ################################## Init

 #region Update ##################################################
 private void Update()
 {
  HandlePanelState();
  HandlePanelPositioning();
  ToggleRecipeHintVisibility();
  TogglePanelVisibility();
 }

 void TogglePanelVisibility()
 {
  // Acts on button release. The direction set here is recomputed from isWindowOpen by
  // HandlePanelState on the next frame.
  if (Game.Input.ShelterHandbookToggle.GetButtonUp())
  {
   if (isWindowOpen) { AnimateOffScreen(); isWindowOpen = false;}
      else { AnimateOnScreen(); isWindowOpen = true;}
   
  }
 }

 private void HandlePanelState()
 {
   // Despite its name, this is also true when the player closed the panel with the toggle.
   bool windowOrCameraIsOpen = isPhotoModeOpen || GUIGenericWindow.AnyWindowActive || !isWindowOpen;
   if (playerWantsPanelToBeOpen && !windowOrCameraIsOpen) //has recipe, no open inventory and not in camera mode
   {
    AnimateOnScreen();

    if (!hidingRecipeHint.activeSelf)
    {
     hidingRecipeHint.SetActive(true);
    }
   }
   else
   {
    AnimateOffScreen();
   }
 }
 private void HandlePanelPositioning(bool force=false)
 {
  if (!force)
  {
   // At rest in the current direction, nothing moves and the timer stops growing.
   if ((progressAlongCurve01 <= 0.0f && xDirection == PanelAnimationDirection.OffScreen) ||
    (progressAlongCurve01 >= 1.0f && xDirection == PanelAnimationDirection.OnScreen))
   {
    return;
   }
  }

  // Example: slide time 0.3 and 0.1 s frames moving on-screen give timer 0.1, 0.2, 0.3 and
  // progress 0.33, 0.67, 1.
  timer += Time.unscaledDeltaTime * (int)xDirection;
  progressAlongCurve01 = Mathf.Clamp01(timer / pinnedRecipePanelSlideTime);
  
  Vector3 newPosition = guiViewParent.transform.localPosition;
  // SmoothStep eases both ends. Progress 0.5 lands exactly midway between the two positions.
  newPosition.x = Mathf.SmoothStep(panelOffScreenXLocal, panelOnScreenXLocal, progressAlongCurve01);
  guiViewParent.transform.localPosition = newPosition;
 }

 private void AnimateOnScreen()
 {
  // Recomputed on every call because Update calls this every frame and the panel size may change.
  ComputeOnAndOffScreenPositions();
  xDirection = PanelAnimationDirection.OnScreen;
 }

 private void AnimateOffScreen()
 {
  ComputeOnAndOffScreenPositions();
  xDirection = PanelAnimationDirection.OffScreen;
 }

 #endregion ################################ Update

 #region Signal Receivers ############################
 private void OnRecipePinRequested(Recipe recipe)
 {
  playerWantsPanelToBeOpen = true;
  pinnedRecipeView.SetupForRecipe(recipe);
  hidingRecipeHint.SetActive(true);
  // Pinning a recipe also reopens a panel the player had toggled closed.
  isWindowOpen = true;
 }

 private void OnUnpinRecipeRequested()
 {
  playerWantsPanelToBeOpen = false;
  hidingRecipeHint.SetActive(false);
 }

 private void OnPhotoModeTurnOn()
 {
  isPhotoModeOpen = true;
 }

 private void OnPhotoModeTurnOff()
 {
  isPhotoModeOpen = false;
 }

 #endregion #################### Signal Receivers

 #region Positioning Methods ###########################

 private void ComputeOnAndOffScreenPositions()
 {
  // Example: width 400 with pivot 0.5 gives an on-screen x of 200. Off-screen is -400*0.5-50 =
  // -250 with padding 50, so the right edge sits 50 units left of x 0.
  panelOnScreenXLocal = guiViewParent.rect.width * guiViewParent.pivot.x;
  panelOffScreenXLocal = -guiViewParent.rect.width * (1.0f - guiViewParent.pivot.x) - paddingHorizontal;
 }

 #endregion ######################## Positioning Methods

 private void CheckArrowDirection()
 {

   if (isWindowOpen)
   {
    // Mirrors the arrow horizontally while the panel is open.
    arrowImage.transform.localScale = new Vector3(-1f,1f,1f);
   } else
   {
    arrowImage.transform.localScale = new Vector3(1f,1f,1f);
   }

 }

 private void ToggleRecipeHintVisibility()
 {
  bool shouldShowHint = playerWantsPanelToBeOpen;
  bool isCamOrCrafting = GUIGenericWindow.AnyWindowActive || isPhotoModeOpen;

  // Photo mode or any generic window hides the hint regardless of pin state.
  if (isCamOrCrafting) 
  {
   hidingRecipeHint.SetActive(false);
   return;
  }
  // When nothing is pinned, the hint is left as is. OnUnpinRecipeRequested is what hides it.
  if (shouldShowHint)
  {
   hidingRecipeHint.SetActive(true);
   CheckArrowDirection();
  }
 }
 enum PanelAnimationDirection
 {
  OffScreen = -1,
  OnScreen  = 1,
 }
}
