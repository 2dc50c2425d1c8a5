/*
 * A placeable container that is also a baking form with a single dough slot, adding cake-specific
 * input, fluid and save handling to normal container behaviour. Awake initialises the slot with
 * this form's type and ID, and Start links the slot back to this container. On each frame while
 * hovered, it does the following: queries the thermometer input, moves queued liquid into the slot
 * once it matches a known dough, blocks dough insertion while movables sit inside, sizes an inner
 * collider to the cake height and raises the water surface. Poured batter goes to the slot as
 * summed ingredient amounts instead of ordinary container fluid. Saving adds the slot's state,
 * which is applied after all movables have loaded.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Baking
{
    public class ContainerBakingForm : Container, IBakingForm
    {
        #region Serialized Fields
        [Header("Dough Baking Form Container")]
        [SerializeField] private BakingFormDoughSlot doughBakingForm;
        [SerializeField] private Transform cakeInsideCollider;
        [SerializeField] private float CentimetersHeightMultipler;
        #endregion

        private FormDefinition formDefinition;

        public BakingFormDoughSlot DoughSlot => doughBakingForm;

        /// <summary>
        /// Returns null while a cake sits in the slot; otherwise it returns the base spawn point.
        /// </summary>
        public override SpawnPoint MainSpawnPoint => doughBakingForm?.CurrentCake != null ? null : base.MainSpawnPoint;
        /// <summary>
        /// Builds a new one-element list on every read, so adding to it does not add slots.
        /// </summary>
        public List<BakingFormDoughSlot> DoughSlots => new List<BakingFormDoughSlot>() { doughBakingForm };
        public int FormID => this.id;
        public FormType FormType => FormType.Container;
        /// <summary>
        /// Volume is depth × width × max height from the form definition, which is cached after the
        /// first successful lookup. For example, 20 × 30 × 8 gives 4800. Without a definition it
        /// falls back to the base value and retries the lookup on the next read.
        /// </summary>
        public override float FluidsMaxVolume
        {
            get
            {
                if (formDefinition == null)
                {
                    formDefinition = Game.Configurations.Baking.FormDefinitions.GetFormDefinition(FormType.Container, this.FormID);
                }

                return formDefinition != null ? formDefinition.FormDepthInCentimeters * formDefinition.FormWidthInCentimeters * formDefinition.FormMaxHeight : base.FluidsMaxVolume;
            }
        }


        public override void Start()
        {
            base.Start();
            if (doughBakingForm != null)
            {
                // Back-reference that lets the slot reach its owning container.
                doughBakingForm.OwnerContainerBakingForm = this;
            }
        }

        #region Update
        public override void Update()
        {
            base.Update();
            // All per-frame work below runs only while this container is the hovered object,
            // including liquid transfer, insertion blocking and collider sizing.
            if (Game.KitchenServices.KitchenInput.CurrentHovered != this)
            {
                return;
            }

            // The left-click input is queried with the thermometer insert label only when a
            // thermometer is held and usable on the current cake. Its return value is not used
            // here.
            if (CakeThermometer.IsCakeThermometerInHand() != null && CakeThermometer.IsCakeThermometerActionAvailable(DoughSlot.CurrentCake))
            {
                Game.Input.LeftClick.GetButtonDown(true, "DLC_CC_tmpthm_insert");
            }

            ProcessUpdate();
        }

        private void ProcessUpdate()
        {
            if (virtualProductPartStats != null && virtualProductPartStats.Count > 0)
            {
                InsertLiquidIngredientsToCake();
            }

            // Dough cannot be inserted while any movable is inside the container.
            doughBakingForm.DoughInsertionBlocked = movables.Count > 0;

            UpdateTransformScale();
            UpdateWaterSurfaceLevel();

            // Picking up the cake needs an empty hand, this container hovered, a cake present and
            // a special-action press.
            if (Player.Me.ActiveMovable == null && Game.KitchenServices.KitchenInput.hoveredClickable == this && doughBakingForm.CurrentCake != null && Game.Input.SpecialAction.GetButtonDown(true, "DLC_CC_tltp_pstrpckup"))
            {
                doughBakingForm.PickCurrentCakeToPlayerHand();
            }
        }
        #endregion

        public override void Awake()
        {
            base.Awake();
            // The inner collider starts hidden. UpdateTransformScale turns it on only while a cake
            // exists.
            cakeInsideCollider?.gameObject.SetActive(false);

            DoughSlots.ForEach(slot =>
            {
                slot.Init(this.FormType, this.id);
            });

            DoughSlots.ForEach(slot =>
            {
                // Cakes in this form cannot be picked into a container, unlike in DummyBakingForm.
                slot.AllowPickToContainer = false;
            });
        }

        #region Click
        public override void OnLeftClick()
        {
            base.OnLeftClick();
            // Raw dough in hand is handed to the slot unless the cake has reached maximum height.
            // The thermometer is tried on every click regardless.
            if (Player.Me.ActiveMovable is IRawDough && !DoughSlot.IsCurrentCakeOfMaximumHeight())
            {
                DoughSlot.OnLeftClick();
            }

            CakeThermometer.TryTriggerThermometerAction(DoughSlot.CurrentCake);
        }
        #endregion
     
        #region Save Load
        public override ISavePack SaveYourself()
        {
            return new ContainerBakingFormSave().Set(this);
        }

        
        [System.Serializable]
        public class ContainerBakingFormSave : ContainerSave, ILoadActionsHandler
        {
            public BakingFormDoughSlotSave bakingFormDoughSlotSave;

            #region IContainerPlaceable

            [JsonIgnore]
            public ContainerBakingForm CreatedContainerBakingForm { get; set; }
               
            #endregion
            #region IMovableSaveData
            public override MovableSave Set(IMovable movable)
            {
                base.Set(movable);
                var bakingFormContainer = movable as ContainerBakingForm;
                if (bakingFormContainer != null)
                {
                    // Only the single slot's state is stored. If the movable is not a
                    // ContainerBakingForm, the field stays null.
                    bakingFormDoughSlotSave = new BakingFormDoughSlotSave(bakingFormContainer.doughBakingForm);
                }

                return this;
            }

            public override IMovable AfterLoadMovable()
            {
                // Keeps the created instance so that HandleAfterLoadAll can restore the slot once
                // every movable has loaded.
                CreatedContainerBakingForm = base.AfterLoadMovable() as ContainerBakingForm;
                return CreatedContainerBakingForm;
            }

            public virtual void HandleAfterLoadAll()
            {
                if (CreatedContainerBakingForm != null)
                {
                    CreatedContainerBakingForm.doughBakingForm.ApplySave(bakingFormDoughSlotSave);
                }

                // Cleared so the pack does not keep referencing the scene object after loading.
                CreatedContainerBakingForm = null;
            }

            /// <summary>
            /// Rewrites the stored cake ID when a cake's ID is remapped during load, but only if it
            /// equals oldID.
            /// </summary>
            public void UpdateSlotCakeID(int oldID, int newId)
            {
                if (bakingFormDoughSlotSave.bakingFormDoughSlotCakeID == oldID)
                {
                    bakingFormDoughSlotSave.bakingFormDoughSlotCakeID = newId;
                }
            }
            #endregion
        }
        #endregion

        #region IVirtualProductHandler interface

        private void UpdateWaterSurfaceLevel()
        {
            if (doughBakingForm != null)
            {
                // The water offset rises with cake height. For example, 5 cm × a multiplier of
                // 0.02 gives 0.1.
                water.AdditionalWaterLevelOffset = doughBakingForm.CurrentCakeCentimetersHeight * CentimetersHeightMultipler;
            }
        }

        public override void OnVirtualProductsHit(Dictionary<ProductPartStats, float> virtualProducts, float quantity, bool containsFluid, float temperature)
        {
            // If any product in the hit carries the batter flavour, the whole hit goes to the
            // dough slot. Otherwise the base class treats it as ordinary fluid.
            if (virtualProducts.Keys.Any(product => product.takenFlavours.ContainsKey(Game.Configurations.Baking.Common.BatterID)))
            {
                Dictionary<int, float> ingredients = new Dictionary<int, float>();
                foreach (var product in virtualProducts)
                {
                    // Mixtures are split into their fluid ingredients for the given quantity. Any
                    // other product adds its share times the quantity under its own ID; for
                    // example, 0.5 × 200 adds 100.
                    if (product.Key.productID == Constants.Me.fluidInfos.MixtureID)
                    {
                        foreach(var fluid  in product.Key.GetFluidIngredients(quantity))
                        {
                            // Repeated ingredient ids across products are summed.
                            InsertToDictionary(ingredients, fluid.Key, fluid.Value);
                        }
                    }
                    else
                    {
                        InsertToDictionary(ingredients, product.Key.productID, product.Value * quantity);
                    }
                }

                doughBakingForm.AddIngredients(ingredients);
            }
            else
            {
                base.OnVirtualProductsHit(virtualProducts, quantity, containsFluid, temperature);
            }
        }

        private void InsertLiquidIngredientsToCake()
        {
            Dictionary<int, float> ingredients = new Dictionary<int, float>();
            foreach (ProductPartStats product in virtualProductPartStats)
            {
                //Add base liquid
                InsertToDictionary(ingredients, product.productID, product.quantity * product.gramsToMililitersMultiplier);
                //Add flavour liquids
                foreach (var flavour in product.takenFlavours)
                {
                    InsertToDictionary(ingredients, flavour.Key, flavour.Value);
                }
            }

            // -1 means no known recipe matches. The liquid then stays queued and is retried on the
            // next hovered frame.
            if (Game.Configurations.Baking.DoughDefinitions.EvaluateDoughWithKnownRecipes(ingredients) == -1)
            {
                return;
            }

            doughBakingForm.AddIngredients(ingredients);
            // The queue is cleared only after a successful transfer, so the same liquid is not
            // added twice.
            virtualProductPartStats.Clear();
        }
        #endregion

        #region Transform Scale Update
        private void UpdateTransformScale()
        {
            // The collider is hidden whenever the collider, the slot or the cake is missing.
            if (cakeInsideCollider == null || doughBakingForm == null || doughBakingForm.CurrentCake == null)
            {
                if (cakeInsideCollider != null)
                {
                    cakeInsideCollider.gameObject.SetActive(false);
                }
                return;
            }

            cakeInsideCollider.gameObject.SetActive(true);
            Vector3 scale = cakeInsideCollider.localScale;
            // Only the Y scale changes, to cake height in centimeters times the cake's
            // centimeter-to-unit multiplier. X and Z keep their authored values.
            scale.y = doughBakingForm.CurrentCake.CentimetersHeight * doughBakingForm.CurrentCake.PhysicsComponent.HeightCentimeterToUnityUnitsMultiplier;
            cakeInsideCollider.localScale = scale;
        }
        #endregion

        #region Helper methods

        /// <summary>
        /// Sums into an existing key or inserts a new one. For example, 30 and then 20 for the same
        /// ID gives 50.
        /// </summary>
        private void InsertToDictionary(Dictionary<int, float> dictionary, int key, float value)
        {
            if (dictionary.ContainsKey(key))
            {
                dictionary[key] += value;
            }
            else
            {
                dictionary.Add(key, value);
            }
        }
        #endregion

    }
}
