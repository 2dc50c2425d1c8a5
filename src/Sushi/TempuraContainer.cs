/*
 * A container for flour or tempura batter that adds dip and roll actions for a held tempura
 * product on top of the normal container clicks. Both the hint and the click try dip first and
 * then roll, so the hint shown matches what the click will do.
 */
using System.Linq;
using Configuration;
using Sushi;
using UnityEngine;
using LanleTix;

namespace Sushi
{
    public class TempuraContainer : Container
    {
        [SerializeField] ContextObjects rollInFlourContext;
        [SerializeField] ContextObjects dipInTempuraContext;

        /// <summary>
        /// True when the container's fluid state is one of the IDs in TempuraLiquidIds.
        /// </summary>
        public bool ContainsTempura => SushiConsts.TempuraLiquidIds.Contains(GetContainerFluidState());

        protected override void TryDisplayHint()
        {
            if (Game.KitchenServices.KitchenInput.CurrentHovered != this)
                return;

            // Hints are checked in order and the first match wins; if none matches, no hint is
            // shown.
            var hint = string.Empty;
            if (CanDipProductPartInTempura())
                hint = "DLC_Sushi_dipInTempura";
            else if (CanRollProductPartInFlour())
                hint = "DLC_Sushi_rollInFlour";
            else if (SushiSpoonMixStrategy.CanExecute(Player.Me.ActiveMovable, this))
                hint = "DLC_Sushi_mixTempura";
            else if (Player.Me.ActiveMovable is InfiniteSpiceProduct || Player.Me.ActiveMovable is InfiniteFluidProduct)
                hint = "tut_interact";
            if (!string.IsNullOrEmpty(hint))
                Game.Input.LeftClick.ShowUIHint(hint);
        }

        public override bool CanBeLeftClicked() =>
            (LanleTix.Extensions.IsNull(Player.Me.ActiveMovable) || !ContainsTempura || CanDipProductPartInTempura() || CanRollProductPartInFlour());

        public override void OnLeftClick()
        {
            if (CanDipProductPartInTempura())
                ExecuteContextWithHeldMovable(dipInTempuraContext);
            else if (CanRollProductPartInFlour())
                ExecuteContextWithHeldMovable(rollInFlourContext);
            else
                base.OnLeftClick();
        }

        void ExecuteContextWithHeldMovable(ContextObjects contextObjects)
        {
            var movableContext = Player.Me.ActiveMovable.gameObject.GetComponent<ContextObjectData>();
            var containerContext = this.GetComponent<ContextObjectData>();
            // Passes the chosen dip or roll context along with the context data of the held item
            // and of this container.
            ContextStrategyController.Me.Execute(movableContext, containerContext, contextObjects);
        }

        public bool CanRollProductPartInFlour()
        {
            if (Player.Me.ActiveMovable.IsNull())
                return false;

            // This is null when the held item has no SushiProductTempura, and that null is passed
            // to the strategy check as it is.
            var productInHand = Player.Me.ActiveMovable.gameObject.GetComponent<SushiProductTempura>();
            return SushiRollInFlourStrategy.CanExecute(productInHand, this);
        }

        public bool CanDipProductPartInTempura()
        {
            if (Player.Me.ActiveMovable.IsNull())
                return false;

            var productInHand = Player.Me.ActiveMovable.gameObject.GetComponent<SushiProductTempura>();
            return DipStrategy.CanExecute(productInHand, this);
        }
    }
}
