/*
 * A pizza base that can be moved around the kitchen, clicked to pick up with a peel or enter a
 * decoration stand, heated during simulation ticks, saved and restored, and scored. Awake gathers
 * child pizza components and builds a fixed set of score providers. Heat flows from the physics
 * controller into the ingredients component each sim tick. Whenever the heat taker reaches a step,
 * the ingredients' meshes are re-displaced over a height map. The nested helper groups ingredients
 * whose top-down footprints do not overlap and displaces each group in turn through
 * DisplaceProductMesh, which keeps HeightMapRT as the shared surface that later groups build on.
 */
using HeightMapMeshDisplacement;
using Pizza.Configuration;
using Pizza.Decoration;
using Pizza.Saves;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine; using LanleTix;

namespace Pizza
{
    public class PizzaBase : DummyMovable, PizzaDecorationEntryProvider
    {
        [Header("Pizza Base")]
        [SerializeField] Collider[] containerTriggers;

        [SerializeField] MeshDisplacementGenerator meshDisplacementGenerator;

        [SerializeField] MeshRenderer pizzaRenderer;
        /// <summary>
        /// Tilt limit in degrees, compared with Vector3.Angle in CanPickupWithAnimation.
        /// </summary>
        [SerializeField] float maxAngleRequiredForAnimation;

        [SerializeField] Animator animator;

        [SerializeField] PizzaIngredientsCoveringController ingredientsCoveringController;

        [SerializeField] List<Renderer> heightmapSurfaceRenderers;

        [SerializeField] Transform pizzaSauceLadleTransform;

        [SerializeField] PizzaSize pizzaSize;

        [SerializeField] Sprite homemadeIcon;

        /// <summary>
        /// Filled once in Awake from every IPizzaComponent found in children, each already linked
        /// back to this pizza.
        /// </summary>
        public List<IPizzaComponent> Components { get; private set; } = new List<IPizzaComponent>();
        public List<IScorablePizzaComponent> ScorableComponents { get; private set; } = new List<IScorablePizzaComponent>();

        private string ColorPizzaPropertyName => Game.Configurations.Pizza.PizzaGenerator.ColorPizzaShaderVariableName;

        public event Action PizzaLoaded;

        public event Action<float> OnHeatTaken;

        /// <summary>
        /// The default has RecipeID -1, so LocalizationKey falls back to the dough type until real
        /// stats are set or loaded.
        /// </summary>
        public PizzaDoughStats PizzaDoughStats { get; private set; } = new PizzaDoughStats(new Dictionary<int, float>(), PizzaDoughState.Perfect, -1);

        public PizzaIngredientsCoveringController IngredientsCoveringController => ingredientsCoveringController;

        public PizzaIngredientsComponent PizzaIngredientsComponent { get; private set; }

        /// <summary>
        /// Only written by ApplySave, which copies the saved texture into HeightMapRT and then
        /// destroys it.
        /// </summary>
        public Texture2D HeightMapTexture { get; private set; }

        /// <summary>
        /// Shared displacement surface: rendered fresh when missing or on reset, then replaced by
        /// the result of each displacement pass.
        /// </summary>
        public RenderTexture HeightMapRT { get; private set; }

        /// <summary>
        /// Shares storage with OwnerSpawnPoint; reading gives null when the owner is not an
        /// IPizzaSpawnPoint.
        /// </summary>
        public IPizzaSpawnPoint ParentPizzaTableSpawnPoint { get => OwnerSpawnPoint as IPizzaSpawnPoint; set => OwnerSpawnPoint = (SpawnPoint)value; }

        public List<Renderer> HeightmapSurfaceRenderers => heightmapSurfaceRenderers;

        public string DoughType { get; set; }
        public int VolumeLevel { get; set; }

        public MeshRenderer PizzaRenderer => pizzaRenderer;

        public Transform PizzaSauceLadleTransform => pizzaSauceLadleTransform;

