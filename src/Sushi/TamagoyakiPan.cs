/*
 * A Container subclass for the tamagoyaki pan that owns a TamagoyakiFryingLogic, binding it on
 * Awake and releasing it on OnDestroy. Each frame it heats the logic on simulation ticks, and it
 * runs the spatula context when the roll action is pressed while a spatula hovers over the pan.
 * Left clicks go through the same checks as the cursor: a spatula needs CanRoll, a held container
 * needs enough fluid and an addable layer, and an allowed oil bottle runs the add-oil context.
 * Saving adds the logic state to the container save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;

namespace Sushi
{
    public sealed class TamagoyakiPan : Container
    {
        /// <summary>
        /// Set stores the logic state after the base container state, and AfterLoadMovable restores
        /// the base movable before the logic.
        /// </summary>
        [Serializable]
        private class SavePack : ContainerSave
        {
            public TamagoyakiFryingLogic.SaveData logicSaveData;

            public override MovableSave Set(IMovable movable)
            {
                base.Set(movable);

                TamagoyakiPan tamagoyakiPan = (TamagoyakiPan)movable;
                logicSaveData = tamagoyakiPan.FryingLogic.GetSaveData();

                return this;
            }

            public override IMovable AfterLoadMovable()
            {
                // If the restored movable is not a pan, the cast gives null, an error is logged
                // and null is returned.
                TamagoyakiPan tamagoyakiPan = base.AfterLoadMovable() as TamagoyakiPan;

                if (tamagoyakiPan == null)
                {
                    Debug.LogError("Error loading Tamagoyaki Pan");
                    return null;
                }

                tamagoyakiPan.fryingLogic.LoadSaveData(logicSaveData);

                return tamagoyakiPan;
            }
        }

        [SerializeField] private TamagoyakiFryingLogic fryingLogic;
        public TamagoyakiFryingLogic FryingLogic => fryingLogic;

        [SerializeField] private SpawnPoint omeletteSpawnPoint;
        public SpawnPoint OmeletteSpawnPoint => omeletteSpawnPoint;

        [SerializeField] private ContextObjects addOilCustomContext;

        public override void Awake()
        {
            base.Awake();
            fryingLogic.Init(this);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            fryingLogic.Deinit();
        }

        public override void Update()
        {
            base.Update();

            // Heat is applied only on simulation ticks, using the tick duration, the pan's Heat
            // and its fluid goodness type.
            if (fryingLogic.IsActive && Game.KitchenServices.Stands.SimTick)
            {
                fryingLogic.GainHeat(Game.KitchenServices.Stands.SimTickTime, Heat, FluidsGoodnesType);
            }

            bool canRoll = fryingLogic.IsActive && fryingLogic.CanRoll && fryingLogic.HasRemainingRolls;
            bool spatulaHeld = Player.Me.ActiveMovable is SpatulaController;
            bool hoveringPan = Game.KitchenServices.KitchenInput.CurrentHovered == this;
            bool roll = Game.Input.SpecialAction.GetButtonDown(true, "roll_omelette");
            // All four conditions must hold in the same frame, and the roll goes through the
            // context strategy between the held spatula and the pan.
            if (canRoll && spatulaHeld && hoveringPan && roll)
            {
                LanleTix.Singleton<ContextStrategyController>.Me.Execute
                (
                    Player.Me.ActiveMovable.gameObject.GetComponent<ContextObjectData>(),
                    GetComponent<ContextObjectData>()
                );
            }
        }

        public override ISavePack SaveYourself()
        {
            return new SavePack().Set(this);
        }

        /// <summary>
        /// The product being cooked is reported as an extra virtual product only while a process
        /// runs.
        /// </summary>
        public override void GetCustomVirtualProducts(List<ProductPartStats> customVirtualProducts)
        {
            base.GetCustomVirtualProducts(customVirtualProducts);
            if (fryingLogic != null && fryingLogic.IsActive)
            {
                customVirtualProducts.Add(fryingLogic.ProductPartStats);
            }
        }

        /// <summary>
        /// An active process is ended and reported as removed, and the base removal is skipped in
        /// that case.
        /// </summary>
        public override bool RemoveCustomVirtualProducts()
        {
            if (fryingLogic.IsActive)
            {
                fryingLogic.EndProcess();
                return true;
            }

            return base.RemoveCustomVirtualProducts();
        }

        public override void OnLeftClick()
        {
            var heldMovable = Player.Me.ActiveMovable;

            // Both early returns drop the click without calling the base handler.
            if (heldMovable is SpatulaController && !CanRoll())
            {
                return;
            }

            if (heldMovable is Container heldContainer && !CanPourWithContainer(heldContainer))
            {
                return;
            }

            // An oil bottle whose ID is in the allowed liquids list runs the custom add-oil
            // context instead of the default interaction.
            if (heldMovable is InfiniteFluidProduct oilBottle &&
                Game.Configurations.Sushi.Tamagoyaki.TamagoyakiAllowedLiquids.Contains(oilBottle.ID))
            {
                var heldMovableContextData = heldMovable.gameObject.GetComponent<ContextObjectData>();
                var thisContextData = gameObject.GetComponent<ContextObjectData>();
                LanleTix.Singleton<ContextStrategyController>.Me.Execute(heldMovableContextData, thisContextData,
                    addOilCustomContext);
            }
            else
            {
                base.OnLeftClick();
            }
        }

        /// <summary>
        /// A held container with no fluid counts as 0. With 50 needed per pour, a container holding
        /// 30 is refused.
        /// </summary>
        private bool CanPourWithContainer(Container container)
        {
            float mixtureQuantityPerPour = Game.Configurations.Sushi.Tamagoyaki.MixtureQuantityPerPour;
            float qty = container.GetFluid()?.quantity ?? 0;
            return qty >= mixtureQuantityPerPour && CanAddLiquid();
        }

        private bool CanAddLiquid()
        {
            // Without an active process, only an invalid liquid already in the pan blocks pouring.
            return !ContainsInvalidLiquid() && (!FryingLogic.IsActive || FryingLogic.CanAddLiquid());
        }

        private bool ContainsInvalidLiquid()
        {
            var fluid = GetFluid();
            if (fluid != null)
            {
                foreach (var (productId, _) in fluid.takenFlavours)
                {
                    if (Game.Configurations.Common.Products.GetProductByID(productId).type == ProductType.Liquid &&
                        !Game.Configurations.Sushi.Tamagoyaki.IsLiquidAllowedForTamagoyaki(productId))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public bool CanRoll()
        {
            return FryingLogic.IsActive && FryingLogic.CanRoll && FryingLogic.HasRemainingRolls;
        }

        /// <summary>
        /// Spatula and ladle holders get allowed or blocked cursors, and every other held type gets
        /// None. The ladle case assumes the held movable is a Container.
        /// </summary>
        public CustomCursor GetCustomCursor(IMovable heldMovable, ContextObjectsTypes heldMovableContextType)
        {
            if (heldMovableContextType == ContextObjectsTypes.Spatula)
            {
                return CanRoll() ? CustomCursor.Spatula : CustomCursor.CantSpatula;
            }

            if (heldMovableContextType == ContextObjectsTypes.LadleContainer)
            {
                return CanPourWithContainer((Container)heldMovable)
                    ? CustomCursor.ContainerToContainer
                    : CustomCursor.BlockPicking;
            }

            return CustomCursor.None;
        }
    }
}
