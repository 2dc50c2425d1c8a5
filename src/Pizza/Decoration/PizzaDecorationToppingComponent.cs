/*
 * Drives the topping input mode of pizza decoration. When active with a bemar provider, it sizes
 * the child topping tool from the pizza under the camera and clamps the virtual cursor to a disc
 * around the screen center. It then colors the sight by whether a drop is possible and, on click,
 * spawns topping particles and takes that amount out of the bemar. Trigger toggles the sight and
 * caches Camera.main, and StepUpdate does nothing until a camera has been cached. An empty bemar
 * switches the mode off.
 */
using UnityEngine;
using CS.GUI;

namespace Pizza.Decoration
{
    public class PizzaDecorationToppingComponent : MonoBehaviour, IPizzaDecorationInputSystemComponent
    {
        public event System.Action<bool> Triggered;

        [SerializeField]
        private Color canDropParticleColor;

        [SerializeField]
        private Color cantDropParticleColor;

        [SerializeField]
        private float rangeIntensity = 0.5f;

        private Camera currentCamera;
        public PizzaToppingDecorationTool FakedToppingDecorationTool { get; private set; }
        public bool IsTriggered { get; private set; }

        public bool CanUpdate => true;

        private void Awake()
        {
            // Looked up once. Trigger and every step use it, so a child PizzaToppingDecorationTool
            // must exist.
            FakedToppingDecorationTool = GetComponentInChildren<PizzaToppingDecorationTool>();
            // Starts inactive with the sight hidden, and currentCamera stays null until the first
            // active trigger.
            Trigger(false, Vector3.zero);
        }

        public void Trigger(bool active, Vector3 position)
        {
            FakedToppingDecorationTool.TriggerSightController(active);
            if (active)
            {
                // The camera is cached only on activation, so deactivating keeps the old
                // reference.
                currentCamera = Camera.main;
            }
            IsTriggered = active;
            Triggered?.Invoke(active);
        }
        /// <summary>
        /// Topping, SmallSizeWhole and SmallSizeSlice map to this component. Every other type
        /// returns false.
        /// </summary>
        public static bool IsPizzaDecorationToppingValidForSystemType(PizzaDecorationInputSystemType systemType)
        {
            switch (systemType)
            {
                case PizzaDecorationInputSystemType.Topping:
                case PizzaDecorationInputSystemType.SmallSizeWhole:
                case PizzaDecorationInputSystemType.SmallSizeSlice:
                    return true;
                default:
                    return false;
            }
        }

        public bool IsValidForSystemType(PizzaDecorationInputSystemType systemType)
        => IsPizzaDecorationToppingValidForSystemType(systemType);

        public float StepUpdate(IPizzaDecorationInputProvider provider)
        {
            // Providers that aren't bemars skip all work and return 0.
            if (provider is BemarBase bemar)
            {
                // An emptied bemar switches the mode off at once.
                if (bemar.IsEmpty)
                {
                    Trigger(false, Vector3.zero);
                    return 0f;
                }

                if (currentCamera == null)
                {
                    return 0f;
                }

                WorldSpaceVirtualCursor cursor = GUIKitchen.Me.WorldSpaceVirtualCursor;

                Vector3 screenCenter = new Vector3(Screen.width / 2f, Screen.height / 2f);
                Vector3 cachedCursorPosition = cursor.transform.position;
                // Stays 0 when the camera ray misses a pizza, which pins the cursor to the screen
                // center.
                float clampDistance = 0f;

                // Scroll input is scaled by rangeIntensity, and by a further 0.1 under joystick:
                // scroll 1 with intensity 0.5 gives 0.5, or 0.05 with a joystick.
                float rangeInput = Game.Input.Scroll.GetAxis() * rangeIntensity * (Game.Input.JoystickControl ? 0.1f : 1f);

                if (RaycastHelpers.TryHitFromPosition(currentCamera.transform.position, currentCamera.transform.forward, float.MaxValue, LayerMask.GetMask("Ingredient"), null, out PizzaBase pizza, out Vector3 hitWorldPosition))
                {
                    // The pizza's clamp distance is scaled by screen height relative to 1080: 200
                    // at a height of 1440 becomes about 266.7.
                    clampDistance = pizza.PizzaIngredientsComponent.PizzaSizeClampDistance * Screen.height / 1080f;

                    FakedToppingDecorationTool.ChangeSpawnAreaSize(pizza.PizzaSize, rangeInput);
                }

                bool canDrop = false;
                // Pulls the cursor back onto the circle around the center: with center (960,540),
                // cursor (1360,540) and clamp 200, it moves to (1160,540).
                if (Vector3.Distance(cachedCursorPosition, screenCenter) > clampDistance)
                {
                    cachedCursorPosition = screenCenter + (Vector3.Normalize(cachedCursorPosition - screenCenter) * clampDistance);
                }

                cursor.SetPosition(cachedCursorPosition);

                // A second ray, cast from the clamped cursor. Only a hit here allows a drop and
                // moves the tool.
                if (RaycastHelpers.TryHitFromScreenPosition(cachedCursorPosition, float.MaxValue, LayerMask.GetMask("Ingredient"), null, out PizzaBase newPizza, out Vector3 pizzaHit))
                {
                    canDrop = true;
                    FakedToppingDecorationTool.UpdatePosition(pizzaHit);
                }

                FakedToppingDecorationTool.SetSightControllerColor(canDrop ? this.canDropParticleColor : cantDropParticleColor);

                // Passes the pizza from the camera ray, not the one hit under the cursor. It also
                // stamps the flow manager's last-topping time.
                if (canDrop && Game.Input.LeftClick.GetButtonDown(true, "pizza_decorate_product"))
                {
                    HandleSpawnTopping(bemar, pizza);

                    PizzaDecorationFlowManager.LastToppingAddedToPizza = System.DateTime.Now;
                }


            }
            return 0f;
        }

        void HandleSpawnTopping(BemarBase bemar, PizzaBase pizzaHit)
        {
            // The amount the tool reports spawning is the amount taken out of the bemar.
            float spawnCount = FakedToppingDecorationTool.SpawnProductParticles(pizzaHit);

            bemar.BemarContains.TakeOutIngredient(spawnCount, out int volumeCaptured);
        }

        public void InitFromProvider(IPizzaDecorationInputProvider movable)
        {
            // Loads the tool with the bemar's current ingredient ID and gram weight. Other
            // providers leave the tool unchanged.
            if (movable is BemarBase bemar)
            {
                FakedToppingDecorationTool.AddLooseProduct(bemar.BemarContains.CurrentContainsIDToCreate, bemar.BemarContains.CurrentGramsWeight);
            }
        }

        /// <summary>
        /// Empty, so the view's Kill on all systems has nothing to tear down here.
        /// </summary>
        public void Kill()
        { }
    }
}