        /// <summary>
        /// The `as` cast yields null when the stats hold ingredients in some other IDictionary
        /// type.
        /// </summary>
        public Dictionary<int, float> DoughIngredients => PizzaDoughStats.Ingredients as Dictionary<int, float>;

        public PizzaSize PizzaSize => pizzaSize;

        public PizzaSauceController PizzaSauceController { get; private set; }

        public PizzaHeatTakerComponent PizzaHeatTakerComponent { get; private set; }

        /// <summary>
        /// A RecipeID of -1 means no recipe, so the key uses the dough type; with RecipeID 12 the
        /// key is "pizzaBase_12".
        /// </summary>
        public string LocalizationKey => PizzaDoughStats.RecipeID == -1 ? "pizzaBase_" + PizzaDoughStats.DoughType : "pizzaBase_" + PizzaDoughStats.RecipeID;

        public PizzaDecorationEntrySystemType DecorationEntryType => PizzaDecorationEntrySystemType.Normal;

        public override void Awake()
        {
            base.Awake();

            PizzaSauceController = GetComponentInChildren<PizzaSauceController>();

            // If several children match one of these types, the last one found is the one cached.
            foreach (var component in GetComponentsInChildren<IPizzaComponent>())
            {
                component.SetOwnerPizza(this);

                if (component is PizzaIngredientsComponent ingredientComp)
                    PizzaIngredientsComponent = ingredientComp;

                if (component is PizzaHeatTakerComponent heatTakerComp)
                    PizzaHeatTakerComponent = heatTakerComp;

                Components.Add(component);
            }

            // Five score providers are created in this order for every pizza, independent of which
            // child components exist.
            ScorableComponents.Add(new PizzaIngredientsScoring(this));
            ScorableComponents.Add(new PizzaDoughScore(this));
            ScorableComponents.Add(new PizzaSauceScoreProvider(this));
            ScorableComponents.Add(new PizzaCheeseScoreProvider(this));

            ScorableComponents.Add(new PizzaTimeScore(this));
        }

        public override void Start()
        {
            base.Start();
            // Relies on Awake having found a PizzaHeatTakerComponent among the children.
            PizzaHeatTakerComponent.OnHeatStepReached += RefreshIngredientsDisplacement;
        }

        public override void OnLeftClick()
        {
            // Three cases are tried in order: empty hand at a usable decoration spot enters
            // decoration, holding an empty peel picks the pizza up, and resting on a plate passes
            // the click to the plate.
            if (Player.Me.ActiveMovable == null && CanEnterDecoration(out var spot))
            {
                spot.TriggerInteraction(DecorationEntryType);
            }
            else if (Player.Me.ActiveMovable is PizzaPeel peel && peel.AttachedPizza == null)
            {
                // An upright pizza is picked up through the context strategy, which pairs the
                // peel's and the pizza's ContextObjectData.
                if (CanPickupWithAnimation())
                {
                    var playerData = Player.Me.ActiveMovable.gameObject.GetComponent<ContextObjectData>();
                    var iteractableData = gameObject.GetComponent<ContextObjectData>();
                    ContextStrategyController.Me.Execute(playerData, iteractableData);
                }
                else
                {
                    // A tilted pizza skips the animation; once the peel is done, the pizza leaves
                    // its table spot, attaches to the peel and disables its colliders.
                    peel.PickUpPizzaNoAnimation(this, () =>
                    {
                        if (ParentPizzaTableSpawnPoint != null)
                            ParentPizzaTableSpawnPoint.CurrentPizza = null;

                        ParentPizzaTableSpawnPoint = null;
                        peel.AttachPizzaToPeel(this);

                        ToggleColliders(false);
                    });
                }
            }
            else if (AttachedMovable is PizzaPlate plate)
            {
                // A plate is only handled when the player holds nothing.
                if (Player.Me.ActiveMovable != null)
                    return;

                plate.OnLeftClick();
                plate.HideOutline();
            }
        }

