/*
 * Shows a preview copy of a decoration product that follows a virtual cursor over a pizza. It
 * turns green or red depending on whether the spot is valid, and a click places a real copy of the
 * product. InitFromProvider builds the preview through the pizza service's product factory, and
 * Trigger(true) caches the main camera and shows it. Each StepUpdate then moves the preview and,
 * on frames where nothing was placed, applies horizontal rotation input. Start must run before the
 * first StepUpdate, because the colour swap uses the material copies made there. Kill and
 * InitFromProvider destroy the current preview object.
 */
using System;
using UnityEngine;

using Pizza;
using LanleTix;
using CS.GUI;

namespace Pizza.Decoration
{
    public class PizzaDecorationHologramComponent : MonoBehaviour, IPizzaDecorationInputSystemComponent
    {
        /// <summary>
        /// Per-instance copies made in Start, so setting the alpha threshold does not change the
        /// configured source materials.
        /// </summary>
        Material greenHologram;
        Material redHologram;
        string shaderKey = "_AlphaThreshold";
        float shaderValue = 0.05f;
        float rotationSpeed = .4f;
        IPizzaDecorationProduct hologramDecorationProduct;
        Collider hologramCollider;
        Renderer hologramRenderer;

        /// <summary>
        /// _rotY eases toward _rotYTarget in degrees, and both are offsets added to _startPosY.
        /// Neither is reset when a new preview is set, so accumulated turning carries over to the
        /// next product.
        /// </summary>
        private float _rotY = 0.0f;
        private float _rotVelY = 0.0f;
        private float _rotYTarget = 0.0f;

        /// <summary>
        /// Holds the preview's starting Y rotation angle in degrees, not a position.
        /// </summary>
        private float _startPosY;

        public event Action<bool> Triggered;
        public bool IsTriggered { get; private set; }
        public bool CanUpdate {
            get
            {
                return hologramDecorationProduct != null;
            }
        }

        Camera currentCamera;

        /// <summary>
        /// Looked up from the pizza service on every access rather than cached.
        /// </summary>
        private PizzaDecorationProductFactoryBase ProductFactory
        {
            get
            {
                return Game.Services.GetService<PizzaService>().DecorationProductFactory;
            }
        }

        void Start()
        {
            greenHologram = new Material(Game.Configurations.Common.Materials.GreenHologramMaterial);
            greenHologram.SetFloat(shaderKey, shaderValue);

            redHologram = new Material(Game.Configurations.Common.Materials.RedHologramMaterial);
            redHologram.SetFloat(shaderKey, shaderValue);
        }

        void SetHologramColor(bool canBePlaced)
        {
            hologramRenderer.material = canBePlaced ? greenHologram : redHologram;
        }

        /// <summary>
        /// Nulling the product makes CanUpdate false and makes StepUpdate return early.
        /// </summary>
        void RemoveHologram()
        {
            if (hologramDecorationProduct.IsNotNull())
            {
                Destroy(hologramDecorationProduct.ProductGameObject);
            }

            hologramDecorationProduct = null;
            hologramCollider = null;
            hologramRenderer = null;
        }

        void SetHologram(IPizzaDecorationProduct decorationProduct)
        {
            // Products without a game object are ignored. A product whose MainCollider is null is
            // accepted and then destroyed, because the placement checks and the bottom alignment
            // need the collider bounds.
            if (decorationProduct.IsNull() || decorationProduct.ProductGameObject.IsNull()) return;

            hologramDecorationProduct = decorationProduct;
            hologramDecorationProduct.ProductGameObject.SetLayerRecursive(20);
            hologramCollider = hologramDecorationProduct.MainCollider;
            hologramRenderer = hologramDecorationProduct.MainMeshRenderer;

            if (hologramCollider.IsNotNull())
            {
                _startPosY = hologramDecorationProduct.ProductGameObject.transform.rotation.eulerAngles.y;
            }
            else
            {
                RemoveHologram();
            }
        }

