/*
 * Models a measuring cup that holds either a loose product, counted in grams, or a virtual liquid
 * mixture, and keeps its visuals, animations and water surface in step with what it holds. Loose
 * product goes in through AddLooseProduct, which caps the total at toolMaximumGramsCapacity. The
 * RemoveLooseProduct coroutine empties it by spawning and throwing physical product parts until no
 * grams are left. Fluids arrive through AddFluidToContainer, which updates temperature and surface
 * height, folds the liquid into a single mixture entry of virtualProductPartStats and recolours
 * the surface; OnFluidLeak drains every entry by the same fraction. Awake registers the cup for
 * saving and resets it to empty, and AfterLoadApply replays a saved loose product through the
 * normal add path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;


namespace Baking
{
    public class MeasuringCup : MovableTool, IFluidContainer
    {
        [Header("Topping Decoration Tool")]
        [SerializeField] private float toolMaximumGramsCapacity;
        [SerializeField] private ToppingDecorationToolVisuals toppingDecorationToolVisuals;
        [SerializeField] private Transform productSpawnPosition;
        [SerializeField] private float productThrowForce;
        [SerializeField] private Animator modelAnimator;
        [SerializeField] private float fillAnimationTime;
        [SerializeField] private float dropAnimationTime;
        [SerializeField] private WaterSurface waterSurface;
        [SerializeField] private global::Configuration.StandsConfiguration.VirtualProductSphereDataCell.VirtualSphereTypes virtualSphereType;
        public Collider BottomCollider;
        #region Properties

        /// <summary>
        /// True while the cup holds a loose product (an ID other than the empty marker -1) or any
        /// liquid entry; Update uses it to pick between the "drop" and "pick" prompts.
        /// </summary>
        public bool TransferSomething => LooseProductID != -1 || IsAnyFluid;

        public IReadOnlyList<ProductPartStats> VirtualProductPartStats => virtualProductPartStats;

        // Loose Product Transfer Members

        public int LooseProductID { get; private set; }
        public float LooseProductGrams { get; private set; }
        public float ToolMaximumGramsCapacity => toolMaximumGramsCapacity;
        /// <summary>
        /// Clamped so that grams above capacity give 0 rather than a negative value.
        /// </summary>
        public float ToolRemainingGramsCapacity => Mathf.Clamp(ToolMaximumGramsCapacity - LooseProductGrams, 0, ToolMaximumGramsCapacity);
        public float ToolGramsCapacityRatio => LooseProductGrams / toolMaximumGramsCapacity;

        public WaterSurface WaterSurface => waterSurface;

        // FluidContainer IFluidContainer Members
        public float FluidsTemperature { get; private set; }
        public float FluidsMaxVolume => toolMaximumGramsCapacity;
        /// <summary>
        /// Sums only entries whose type is Liquid, so non-liquid virtual entries never count
        /// towards the fluid volume that leaks and temperature mixing use.
        /// </summary>
        public float FluidsQuantity
        {
            get
            {
                float fluidsQuantity = 0.0f;

                foreach (ProductPartStats PPS in virtualProductPartStats)
                {
                    if (PPS.type.Is(ProductType.Liquid))
                    {
                        fluidsQuantity += PPS.quantity;
                    }
                }

                return fluidsQuantity;
            }
        }
        public float FluidsMass { get; private set; }
        public float FluidsDensity
        {
            get
            {
                float fluidsDensity = 0.0f;

                foreach (ProductPartStats PPS in virtualProductPartStats)
                {
                    if (PPS.type.Is(ProductType.Liquid))
                    {
                        fluidsDensity += PPS.density;
                    }
                }

                return fluidsDensity;
            }
        }
        /// <summary>
        /// Checks the type flag of each entry rather than the mixture ID, so it can disagree with
        /// GetFluid if a liquid entry carries another product ID.
        /// </summary>
        public bool IsAnyFluid
        {
            get
            {
                for (int i = 0; i < virtualProductPartStats.Count; i++)
                {
                    if (virtualProductPartStats[i].type.Is(ProductType.Liquid))
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        public Collider BottomColliderProperty => BottomCollider;
        public HeatTrigger OwnHeatTriggerProperty => null;
        /// <summary>
        /// Reports the mixture's goodness type, or ThermalFrying when no mixture entry exists.
        /// </summary>
        public GoodnesType FluidsGoodnesType
        {
            get
            {
                ProductPartStats fluidProductPartStats = GetFluid();
                if (fluidProductPartStats != null)
                {
                    return fluidProductPartStats.FluidGoodnesType;
                }

                return GoodnesType.ThermalFrying;
            }
        }
        #endregion

        /// <summary>
        /// Virtual contents of the cup. Once liquid is present, non-liquid additions turn into
        /// taken tastes on the mixture rather than separate entries, and GetFluid finds the mixture
        /// by MixtureID.
        /// </summary>
        private List<ProductPartStats> virtualProductPartStats = new List<ProductPartStats>();
        /// <summary>
        /// Thermal goodness types whose point values darken the liquid colour in
        /// ChangeWaterVisuals.
        /// </summary>
        private readonly List<GoodnesType> thermalGoodnessAppealToColor = new List<GoodnesType>
        {
            GoodnesType.ThermalBaking,
            GoodnesType.ThermalFrying,
            GoodnesType.ThermalGrilled,
            GoodnesType.ThermalDeepFrying
        };

        #region Unity Methods

        /// <summary>
        /// The base Awake runs first, then the cup registers for saving. The water surface is
        /// initialised only when one is assigned, and ClearContent(0) sets the empty marker -1 and
        /// refreshes the visuals with no transition time.
        /// </summary>
        public override void Awake()
        {
            base.Awake();
            Game.SaveLoadManager.RegisterToSave(this);
            if(WaterSurface != null)
            {
                WaterSurface.Init(this);
            }
            ClearContent(0.0f);
        }

        /// <summary>
        /// Shows an input prompt only while this cup is the player's active movable and the hovered
        /// object is a Container holding at least one LooseProduct part. The prompt key ends in
        /// "drop" when the cup already carries something and "pick" otherwise.
        /// </summary>
        public override void Update()
        {
            base.Update();
            if (Player.Me.ActiveMovable == this && Game.KitchenServices.KitchenInput.CurrentHovered != null && Game.KitchenServices.KitchenInput.CurrentHovered is Container)
            {
                Container container = Game.KitchenServices.KitchenInput.CurrentHovered as Container;

                if (container.parts.Any(p => p.stats.type == ProductType.LooseProduct))
                {
                    Game.Input.LeftClick.GetButtonDown(true, "DLC_CC_measuringCup_" + (TransferSomething ? "drop" : "pick"));
                }
            }
        }

        #endregion

        #region Loose Product Transfer Methods

        /// <summary>
        /// Replays the saved product through AddLooseProduct with zero visual duration, so the same
        /// validity check and capacity cap apply to loaded data. A saved ID of -1 leaves the cup as
        /// Awake cleared it.
        /// </summary>
        public void AfterLoadApply(MeasuringCupSave save)
        {
            if (save.LooseProductID != -1)
            {
                float quantityAdded;
                AddLooseProduct(save.LooseProductID, save.LooseProductGrams, 0, out quantityAdded);
            }
        }

        public bool IsLooseProductValid(int looseProductID) => Game.Configurations.Baking.LooseProducts.FindLooseProductDispenserData(looseProductID) != null;

        /// <summary>
        /// A product can go in only if its dispenser data exists and the cup is empty (ID -1 or
        /// about 0 grams) or already holds the same ID, so two loose products never mix.
        /// </summary>
        public bool CanAddProduct(int looseProductID) =>
            IsLooseProductValid(looseProductID)
            && (LooseProductID == -1
                || Mathf.Approximately(LooseProductGrams, 0)
                || looseProductID == LooseProductID
               );

        /// <summary>
        /// Returns true only when some grams were actually added. quantityAdded reports the part
        /// that fit: with capacity 100 and 80 g held, adding 30 gives quantityAdded 20 and leaves
        /// 100 g.
        /// </summary>
        public bool AddLooseProduct(int looseProductID, float quantity, float duration, out float quantityAdded)
        {
            if (!CanAddProduct(looseProductID))
            {
                quantityAdded = 0;
                return false;
            }

            // The ID is set before the capacity check, so a call that adds nothing to a cup that
            // is already full still leaves this ID in place.
            LooseProductID = looseProductID;
            quantityAdded = quantity;

            if (LooseProductGrams + quantity > ToolMaximumGramsCapacity)
            {
                quantityAdded = ToolMaximumGramsCapacity - LooseProductGrams;
            }

            if (quantityAdded <= 0)
            {
                return false;
            }

            // Clamped to capacity, so adding the full requested quantity gives the same total as
            // adding quantityAdded.
            LooseProductGrams = Mathf.Clamp(LooseProductGrams + quantity, 0, ToolMaximumGramsCapacity);
            toppingDecorationToolVisuals.UpdateVisualsByToppingType(LooseProductID, ToolGramsCapacityRatio, duration);

            return true;
        }

        /// <summary>
        /// Coroutine that plays the "Fill" state and waits fillAnimationTime. Without an animator
        /// it ends at once, so callers yielding on it wait for nothing.
        /// </summary>
        public IEnumerator PlayFillAnimation()
        {
            if (modelAnimator != null)
            {
                modelAnimator.Play("Fill");
                yield return new WaitForSeconds(fillAnimationTime);
            }
        }

        /// <summary>
        /// Same pattern as PlayFillAnimation, using the "Drop" state and dropAnimationTime.
        /// </summary>
        public IEnumerator PlayDropAnimation()
        {
            if (modelAnimator != null)
            {
                modelAnimator.Play("Drop");
                yield return new WaitForSeconds(dropAnimationTime);
            }
        }

        public void PlayIdleAnimation()
        {
            if (modelAnimator != null)
            {
                modelAnimator.CrossFade("Idle", 0.10f);
            }
        }

        /// <summary>
        /// Coroutine that empties the loose product one spawned part at a time, with a duration
        /// pause between parts but none after the last. ClearContent then resets the ID to -1. Each
        /// step lowers LooseProductGrams, so the loop ends once the grams reach 0.
        /// </summary>
        public IEnumerator RemoveLooseProduct(float duration)
        {
            while (LooseProductGrams > 0)
            {
                SpawnSingleProductInstance(duration);

                if (LooseProductGrams > 0)
                {
                    yield return new WaitForSeconds(duration);
                }
            }

            ClearContent(0);
        }

        /// <summary>
        /// Resets to the empty state (ID -1, 0 grams) and updates the topping visuals over the
        /// given duration. Fluid entries are left as they are.
        /// </summary>
        public void ClearContent(float duration)
        {
            LooseProductID = -1;
            LooseProductGrams = 0;
            toppingDecorationToolVisuals.UpdateVisualsByToppingType(LooseProductID, ToolGramsCapacityRatio, duration);
        }

        /// <summary>
        /// Spawns one physical part holding the dispenser's per-instance quantity, or whatever
        /// remains if that is less. With 25 g per instance and 60 g held, successive calls spawn
        /// 25, 25 and 10 g. The part's stats are cloned from the product group with that quantity,
        /// it is thrown downward and the grams and visuals are reduced to match.
        /// </summary>
        private void SpawnSingleProductInstance(float duration)
        {
            LooseProductDispenserData looseProduct = Game.Configurations.Baking.LooseProducts.FindLooseProductDispenserData(LooseProductID);
            float quantityPerInstance = looseProduct.GetQuantityPerInstance();

            if (quantityPerInstance > LooseProductGrams)
            {
                quantityPerInstance = LooseProductGrams;
            }

            GameObject spawnedPart = GameObject.Instantiate(Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.PARTS, LooseProductID.ToString()), productSpawnPosition.position, Quaternion.identity);
            ProductPart ppScript = spawnedPart.GetComponent<ProductPart>();

            ProductGroup productGroup = ProductsManager.Me.GetProductGroup(LooseProductID);
            ppScript.stats = productGroup.stats.CloneToPartStats(LooseProductID, productGroup.type, quantityPerInstance);

            ActionsManager.Me.Throw(ppScript, Vector3.down, true, 0f, false);
            LooseProductGrams = Mathf.Clamp(LooseProductGrams - quantityPerInstance, 0, ToolMaximumGramsCapacity);
            toppingDecorationToolVisuals.UpdateVisualsByToppingType(LooseProductID, ToolGramsCapacityRatio, duration);
        }

        protected override void sendInfoToHoverWindow()
        {
            CS.GUI.GUIKitchen.Me.hoverWindow.Show(this);
        }
        #endregion

        #region Water Methods
        /// <summary>
        /// Returns the first virtual entry whose product ID is MixtureID, or null when the cup
        /// holds no mixed liquid.
        /// </summary>
        public ProductPartStats GetFluid()
        {
            return virtualProductPartStats.Find(x => x.productID == Constants.Me.fluidInfos.MixtureID);
        }

        /// <summary>
        /// A zero quantity does nothing. Physicals run before the virtual product is added, so
        /// SetTemperature weights the incoming temperature against the quantity that was already in
        /// the cup. Visuals run last so they see the updated mixture.
        /// </summary>
        public void AddFluidToContainer(ProductPartStats fluidPPS, float fluidQuantity, float fluidTemperature)
        {
            if (fluidQuantity == 0) return;
            ChangeWaterPhysicals(fluidQuantity, fluidTemperature);
            AddVirtualProductToContainer(fluidPPS, fluidQuantity);
            ChangeWaterVisuals(fluidPPS);
        }

        /// <summary>
        /// True only when liquid is present and the given stats are non-null and carry at least one
        /// taken flavour.
        /// </summary>
        private bool HasProductPartStatsAnyTakenFlavours(ProductPartStats productPartStats)
        {
            if (IsAnyFluid == false)
            {
                return false;
            }

            if (productPartStats == null || productPartStats.takenFlavours.Any() == false)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Recolours the surface only when the mixture has taken flavours. Positive point values
        /// for the thermal types across all thermal areas of the incoming stats are averaged,
        /// clamped to 50..100 and remapped into 0..60. The colour's brightness is then cut by that
        /// many percent: a remapped 30 turns brightness 0.8 into 0.56. The fluid data for the
        /// visuals comes from the taken flavour with the largest quantity when it has fluid data,
        /// and otherwise from GetContainerFluidId.
        /// </summary>
        private void ChangeWaterVisuals(ProductPartStats stats)
        {
            ProductPartStats fluids = GetFluid();

            if (HasProductPartStatsAnyTakenFlavours(fluids) == false)
            {
                return;
            }

            Color waterColor = fluids.fluidsColorData.EvaluateColor();

            List<float> goodnessPointValues = new List<float>();
            foreach(ThermalGoodness.ThermalGoodnessArea area in stats.thermalGoodness.Areas)
            {
                foreach(GoodnesType goodnessType in thermalGoodnessAppealToColor)
                {
                    float pointValue = area.GetPointValue(goodnessType);

                    if (pointValue > 0)
                    {
                        goodnessPointValues.Add(pointValue);
                    }
                }
            }

            float averageGoodness = 0.0f;

            if(goodnessPointValues.Any())
            {
                averageGoodness = goodnessPointValues.Average();
            }

            float fromMinRangeGoodness = 50.0f;
            float fromMaxRangeGoodness = 100.0f;
            float toMinRangeValue = 0.0f;
            float toMaxRangeValue = 60.0f;
            
            float remappedGoodness = Extensions.RemapValue(Mathf.Clamp(averageGoodness, fromMinRangeGoodness, fromMaxRangeGoodness), fromMinRangeGoodness, fromMaxRangeGoodness, toMinRangeValue, toMaxRangeValue);

            float h = 0;
            float s = 0;
            float v = 0;
            Color.RGBToHSV(waterColor, out h, out s, out v);

            v = v - (remappedGoodness * v / 100.0f);

            waterColor = Color.HSVToRGB(h, s, v);

            int containerFluidID = GetContainerFluidId();

            FluidData fluidData = ProductsManager.Me.GetFluidData(containerFluidID);
            int mostQuantityTakenFlavourID = GetFluid().GetMostQuantityTakenFlavour();
            FluidData mostQuantityFlavourFluidData = ProductsManager.Me.GetFluidData(mostQuantityTakenFlavourID);

            fluidData = mostQuantityFlavourFluidData != null ? mostQuantityFlavourFluidData : fluidData;

            LiquidVisualsData liquidVisualsData = new LiquidVisualsData(waterColor, fluidData);

            WaterSurface.UpdateLiquidVisuals(liquidVisualsData);
        }

        /// <summary>
        /// Classifies the mixture. While baking, a mixture for which MixtureIsButter holds becomes
        /// the batter ID. Otherwise the taste ratio is tested against the cream, dressing and soup
        /// thresholds in that order, and the first threshold it meets wins. Below all of them the
        /// mixture ID is kept; with no fluid the result is -1.
        /// </summary>
        private int GetContainerFluidId()
        {
            if (GetFluid() == null)
            {
                return -1;
            }

            float tasteRatio = GetFluidTasteRatio();
            int fluidID = 0;

            if (GameManager.Me.GameState.HasFlag(GameState.Baking) && GetFluid().MixtureIsButter())
            {
                fluidID = Game.Configurations.Baking.Common.BatterID;
            }
            else if (tasteRatio >= Constants.Me.fluidInfos.CreamRatio)
            {
                fluidID = Constants.Me.fluidInfos.CreamID;
            }
            else if (tasteRatio >= Constants.Me.fluidInfos.DressingRatio)
            {
                fluidID = Constants.Me.fluidInfos.DressingID;
            }
            else if (tasteRatio >= Constants.Me.fluidInfos.SoupRatio)
            {
                fluidID = Constants.Me.fluidInfos.SoupID;
            }
            else
            {
                fluidID = Constants.Me.fluidInfos.MixtureID;
            }

            return fluidID;
        }

        /// <summary>
        /// Share of taken flavours from non-liquid, non-spice products among all counted flavours.
        /// Liquid flavours go into spiceQuantity and spices are left out entirely: 70 from a sauce
        /// and 30 from a liquid give 0.7. Returns 0 when there are no flavours or the sum is about
        /// zero.
        /// </summary>
        private float GetFluidTasteRatio()
        {
            ProductPartStats fluidProductPartStats = GetFluid();

            if (HasProductPartStatsAnyTakenFlavours(fluidProductPartStats) == false)
            {
                return 0;
            }

            float sauceCreamDressingSoupQuantity = 0;
            float spiceQuantity = 0;

            foreach (var takenFlavour in fluidProductPartStats.takenFlavours)
            {
                ProductGroup takenFlavourProductGroup = ProductsManager.Me.GetProductGroup(takenFlavour.Key);

                if (takenFlavourProductGroup.type.Is(ProductType.Liquid))
                {
                    spiceQuantity += takenFlavour.Value;
                }
                else if (!takenFlavourProductGroup.type.Is(ProductType.Spice))
                {
                    sauceCreamDressingSoupQuantity += takenFlavour.Value;
                }
            }

            if (Mathf.Approximately(sauceCreamDressingSoupQuantity + spiceQuantity, 0))
            {
                return 0;
            }

            return sauceCreamDressingSoupQuantity / (sauceCreamDressingSoupQuantity + spiceQuantity);
        }

        /// <summary>
        /// Merges a new virtual product into the contents. A liquid either mixes into the existing
        /// mixture or becomes a new mixture entry. A non-liquid becomes a taken taste when a
        /// mixture exists; otherwise its quantity is merged into an entry with the same product ID,
        /// or it is added as a new entry.
        /// </summary>
        private void AddVirtualProductToContainer(ProductPartStats newPPS, float pQuantity)
        {
            ProductPartStats containerFluid = GetFluid();

            if (newPPS.type.Is(ProductType.Liquid))
            {
                if (containerFluid != null)
                {
                    newPPS.quantity = pQuantity;

                    float mixtureFluidQuantity = 0;
                    containerFluid.MixFluids(newPPS, out mixtureFluidQuantity, GameManager.Me.GameLogic);
                }
                else
                {
                    // First liquid: the clone is renamed to MixtureID with cleared tastes and
                    // takes its flavour rate from the mixture product group. Its colour amount is
                    // reduced to pQuantity, and each thermal area receives the incoming liquid's
                    // average value per goodness type.
                    ProductGroup mixtureProduct = ProductsManager.Me.GetProductGroup(Constants.Me.fluidInfos.MixtureID);

                    containerFluid = newPPS.Clone();
                    containerFluid.takenFlavours.Clear();
                    containerFluid.productID = Constants.Me.fluidInfos.MixtureID;
                    containerFluid.flavour.flavourToCatalystPerSecond = mixtureProduct.stats.Flavour.flavourToCatalystPerSecond;
                    containerFluid.quantity = pQuantity;
                    containerFluid.fluidsColorData.SubtractAmount(containerFluid.fluidsColorData.OverallAmount - (pQuantity));
                    containerFluid.thermalGoodness.CreateArea(true);
                    float averageGoodnessValue;
                    foreach (GoodnesType type in GoodnessTypes.Array)
                    {
                        averageGoodnessValue = newPPS.thermalGoodness.GetAverageValue(type);
                        foreach (ThermalGoodness.ThermalGoodnessArea area in containerFluid.thermalGoodness.Areas)
                        {
                            area.SetVisualValue(averageGoodnessValue);
                            area.SetPointValue(type, averageGoodnessValue);
                        }
                    }
                    
                    foreach (var takenFlavour in newPPS.takenFlavours)
                        containerFluid.AddTakenTaste(takenFlavour.Key, takenFlavour.Value);

                    // Runs backwards so that removing entries does not skip the next index. Each
                    // non-liquid entry already in the cup is turned into a taken taste worth
                    // quantity times its flavour value and then removed, so after this only
                    // liquids remain.
                    for (int i = virtualProductPartStats.Count - 1; i >= 0; --i)
                    {
                        if (!virtualProductPartStats[i].type.Is(ProductType.Liquid))
                        {
                            float flavourValue = virtualProductPartStats[i].quantity * virtualProductPartStats[i].flavour.FlavourValue;

                            if (flavourValue > 0)
                            {
                                containerFluid.AddTakenTaste(virtualProductPartStats[i].productID, flavourValue);
                            }

                            virtualProductPartStats.Remove(virtualProductPartStats[i]);
                        }
                    }

                    virtualProductPartStats.Add(containerFluid);
                }
            }
            else
            {
                if (containerFluid != null)
                {
                    float addedFlavourValue = pQuantity * newPPS.flavour.FlavourValue;
                    containerFluid.AddTakenTaste(newPPS.productID, addedFlavourValue);
                }
                else
                {
                    ProductPartStats containerProduct = virtualProductPartStats.Find(fpps => fpps.productID == newPPS.productID);
                    if (containerProduct != null)
                    {
                        containerProduct.quantity += pQuantity;
                    }
                    else
                    {
                        containerProduct = newPPS.Clone();
                        containerProduct.quantity = pQuantity;
                        virtualProductPartStats.Add(containerProduct);
                    }

                    containerProduct.MixFlavour(newPPS, pQuantity);
                }
            }
        }

        /// <summary>
        /// Activates the surface for a positive quantity, raises its height by the added quantity
        /// and mixes the temperature. Every step that touches the surface is skipped when no
        /// WaterSurface is assigned.
        /// </summary>
        private void ChangeWaterPhysicals(float quantity, float temperature)
        {
            SetWaterActive(quantity);
            SetHeight(quantity, true);
            SetTemperature(quantity, temperature);
        }

        private void ChangeWaterPhysicals()
        {
            float fluidsQuantity = FluidsQuantity;
            float fluidsTemp = FluidsTemperature;
            float fluidsDensity = FluidsDensity;
            SetWaterActive(fluidsQuantity);
            SetHeight(0.000001f, true);
            SetTemperature(fluidsQuantity, fluidsTemp);
        }

        private void SetWaterActive(float quantity)
        {
            if (WaterSurface != null)
			{
                if (quantity > 0.0f)
                {
                    WaterSurface.Active = true;
                }
			}
        }

        private void SetHeight(float quantity, bool setQuantity)
        {
            if (WaterSurface != null)
			{
                WaterSurface.ChangeHeight(quantity, setQuantity);
			}
        }

        /// <summary>
        /// Quantity-weighted average of the current and incoming temperatures: 100 at 20 degrees
        /// plus 50 at 80 gives (2000 + 4000) / 150 = 40. Nothing changes when the temperatures
        /// already match.
        /// </summary>
        private void SetTemperature(float quantity, float temperature)
        {
            if (FluidsTemperature != temperature)
            {
                float currentFluidsQuantity = FluidsQuantity;
                SetFluidsTemperature((FluidsTemperature * currentFluidsQuantity + temperature * quantity) / (currentFluidsQuantity + quantity));
            }


        }

        /// <summary>
        /// Every temperature write passes through this clamp between StartingFluidsTemperature and
        /// 100, including the resets to 0 after the cup is emptied.
        /// </summary>
        private void SetFluidsTemperature(float fluidsTemp)
        {
            FluidsTemperature = Mathf.Clamp(fluidsTemp, Constants.Me.fluidInfos.StartingFluidsTemperature, 100f);
        }

        /// <summary>
        /// Removes only the mixture entry: the surface is lowered by the mixture's quantity, its
        /// colour data is cleared, the mass is recomputed and the surface deactivated. Non-liquid
        /// entries stay.
        /// </summary>
        public void ClearContaierFromFluid()
        {
            ProductPartStats fluidsProductPartStats = GetFluid();

            if (fluidsProductPartStats != null)
            {
                WaterSurface.ChangeHeight(-fluidsProductPartStats.quantity, true);
                fluidsProductPartStats.fluidsColorData.Clear();
                virtualProductPartStats.Remove(fluidsProductPartStats);

                CalculateFluidMass();

                WaterSurface.Active = false;
                SetFluidsTemperature(0);
            }
        }

        public void CalculateFluidMass()
        {
            FluidsMass = Container.CalculateFluidMass(virtualProductPartStats);
        }

        /// <summary>
        /// Drains every entry by the fraction quantity / FluidsQuantity once the quantity is at
        /// least 1; below that it returns null and changes nothing. The quantity is clamped to [1,
        /// fluid volume], and an empty cup uses 1 as the volume. With 200 of fluid, a leak of 50
        /// removes 25% of each entry, so a liquid entry of 200 loses 50. Its taken flavours shrink
        /// by 50 / 200 = 0.25 of their value, and that share moves onto a clone that goes to the
        /// leak controller. Entries left with less than 1 are removed, and i is stepped back so
        /// that the next entry is not skipped.
        /// </summary>
        public Dictionary<ProductPartStats, float> OnFluidLeak(float quantity, WaterSurfaceLeakController leakController)
        {
            Dictionary<ProductPartStats, float> outLeakProducts = null;

            if (quantity >= 1.0f)
            {
                float fluidsQuantity = FluidsQuantity > 0 ? FluidsQuantity : 1;
                quantity = Mathf.Clamp(quantity, 1.0f, fluidsQuantity);

                outLeakProducts = new Dictionary<ProductPartStats, float>();

                for (int i = 0; i < virtualProductPartStats.Count; i++)
                {
                    float leakQuantityPart = virtualProductPartStats[i].quantity * (quantity / fluidsQuantity);

                    if (virtualProductPartStats[i].type.Is(ProductType.Liquid))
					{
                        // For a liquid, this ratio is applied to the taken flavours; the
                        // dictionary value for the leaked clone is the entry's share of the fluid
                        // volume before its quantity is reduced.
                        float ratio = leakQuantityPart / fluidsQuantity;

                        ProductPartStats leakingProductPartStats = virtualProductPartStats[i].Clone();
                        leakingProductPartStats.takenFlavours.Clear();
                        leakingProductPartStats.density = virtualProductPartStats[i].density;

                        // Keys are copied into a new list because entries are changed or removed
                        // from takenFlavours inside the loop.
                        foreach (int takenFlavourKey in new List<int>(virtualProductPartStats[i].takenFlavours.Keys))
                        {
                            float takenFlavourValue = virtualProductPartStats[i].takenFlavours[takenFlavourKey] * ratio;

							if (leakingProductPartStats.takenFlavours.ContainsKey(takenFlavourKey))
							{
                                leakingProductPartStats.takenFlavours[takenFlavourKey] += takenFlavourValue;
                            }
							else
							{
                                leakingProductPartStats.takenFlavours.Add(takenFlavourKey, takenFlavourValue);
                            }
                            
                            virtualProductPartStats[i].takenFlavours[takenFlavourKey] -= takenFlavourValue;

                            if (virtualProductPartStats[i].takenFlavours[takenFlavourKey] <= 0)
                            {
                                virtualProductPartStats[i].takenFlavours.Remove(takenFlavourKey);
                            }
                        }

                        outLeakProducts.Add(leakingProductPartStats, virtualProductPartStats[i].quantity / fluidsQuantity);
                    }
					else
					{
                        outLeakProducts.Add(virtualProductPartStats[i], leakQuantityPart / quantity);
                    }

                    // Only change fluid quantity
                    virtualProductPartStats[i].quantity -= leakQuantityPart;

                    if (virtualProductPartStats[i].quantity < 1)
                    {
                        virtualProductPartStats.Remove(virtualProductPartStats[i]);
                        i--;
                    }
                }

                if (leakController != null)
                {
                    leakController.LeakFluid(outLeakProducts, quantity, virtualSphereType);
                }

                // An exact zero check: the surface switches off and the temperature resets only
                // when the leak leaves no liquid quantity at all.
                if (FluidsQuantity == 0)
                {
                    WaterSurface.Active = false;
                    SetFluidsTemperature(0);
                }
            }

            return outLeakProducts;
        }

        public void OnVirtualProductsHit(Dictionary<ProductPartStats, float> virtualProducts, float quantity, bool containsFluid, float temperature)
        {
            // We do not want to get any virtual products here. Its just a measuring cup..
        }

        public void ChangeOwnHeatTriggerActiveState(bool isActive)
        {
            // No heat trigger, so we should do nothing..
        }
        #endregion

        /// <summary>
        /// Writes a MeasuringCupSave filled from this cup; AfterLoadApply applies the loaded data
        /// back.
        /// </summary>
        public override MovableSave SaveMovable()
        {
            return new MeasuringCupSave().Set(this);
        }
    }
}