        public override void Update()
        {
            // While hovered, shows the left-click prompt for entering decoration or picking up the
            // plate, each only when the hand is empty.
            if (Game.KitchenServices.KitchenInput.CurrentHovered == this)
            {
                if (CanEnterDecoration(out var spot) && Player.Me.ActiveMovable == null)
                    Game.Input.LeftClick.GetButtonDown(true, PizzaDecorationStand.standEnterLocID);

                if (AttachedMovable is PizzaPlate && Player.Me.ActiveMovable == null)
                    Game.Input.LeftClick.GetButtonDown(true, "tut_pickup");

            }
            else if (Game.KitchenServices.KitchenInput.CurrentHovered != this)
            {
                // Clears a plate outline left on after the cursor moved off both pizza and plate.
                if (AttachedMovable is PizzaPlate plate && !plate.IsHovered && plate.IsOutlined())
                    plate.HideOutline();
            }

            // Heat is read only on simulation ticks, so heat gain follows the stand tick rate
            // rather than the frame rate.
            if (Game.KitchenServices.Stands.SimTick && PhysicsController.HeatTaken(out float heat, out var type))
            {
                HandleHeatGain(heat, type);
            }
        }

        public override void ShowOutline(bool over, bool beforeClick = false)
        {
            // On a resting plate with an empty hand, hovering outlines the plate instead of the
            // pizza.
            if (AttachedMovable is PizzaPlate plate && Player.Me.ActiveMovable == null && !plate.IsMoving)
            {
                if (over)
                {
                    plate.ShowCustomOutline(true, 0);
                    return;
                }
            }

            base.ShowOutline(over, beforeClick);
        }