        /// <summary>
        /// Trigger(true) must come before StepUpdate, since TryMoveHologram raycasts from the
        /// camera cached here. IsTriggered and visibility change only while a preview exists, but
        /// Triggered is raised either way.
        /// </summary>
        public void Trigger(bool state, Vector3 position)
        {
            if (state == true)
            {
                currentCamera = Camera.main;
            }

            if (hologramDecorationProduct.IsNotNull())
            {
                hologramDecorationProduct.ProductGameObject.SetActive(state);

                IsTriggered = state;
            }

            Triggered?.Invoke(state);
        }

        public bool IsValidForSystemType(PizzaDecorationInputSystemType systemType)
        {
            switch (systemType)
            {
                case PizzaDecorationInputSystemType.NormalSizeSlice:
                case PizzaDecorationInputSystemType.NormalSizeWhole:
                case PizzaDecorationInputSystemType.Spice:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Axis input is scaled by rotationSpeed and frame time into degrees. For example, axis 1
        /// at 0.016 s gives 1 × 0.4 × 0.016 × 360 ≈ 2.3 degrees added to the target per frame.
        /// Unscaled time keeps rotation working while game time is paused or slowed. Returns true
        /// while the angle is still easing.
        /// </summary>
        bool RotateHologram()
        {
            float axis = Game.Input.StrategyAltRotateHorizontal.GetAxis(true, "context_3");
            var direction = new Vector2(axis, 0);

            if (direction.x != 0)
            {
                direction *= rotationSpeed * Time.unscaledDeltaTime;
                // Subtracting a value times -360 adds it, so positive axis input increases the
                // target angle.
                _rotYTarget -= direction.x * -360.0f;
            }

            if (_rotY != _rotYTarget)
            {
                // The 0.01 s smooth time makes the turn follow the target almost immediately, and
                // the X and Z rotation are kept from the current transform.
                _rotY = Mathf.SmoothDampAngle(_rotY, _rotYTarget, ref _rotVelY, 0.01f, float.MaxValue, Time.unscaledDeltaTime);

                var tran = hologramDecorationProduct.ProductGameObject.transform;
                Quaternion rot = Quaternion.Euler(tran.rotation.eulerAngles.x, _rotY + _startPosY, tran.rotation.eulerAngles.z);
                tran.rotation = rot;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true only on the frame a product is placed by click. On every other frame it
        /// returns false, so StepUpdate then applies rotation.
        /// </summary>
        bool TryMoveHologram(IPizzaDecorationInputProvider provider)
        {
            var virtualCursor = GUIKitchen.Me.WorldSpaceVirtualCursor;
            Vector3 screen = new Vector3(Screen.width / 2f, Screen.height / 2f);
            Vector3 virtualCursorPosition = virtualCursor.transform.position;

            // If the camera centre does not hit a pizza on the ingredient layer, the clamp
            // distance stays 0 and the cursor is pulled to the screen centre.
            var clampDistance = 0.0f;
            if (RaycastHelpers.TryHitFromPosition(currentCamera.transform.position, currentCamera.transform.forward, float.MaxValue,
                LayerMask.GetMask("Ingredient"), null, out PizzaBase pizzaByCameraCenter, out var cameraCenterHitpoint, true, true))
            {
                // The clamp radius is scaled from a 1080-pixel-high reference, so a clamp distance
                // of 400 becomes 800 pixels at a screen height of 2160.
                clampDistance = pizzaByCameraCenter.PizzaIngredientsComponent.PizzaSizeClampDistance * Screen.height / 1080.0f;
            }

            // Keeps the cursor inside a circle around the screen centre. With radius 200 and the
            // cursor 300 pixels right of centre, it is moved back to 200 pixels right of centre.
            if (Vector3.Distance(virtualCursorPosition, screen) > clampDistance)
            {
                virtualCursorPosition = screen + Vector3.Normalize(virtualCursorPosition - screen) * clampDistance;
            }

            virtualCursor.SetPosition(virtualCursorPosition);

            var pizzaHit = default(PizzaBase);
            var isSnapCorrect = false;
            var isVisible = false;

            if (RaycastHelpers.TryHitFromScreenPosition(virtualCursorPosition,
                float.MaxValue, LayerMask.GetMask("Ingredient"), null,
                out pizzaHit, out var hitposition, true, true) && pizzaHit.PizzaIngredientsComponent.IsNotNull())
            {
                // The spot is valid only if the pizza accepts the preview's collider bounds at the
                // hit point and the hit is no higher than the pizza's maximum ingredient height.
                isSnapCorrect = pizzaHit.PizzaIngredientsComponent.CheckPositionOfObject(hologramCollider.bounds, hitposition) &&
                    IsIngredientOnProperHeight(hitposition, pizzaHit);
            }

            SetHologramColor(isSnapCorrect);

            // The preview is moved every frame whether or not the spot is valid; only its colour
            // shows validity.
            var finalPosition = AdjustPositionToBottom(hitposition);

            hologramDecorationProduct.ProductGameObject.transform.position = finalPosition;

            if (isSnapCorrect && pizzaHit.IsNotNull() && Game.Input.LeftClick.GetButtonDown(true, "pizza_decorate_product"))
            {
                // Placement creates a separate product at the preview's position and rotation, and
                // the preview stays for the next placement. provider.AfterOnPizzaPlace is passed
                // to the attach helper as a callback.
                var decorationProduct = ProductFactory.CreateProduct(provider.DecorationProductId, null, finalPosition, hologramDecorationProduct.ProductGameObject.transform.rotation);

                if (decorationProduct.IsNotNull())
                {
                    PizzaHelpers.TryAttachDecorationItemToPizza(pizzaHit, decorationProduct, finalPosition, provider.AfterOnPizzaPlace);
                }

                isVisible = true;
            }

            return isVisible;
        }

        bool IsIngredientOnProperHeight(Vector3 hitPosition, PizzaBase pizzaHit)
        {
            return hitPosition.y - pizzaHit.PizzaIngredientsComponent.transform.position.y <= pizzaHit.PizzaIngredientsComponent.MaxIngredientHeight;
        }

        bool PizzaRaycastObjectDiscardMethod(GameObject toCheck)
        {
            var decorationProduct = toCheck.GetComponent<IPizzaDecorationProduct>();
            return decorationProduct.IsNotNull() && decorationProduct.ProductType != PizzaDecorationProductType.Grated;
        }

        /// <summary>
        /// Lifts the hit point by the distance from the collider's bottom to its transform origin,
        /// so the bottom rests on the surface. For example, origin Y 1.0 with bounds min Y 0.8 adds
        /// 0.2.
        /// </summary>
        Vector3 AdjustPositionToBottom(Vector3 hitposition)
        {
            var colliderBottomPoint = hologramCollider.bounds.min.y;
            var difference = hologramCollider.transform.position.y - colliderBottomPoint;
            return hitposition + new Vector3(0, difference, 0);
        }

        /// <summary>
        /// Always returns 0. When the provider is an empty BemarBase, the preview is hidden through
        /// Trigger(false) and movement is skipped for as long as it stays empty.
        /// </summary>
        public float StepUpdate(IPizzaDecorationInputProvider provider)
        {
            if (hologramDecorationProduct.IsNull())
            {
                return 0;
            }

            if (provider.IsNotNull()
                && provider is BemarBase bemar
                && bemar.IsEmpty)
            {
                Trigger(false, Vector3.zero);
                return 0;
            }

            bool moveResult;
            moveResult = TryMoveHologram(provider);

            if (!moveResult)
            {
                moveResult = RotateHologram();
            }

            return 0;
        }

        /// <summary>
        /// Always destroys the current preview first, so calling this again swaps to the product
        /// for the new provider's DecorationProductId.
        /// </summary>
        public void InitFromProvider(IPizzaDecorationInputProvider provider)
        {
            RemoveHologram();

            var decorationProduct = ProductFactory.CreateProduct(provider.DecorationProductId);

            if (decorationProduct != null)
            {
                SetHologram(decorationProduct);
            }
        }

        public void Kill()
        {
            RemoveHologram();
        }
    }
}
