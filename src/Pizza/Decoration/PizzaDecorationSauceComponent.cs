/*
 * Drives the sauce ladle while a sauce-holding bemar is the input provider. Each step raycasts
 * from the camera to find the pizza in view, keeps the virtual cursor inside a circle around
 * screen centre, moves and tilts the ladle over the cursor's hit point, and pours sauce while the
 * left button is held. InitFromProvider must run first, because it takes the sauce stats from the
 * bemar and the ladle component from the locked stand. Before a spot change the ladle's leftover
 * grams go back to the bemar. After the change the ladle is refilled from the bemar and
 * initialExecuteProcess is armed, so the first pour takes a per-size amount out of the ladle.
 */
using System;
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using LanleTix;

namespace Pizza.Decoration
{
    public class PizzaDecorationSauceComponent : MonoBehaviour, IPizzaDecorationInputSystemComponent,
        IPizzaDecorationSpotEventsProvider
    {
        /// <summary>
        /// Layer name used by both raycasts in VirtualCursorRaycast, so only colliders on this
        /// layer can be hit.
        /// </summary>
        private const string INGREDIENT_MASK_NAME = "Ingredient";

        /// <summary>
        /// Height above the pizza hit point at which the ladle is placed on every step.
        /// </summary>
        private const float PIZZA_SAUCE_LADLE_OFFSET_Y_AXIS = 0.375f;
        /// <summary>
        /// Taken off the aim point's y before it is handed to SmoothRotateTo, so the ladle points
        /// slightly lower than the computed target.
        /// </summary>
        private const float PIZZA_SAUCE_ROTATE_TARGET_OFFSET_Y_AXIS = 0.3f;

        [SerializeField] private float moveSpeed = 1f;
        [SerializeField] private float rotateSpeed = 1.5f;
        [SerializeField] private float rotateInterpolationSpeed = 10f;
        [SerializeField] private float updateRotationSpeed = 0.0001f;
        [SerializeField] private string addSauceToPizzaSound = "sauce_pour";
        /// <summary>
        /// Subtracted from currentHitPosition in ResetLadleRotation, so the previous position
        /// starts 90 units above the hit. For example, a hit at (0,0,0) gives a previous position
        /// of (0,90,0).
        /// </summary>
        private readonly Vector3 initialPreviousHitOffset = new Vector3(0f, -90f, 0f);

        private PizzaDecorationLadleComponent pizzaDecorationLadleComponent;
        private Vector3 currentHitPosition;
        private Vector3 previousHitPoisition;
        private PizzaBase pizzaBase;
        /// <summary>
        /// Comes from the bemar in InitFromProvider and is cleared by Kill. While it is null there
        /// is no pouring, painting, refilling or handing back.
        /// </summary>
        private PizzaSauceStats sauceStats;

        /// <summary>
        /// Set by PizzaDecorationLadleSetup when the ladle holds grams and cleared after the first
        /// paint. While it is true, TryAddSauceToPizza deducts a per-size amount and TryPaint
        /// receives true.
        /// </summary>
        private bool initialExecuteProcess = false;
        /// <summary>
        /// Assigned only when Trigger activates. Until then VirtualCursorRaycast returns at once
        /// and the hit position never updates.
        /// </summary>
        private Camera mainCamera = null;


        public static event Action OnAddSauceToPizza;

        public event Action<bool> Triggered;

        /// <summary>
        /// Null when the locked stand is not a decoration stand or its current provider is not a
        /// bemar.
        /// </summary>
        private BemarBase CurrentSelectedBemar => PizzaDecorationStand.GetFlowManager()?.CurrentInputProvider as BemarBase;

        public PizzaDecorationInputSystemType SystemType => PizzaDecorationInputSystemType.Sauce;
        public bool CanUpdate => pizzaDecorationLadleComponent?.PizzaSauceLadle != null;
        public bool IsTriggered { get; private set; }
        /// <summary>
        /// Id of the PaintData under the hit pizza's sauce controller, or -1 when there is none. It
        /// is refreshed on every camera raycast hit.
        /// </summary>
        public int PizzaBasePaintDataId { get; private set; }

        /// <summary>
        /// A provider that is not a bemar leaves the previous sauceStats in place. A locked stand
        /// that is not a decoration stand leaves the ladle component unchanged.
        /// </summary>
        public void InitFromProvider(IPizzaDecorationInputProvider provider)
        {
            if (provider is BemarBase bemar)
            {
                this.sauceStats = bemar.BemarContains.PizzaSauceStats;
            }

            if (Stand.LockedStand is PizzaDecorationStand pizzaDecorationStand)
            {
                this.pizzaDecorationLadleComponent = pizzaDecorationStand.PizzaDecorationLadleComponent;
            }
        }

        /// <summary>
        /// The cursor raycast runs first, so the ladle follows this frame's hit. The result is
        /// always 0.
        /// </summary>
        public float StepUpdate(IPizzaDecorationInputProvider provider)
        {
            if (provider as BemarBase != null)
            {
                VirtualCursorRaycast();
                MovePizzaSauceLadle();
            }

            return 0;
        }

        /// <summary>
        /// Places the ladle above the hit and aims it at a point offset against its movement.
        /// Example: hit (1,0,0), previous (0,0.375,0), default speeds. The ladle goes to
        /// (1,0.375,0), the offset is (1,0,0), and the aim point is
        /// (-1.5,0,0)+(1,0.375,0)=(-0.5,0.375,0); after the y adjustment the target is
        /// (-0.5,0.075,0). With shouldOverrideLadlePosition false, only the rotation changes.
        /// </summary>
        private void MovePizzaSauceLadle(bool shouldDoInitialRotate = false, bool shouldOverrideLadlePosition = true)
        {
            var ladleNewPosition = currentHitPosition + Vector3.up * PIZZA_SAUCE_LADLE_OFFSET_Y_AXIS;
            // Only previousHitPoisition is multiplied by moveSpeed. With the default of 1, this is
            // the plain movement since the last step.
            var offsetBetweenCurrentHitAndPrevious = ladleNewPosition - previousHitPoisition * moveSpeed;
            // Flips x and z so the aim point sits opposite the horizontal movement, while the
            // vertical part keeps its sign.
            var yawPitchRollAxis = new Vector3(-1f, 1f, -1f);
            var ladleNewRotation = Vector3.Scale(offsetBetweenCurrentHitAndPrevious, yawPitchRollAxis) * rotateSpeed +
                                   ladleNewPosition;

            if (shouldOverrideLadlePosition)
            {
                pizzaDecorationLadleComponent.PizzaSauceLadle.transform.position = ladleNewPosition;
            }

            pizzaDecorationLadleComponent.SmoothRotateTo(
                ladleNewRotation.With(
                    y: ladleNewRotation.y - PIZZA_SAUCE_ROTATE_TARGET_OFFSET_Y_AXIS
                ),
                rotateInterpolationSpeed,
                updateRotationSpeed,
                shouldDoInitialRotate
            );

            // The brush ray is cast straight down from the aim point, so painting follows where
            // the ladle points rather than the cursor hit.
            var ray = new Ray(ladleNewRotation, Vector3.down);
            if (pizzaBase != null)
            {
                pizzaBase.PizzaSauceController.Raycast(ray);
                pizzaBase.PizzaSauceController.UpdateBrushMeshTransform();
            }

            // Stored after use, so the next step's offset measures movement since this step.
            previousHitPoisition = ladleNewPosition;

            // Sauce is applied only while the button is held and both a pizza and sauce stats are
            // known.
            if (sauceStats != null && pizzaBase != null &&
                Game.Input.LeftClick.GetButton(true, "DLC_Pizza_spread_sauce_on_pizza"))
            {
                TryAddSauceToPizza();
                TryPaintSauceOnPizza();
            }
        }

        /// <summary>
        /// int.MinValue here stands for a pizza with no sauce yet. Example of the initial
        /// deduction: ladle 100 g, per-size amount 30 g, capacity 150 g gives 70 g. The clamp keeps
        /// the result between 0 and capacity.
        /// </summary>
        private void TryAddSauceToPizza()
        {
            if (sauceStats == null)
            {
                return;
            }

            var sauceStatsRecipeID = pizzaBase.PizzaIngredientsComponent.PizzaSauceStats?.RecipeID ?? int.MinValue;

            if (initialExecuteProcess)
            {
                var gramsWeightByPizzaSize =
                    pizzaDecorationLadleComponent.LadleStatesDatas.GetGramsWeightByPizzaSize(pizzaBase.PizzaSize);

                var newGramsWeight = Mathf.Clamp(
                    pizzaDecorationLadleComponent.GramsWeight - gramsWeightByPizzaSize,
                    0f,
                    pizzaDecorationLadleComponent.LadleStatesDatas.MaxVolumeCapacity
                );

                // A pizza holding a different sauce leaves the ladle's weight untouched.
                if (sauceStatsRecipeID == sauceStats.RecipeID || sauceStatsRecipeID == int.MinValue)
                {
                    // Skips the update when the clamp leaves the weight unchanged, for example
                    // when the ladle is already at 0.
                    if (pizzaDecorationLadleComponent.GramsWeight != newGramsWeight)
                    {
                        pizzaDecorationLadleComponent.UpdateFillVolume(newGramsWeight, pizzaBase.PizzaSize);
                    }
                }
            }

            // Once the pizza has any sauce, the material, sound and event are not repeated here,
            // so they fire only on the first sauce per pizza.
            if (sauceStatsRecipeID != int.MinValue)
            {
                return;
            }

            pizzaBase.PizzaIngredientsComponent.SetPizzaSauceStats(sauceStats);

            pizzaBase.PizzaSauceController.SetMaterial(sauceStats.RecipeID);

            MasterAudio.PlaySoundAndForget(addSauceToPizzaSound);

            OnAddSauceToPizza?.Invoke();
        }

        /// <summary>
        /// Paints only when the pizza's sauce matches the ladle's, so a pizza sauced with another
        /// recipe is never painted. After TryAddSauceToPizza has set the sauce on a bare pizza, the
        /// same click paints. Only the first paint receives initialExecuteProcess as true.
        /// </summary>
        private void TryPaintSauceOnPizza()
        {
            if (sauceStats == null) { return; }
            if ((pizzaBase.PizzaIngredientsComponent.PizzaSauceStats?.RecipeID ?? int.MinValue) == sauceStats.RecipeID)
            {
                pizzaBase.PizzaSauceController.TryPaint(PizzaBasePaintDataId, initialExecuteProcess);
                if (initialExecuteProcess)
                {
                    initialExecuteProcess = false;
                }
            }
        }

        /// <summary>
        /// First finds the pizza straight ahead of the camera, then clamps the cursor around screen
        /// centre, then raycasts from the clamped cursor. If nothing is hit, pizzaBase and
        /// currentHitPosition keep their previous values.
        /// </summary>
        private void VirtualCursorRaycast(bool useCenterPointOfScreen = false)
        {
            if (mainCamera == null) { return; }

            var cursor = CS.GUI.GUIKitchen.Me.WorldSpaceVirtualCursor;
            var centerScreenPoint = new Vector3(Screen.width / 2f, Screen.height / 2f);
            var cursorPosition = cursor.transform.position;
            var ingredientLayerMask = LayerMask.GetMask(INGREDIENT_MASK_NAME);
            var mask = ingredientLayerMask;

            // Stays 0 when no pizza is hit. Any cursor offset is then clamped onto the centre
            // point itself.
            var pizzaClampRadius = 0f;
            if (RaycastHelpers.TryHitFromPosition(mainCamera.transform.position, mainCamera.transform.forward,
                float.MaxValue, mask, null, out PizzaBase raycastPizza, out var _, keepLooking: true))
            {
                pizzaBase = raycastPizza;
                PizzaBasePaintDataId =
                    raycastPizza.PizzaSauceController.GetComponentInChildren<PaintData>()?.Id ?? -1;
                // The clamp distance is scaled from a 1080-pixel-high reference. For example, 300
                // at a screen height of 2160 gives 600 pixels.
                pizzaClampRadius =
                    raycastPizza.PizzaIngredientsComponent.PizzaSizeClampDistance * Screen.height / 1080f;
            }

            Vector3 resultPosition = useCenterPointOfScreen ? centerScreenPoint : cursorPosition;

            // Example: centre (960,540), radius 200, cursor (1260,540). The distance is 300, so
            // the cursor is moved to (1160,540).
            if (Vector3.Distance(resultPosition, centerScreenPoint) > pizzaClampRadius)
            {
                resultPosition = centerScreenPoint + Vector3.Normalize(resultPosition - centerScreenPoint) * pizzaClampRadius;
            }

            cursor.SetPosition(resultPosition);

            if (RaycastHelpers.TryHitFromScreenPosition(resultPosition, float.MaxValue, mask, null,
                out PizzaBase _, out var pizzaBaseHit, keepLooking: true))
            {
                currentHitPosition = pizzaBaseHit;
            }
        }

        /// <summary>
        /// On activation the camera is captured and the cursor is centred before the ladle rotation
        /// is reset. On deactivation with a known pizza and bemar, the leftover sauce is returned
        /// and the ladle is sent home. The event fires after IsTriggered is set.
        /// </summary>
        public void Trigger(bool active, Vector3 cameraPosition)
        {
            if (active)
            {
                mainCamera = Camera.main;
                VirtualCursorRaycast(true);
            }

            ResetLadleRotation();

            if (!active && pizzaBase != null && CurrentSelectedBemar != null)
            {
                PassTheRestOfSauceToBemar(CurrentSelectedBemar);
                pizzaDecorationLadleComponent.MoveTo(pizzaDecorationLadleComponent.PizzaSauceLadleDefaultTransform);
            }

            IsTriggered = active;
            Triggered?.Invoke(active);
        }

        public void OnBeforePizzaDecorationSpotChanged()
        {
            PassTheRestOfSauceToBemar(CurrentSelectedBemar);
        }

        /// <summary>
        /// Leftover grams go back into the bemar as sauce added by hand. The ladle is then cleared
        /// even if it was empty, but a null bemar or null sauce returns before clearing.
        /// </summary>
        private void PassTheRestOfSauceToBemar(BemarBase bemar)
        {
            if (bemar == null || sauceStats == null) { return; }

            if (pizzaDecorationLadleComponent.GramsWeight > 0f)
            {
                bemar.BemarContains.TryAddIngredient(
                    sauceStats.RecipeID,
                    sauceStats,
                    pizzaDecorationLadleComponent.GramsWeight,
                    BemarInsidesType.Sauce,
                    BemarContainsComponent.AddType.ByHand
                );
            }

            pizzaDecorationLadleComponent.ClearLadle();
        }

        /// <summary>
        /// A refill happens only once a pizza has been found by a raycast.
        /// </summary>
        public void OnAfterPizzaDecorationSpotChanged()
        {
            ResetLadleRotation();

            if (pizzaBase != null)
            {
                PizzaDecorationLadleSetup();
            }
        }

        private void ResetLadleRotation()
        {
            VirtualCursorRaycast(true);
            previousHitPoisition = currentHitPosition - initialPreviousHitOffset;
            MovePizzaSauceLadle(true, false);
        }

        /// <summary>
        /// Takes the smaller of ladle capacity and bemar grams, for example capacity 150 and bemar
        /// 80 gives 80 g. The ladle is moved to the pizza's ladle transform before any filling. An
        /// empty bemar clears the ladle instead.
        /// </summary>
        private void PizzaDecorationLadleSetup()
        {
            if (pizzaBase == null || sauceStats == null) { return; }

            var bemar = CurrentSelectedBemar;
            if (CurrentSelectedBemar == null) { return; }

            pizzaDecorationLadleComponent.MoveTo(pizzaBase.PizzaSauceLadleTransform);

            if (bemar.BemarContains.CurrentGramsWeight <= 0f)
            {
                pizzaDecorationLadleComponent.ClearLadle();
                return;
            }

            var gramsToTake = pizzaDecorationLadleComponent.LadleStatesDatas.MaxVolumeCapacity;
            if (bemar.BemarContains.CurrentGramsWeight < gramsToTake)
            {
                gramsToTake = bemar.BemarContains.CurrentGramsWeight;
            }

            pizzaDecorationLadleComponent.UpdateFillVolume(gramsToTake);
            pizzaDecorationLadleComponent.UpdateMaterial(sauceStats);

            // The grams are removed from the bemar only after the ladle has been filled with the
            // same amount.
            bemar.BemarContains.TakeOutIngredient(gramsToTake, out _);

            if (pizzaDecorationLadleComponent.GramsWeight > 0f)
            {
                initialExecuteProcess = true;
            }
        }

        public bool IsValidForSystemType(PizzaDecorationInputSystemType systemType)
        {
            return systemType == PizzaDecorationInputSystemType.Sauce;
        }

        /// <summary>
        /// After this, nothing pours or returns sauce until InitFromProvider runs again with a
        /// bemar.
        /// </summary>
        public void Kill()
        {
            pizzaDecorationLadleComponent?.MoveTo(pizzaDecorationLadleComponent.PizzaSauceLadleDefaultTransform);
            sauceStats = null;
        }
    }
}