        private bool CanEnterDecoration(out PizzaDecorationSpot spot)
        {
            spot = null;
            // Succeeds only when the owning spawn point is a decoration spot that currently allows
            // interaction.
            if (OwnerSpawnPoint != null && OwnerSpawnPoint is PizzaDecorationSpot decorationSpot && decorationSpot.CanInteract())
            {
                spot = decorationSpot;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Restores dough stats and material, lets each saved component reapply its data, then
        /// rebuilds the height map; IsBeingLoaded stays true for the whole restore and PizzaLoaded
        /// fires at the end.
        /// </summary>
        internal void ApplySave(PizzaSave pizzaSave)
        {
            IsBeingLoaded = true;

            PizzaDoughStats = pizzaSave.PizzaDoughStats;
            VolumeLevel = pizzaSave.VolumeLevel;
            DoughType = pizzaSave.DoughType;

            // Picks the material entry matching both the saved dough type and the saved volume
            // level.
            var cell = Game.Configurations.Pizza.PizzaGenerator.PizzaMaterialData
                .Find(x => x.DoughType == PizzaDoughStats.DoughType)
                .PizzaMaterials.Find(x => x.volume == VolumeLevel);

            SetupDoughMaterial(Game.AssetBundles.LoadAsset<Material>(cell.PizzaMaterialAssetBundleType, cell.PizzaMaterialName), PizzaDoughStats.GetColor());
            pizzaSave.savedComponents.ForEach(component => component.ApplySaveData(this));

            // Releases the previous textures before the saved height map replaces them.
            if (HeightMapTexture != null)
                Destroy(HeightMapTexture);

            if (HeightMapRT != null)
                Destroy(HeightMapRT);

            HeightMapTexture = pizzaSave.HeightMap;

            // The saved texture is blitted into a new square render texture sized from its width,
            // then the CPU texture is destroyed.
            if (HeightMapTexture != null)
            {
                HeightMapRT = MeshDisplacementGenerator.SquareRenderTexture(HeightMapTexture.width, false);
                Graphics.Blit(HeightMapTexture, HeightMapRT);
                Destroy(HeightMapTexture);
            }

            IsBeingLoaded = false;
            PizzaLoaded?.Invoke();
        }

        /// <summary>
        /// Heat goes to the ingredient parts first, then listeners of OnHeatTaken get the same
        /// amount.
        /// </summary>
        public void HandleHeatGain(float heat, GoodnesType type)
        {
            PizzaIngredientsComponent.AddHeatToProductParts(heat, type);
            OnHeatTaken?.Invoke(heat);
        }

        public override MovableSave SaveMovable() => new PizzaSave().Set(this);

        /// <summary>
        /// Coroutine that displaces the given products' meshes over the pizza surface; exits at
        /// once without a generator or products, and re-renders the height map when none exists or
        /// resetHeightMap is set.
        /// </summary>
        public IEnumerator DisplaceProductMesh(List<IPizzaDecorationProduct> decorationProducts, bool resetHeightMap = false)
        {
            if (meshDisplacementGenerator == null)
                yield break;

            List<MeshHeightMapDisplacementData> toTransform = new List<MeshHeightMapDisplacementData>();
            foreach (var component in decorationProducts)
            {
                IPizzaDecorationDisplaceableProduct pizzaDecorationDisplaceableProduct = component as IPizzaDecorationDisplaceableProduct;
                bool hasComponent = pizzaDecorationDisplaceableProduct != null;

                MeshRenderer meshRenderer = component.MainMeshRenderer;
                var oldMeshCached = meshRenderer.GetComponent<MeshFilter>();

                // The product's original mesh is loaded from its prefab by ProductID so repeated
                // passes start from undisplaced geometry; when that fails the current shared mesh
                // is used.
                var origProduct = Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.PIZZA_DECORATION_PRODUCT, component.ProductID.ToString())?.GetComponent<IPizzaDecorationProduct>();
                var origMesh = origProduct?.MainMeshRenderer.GetComponent<MeshFilter>()?.sharedMesh;
                origMesh ??= meshRenderer.GetComponent<MeshFilter>()?.sharedMesh;

                // Products without the displaceable interface are given flatness 1 and both ignore
                // flags false.
                MeshHeightMapDisplacementData data = new MeshHeightMapDisplacementData();
                data.SetObjectData(
                    origMesh,
                    meshRenderer,
                    oldMeshCached,
                    hasComponent ? pizzaDecorationDisplaceableProduct.MeshFlatness : 1,
                    hasComponent ? pizzaDecorationDisplaceableProduct.IgnoreMeshDisplacement : false,
                    hasComponent ? pizzaDecorationDisplaceableProduct.IgnoreAffectOtherDisplacement : false);
                toTransform.Add(data);
            }

            if (toTransform.Count == 0)
                yield break;

            if (HeightMapRT == null || resetHeightMap)
            {
                // The surface is rendered from the dough renderer, any extra surface renderers and
                // every displaceable ingredient mesh.
                List<Renderer> rendererSources = new List<Renderer>() { pizzaRenderer };

                if (HeightmapSurfaceRenderers != null)
                    rendererSources.AddRange(HeightmapSurfaceRenderers);

                rendererSources.AddRange(PizzaIngredientsComponent.DisplaceableProducts.Select(x => x.MainMeshRenderer));

                HeightMapRT = meshDisplacementGenerator.RenderHeightMap(rendererSources);
            }

            meshDisplacementGenerator.SetBaseHeightMaps(HeightMapRT);
            meshDisplacementGenerator.SetDisplacementGenerationSources(toTransform);
            
            yield return meshDisplacementGenerator.DisplaceAllObjects(toTransform, (success, renderTexture) =>
            {
                // toTransform holds one entry per product in the same order, so index i matches
                // the product here.
                HeightMapRT = renderTexture;

                for (int i = 0; i < decorationProducts.Count; i++)
                {
                    // Products that are not displaceable or ignore displacement only get their
                    // displacement data replaced; their colliders and after-displace hooks are
                    // left alone.
                    if (decorationProducts[i] is not IPizzaDecorationDisplaceableProduct displaceable || displaceable.IgnoreMeshDisplacement)
                    {
                        if (decorationProducts[i].CurrentMeshHeightMapDisplacementData != null)
                            decorationProducts[i].CurrentMeshHeightMapDisplacementData.Clear();

                        decorationProducts[i].CurrentMeshHeightMapDisplacementData = toTransform[i];
                        continue;
                    }

                    // The mesh collider takes the displaced clone so physics matches the visible
                    // shape.
                    if (displaceable.MainCollider is MeshCollider meshCollider)
                        meshCollider.sharedMesh = toTransform[i].MeshClone;

                    displaceable?.HandleOnAfterDisplace();

                    // The previous data is cleared before being replaced, so each product holds
                    // only its latest displacement result.
                    if (decorationProducts[i].CurrentMeshHeightMapDisplacementData != null)
                        decorationProducts[i].CurrentMeshHeightMapDisplacementData.Clear();

                    decorationProducts[i].CurrentMeshHeightMapDisplacementData = toTransform[i];
                }
            });
        }

        public void SetupDoughStats(PizzaDoughStats pizzaDoughStats)
        {
            PizzaDoughStats = pizzaDoughStats;
        }

        public void SetupDoughMaterial(Material materialInstance, Color color)
        {
            // Assigning and then reading .material works on this renderer's own material instance,
            // so the color change affects no other pizza.
            pizzaRenderer.material = materialInstance;

            if (PizzaDoughStats.CanChangeColor())
                pizzaRenderer.material.SetColor(ColorPizzaPropertyName, color);
        }       

        public override void OnMoveEnd(SpawnPoint to, Vector3 offset)
        {
            base.OnMoveEnd(to, offset);

            bool inHand = to.InHand;
            // Chooses between the in-hand and on-table kinematic settings depending on where the
            // move ended.
            PhysicsController.MoveRigidbody.IsKinematicExtended(inHand ? PhysicsController.kinematicInHand : PhysicsController.kinematicOnTable);
        }

        public void ToggleColliders(bool enabled)
        {
            // Covers the pizza's own colliders and every collider of attached products, skipping
            // null entries.
            foreach (var collider in PhysicsController.colliders)
                collider.enabled = enabled;

            foreach (IPizzaDecorationProduct product in PizzaIngredientsComponent.AttachedProducts)
            {
                if (product == null)
                    continue;

                foreach (var collider in product.AllColliders)
                {
                    if (collider != null)
                        collider.enabled = enabled;
                }
            }
        }

        public void SetRigidbody(bool isKinematic, bool resetPosition = false)
        {
            PhysicsController.MoveRigidbody.isKinematic = isKinematic;
            // Gravity is always the opposite of kinematic, so a kinematic pizza never falls.
            PhysicsController.MoveRigidbody.useGravity = !isKinematic;

            if(resetPosition)
            {
                transform.localPosition = Vector3.zero;
                transform.localRotation = Quaternion.Euler(Vector3.zero);
            }
        }
       
        public override void RegisterToSpawnPoint(SpawnPoint spawnPoint)
        {
            base.RegisterToSpawnPoint(spawnPoint);
            // Pizza spawn points also record this pizza as their current one.
            if (spawnPoint is IPizzaSpawnPoint pizzaSpawnPoint)
                pizzaSpawnPoint.CurrentPizza = this;
        }

    

        public bool CanPickupWithAnimation()
        {
            // Example: with a 30 degree limit, a pizza tilted 45 degrees from world up is picked
            // up without animation.
            return Vector3.Angle(transform.up, Vector3.up) <= maxAngleRequiredForAnimation;
        }

        public void PlayPickUpAnimation()
        {
            animator.SetTrigger("PickUp");
        }

        public void PlayPutDownAnimation()
        {
            animator.SetTrigger("PutDown");
        }

        public void SetPizzaInvisibleForContainer()
        {
            // Makes the pizza kinematic without moving it, then moves its container triggers to
            // another layer.
            SetRigidbody(true, false);

            foreach (Collider collider in containerTriggers)
            {
                collider.gameObject.layer = LayerMask.NameToLayer("IngredientAreaTrigger");
            }
        }


        /// <summary>
        /// Runs on the shared helper, which refuses a new refresh while one is running.
        /// </summary>
        [ContextMenu("Refresh Ingredients Displacement")]
        public void RefreshIngredientsDisplacement()
        {
            if (displacementGeneratorHelper == null)
                displacementGeneratorHelper = new IngredientsMeshGenerationHelper();

            displacementGeneratorHelper.RefreshTransformation(this);
        }

        /// <summary>
        /// onComplete receives false when the refresh is refused or has nothing to displace, and
        /// true after it finishes.
        /// </summary>
        public void RefreshIngredientsDisplacement(Action<bool> onComplete)
        {
            if (displacementGeneratorHelper == null)
                displacementGeneratorHelper = new IngredientsMeshGenerationHelper();

            displacementGeneratorHelper.RefreshTransformation(this, onComplete);
        }

        private IngredientsMeshGenerationHelper displacementGeneratorHelper;

        public override void OnHover(bool over, bool beforeClick, bool LookForRange = true)
        {
            base.OnHover(over, beforeClick);
            if (over)
            {
                // Hover-out only clears the flag; a DisplayOnHover coroutine already running is
                // not stopped here.
                shouldDisplayOnHover = true;
                StartCoroutine(DisplayOnHover(0));
            }
            else
            {
                shouldDisplayOnHover = false;
            }
        }

        protected override void sendInfoToHoverWindow()
        {
            // Nothing is shown while the pizza rides on a movable held in hand.
            if (!IsAttachedToMovableInHand)
                CS.GUI.GUIKitchen.Me.hoverWindow.Show(this);
        }

        public Sprite GetIcon(out Color color)
        {
            // Dough that can change color gets the homemade icon tinted with that color; otherwise
            // the default icon is untinted.
            if(PizzaDoughStats.CanChangeColor())
            {
                color = PizzaDoughStats.GetColor();
                return homemadeIcon;
            }

            color = Color.white;
            return Icon;
        }

        /// <summary>
        /// Holds the state of one refresh at a time; the fields are set at the start and cleared by
        /// Complete.
        /// </summary>
        private class IngredientsMeshGenerationHelper
        {
            PizzaBase pizza;
            PizzaIngredientsComponent ingredients;
            PizzaDecorationCombinerComponent combiner;

            Action<bool> onCompleteTransformation;

            bool inProgress;

            public void RefreshTransformation(PizzaBase pizzaBase, Action<bool> onComplete = null)
            {
                // A call during a running refresh is refused at once rather than queued.
                if (inProgress)
                {
                    onComplete?.Invoke(false);
                    return;
                }

                pizza = pizzaBase;
                if (pizza == null)
                {
                    onComplete?.Invoke(false);
                    return;
                }

                // Both an ingredients and a combiner component are required; without either the
                // refresh reports failure.
                ingredients = pizza.Components.Find(x => x is PizzaIngredientsComponent) as PizzaIngredientsComponent;
                combiner = pizza.Components.Find(x => x is PizzaDecorationCombinerComponent) as PizzaDecorationCombinerComponent;
                if (ingredients == null || combiner == null)
                {
                    onComplete?.Invoke(false);
                    return;
                }

                onCompleteTransformation = onComplete;

                var ingredientsToTransform = new List<IPizzaDecorationProduct>();
                foreach (var product in ingredients.AttachedProducts)
                {
                    // Cheese products with a hidden renderer are left out of displacement.
                    if (product is IPizzaDecorationCheeseProduct cheeseProduct && !cheeseProduct.MainMeshRenderer.enabled)
                        continue;

                    ingredientsToTransform.Add(product);
                }

                if (ingredientsToTransform.Count == 0)
                {
                    onComplete?.Invoke(false);
                    return;
                }

                // Runs on Game.Coroutines rather than on the pizza's own MonoBehaviour.
                Game.Coroutines.StartCoroutine(RefreshRoutine(ingredientsToTransform));
            }

            IEnumerator RefreshRoutine(List<IPizzaDecorationProduct> toDisplace)
            {
                inProgress = true;

                // Combined meshes are split back to the originals for displacement and recombined
                // afterwards, so the combined state is restored as found.
                bool combinedMeshes = combiner.MeshesCombined;
                if (combinedMeshes)
                {
                    combiner.ReturnOriginalMeshes(pizza);
                }

                yield return DisplaceGroups(toDisplace);

                if (combinedMeshes)
                {
                    combiner.CombineMeshes(pizza);
                }

                // The callback is copied before Complete clears it, so it may start a new refresh
                // because inProgress is already false.
                var onComplete = onCompleteTransformation;
                Complete();
                onComplete?.Invoke(true);
            }

            IEnumerator DisplaceGroups(List<IPizzaDecorationProduct> toDisplace)
            {
                // Only the first group resets the height map; later groups displace over the
                // surface left by earlier ones. Each pass removes at least one product, because
                // the first remaining product always joins the empty group.
                int i = 0;
                while (toDisplace.Count > 0)
                {
                    var groupToDisplace = GetObjectsToDisplace(toDisplace, out toDisplace);
                    yield return pizza.DisplaceProductMesh(groupToDisplace, ++i == 1);
                    // Waits one extra frame between groups.
                    yield return null;
                }
            }

            void Complete()
            {
                pizza = null;
                ingredients = null;
                combiner = null;
                onCompleteTransformation = null;

                inProgress = false;
            }

            /// <summary>
            /// Greedy grouping: a product joins the group when its top-down footprint overlaps no
            /// member already taken, otherwise it waits for a later pass. Example: with A, B
            /// overlapping A, and C clear of A, the group is A and C, and B is left for the next
            /// pass.
            /// </summary>
            List<IPizzaDecorationProduct> GetObjectsToDisplace(List<IPizzaDecorationProduct> selectFrom, out List<IPizzaDecorationProduct> notDisplaced)
            {
                List<IPizzaDecorationProduct> outList = new List<IPizzaDecorationProduct>();
                notDisplaced = new List<IPizzaDecorationProduct>();

                for (int i = 0; i < selectFrom.Count; i++)
                {
                    bool canAdd = true;
                    for (int z = 0; z < outList.Count; z++)
                    {
                        if (CheckBoundsOverlap(selectFrom[i].MainMeshRenderer.bounds, outList[z].MainMeshRenderer.bounds, RotationAxis.Y))
                        {
                            canAdd = false;
                            break;
                        }
                    }

                    if (canAdd)
                        outList.Add(selectFrom[i]);
                    else
                        notDisplaced.Add(selectFrom[i]);
                }

                return outList;
            }

            /// <summary>
            /// Rect.Overlaps uses strict comparisons, so footprints that only touch at an edge do
            /// not count as overlapping.
            /// </summary>
            bool CheckBoundsOverlap(Bounds bounds1, Bounds bounds2, RotationAxis flatAxis)
            {
                Rect rect1 = BoundToRect(bounds1, flatAxis);
                Rect rect2 = BoundToRect(bounds2, flatAxis);
                return rect1.Overlaps(rect2);
            }

            /// <summary>
            /// Projects the bounds onto the plane across flatAxis; for Y the rect spans min.x to
            /// max.x and min.z to max.z.
            /// </summary>
            Rect BoundToRect(Bounds bounds, RotationAxis flatAxis)
            {
                return new Rect(
                    flatAxis == RotationAxis.X ? bounds.min.y : bounds.min.x,
                    flatAxis == RotationAxis.Z ? bounds.min.y : bounds.min.z,
                    flatAxis == RotationAxis.X ? bounds.size.y : bounds.size.x,
                    flatAxis == RotationAxis.Z ? bounds.size.y : bounds.size.z);
            }
        }
    }
}
