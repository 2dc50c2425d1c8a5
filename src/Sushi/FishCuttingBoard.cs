/*
 * Acts as a cutting board that accepts only product parts that can be cut or that come out of a
 * cut, and routes each click to one action based on what the player holds. Awake hooks
 * CanMovableBePlaced into the grid spawn point, so placement checks go through the cut
 * configuration. Clicks are tried in a fixed order. A held part goes to the grid, and a knife with
 * exactly one standard-cut part starts a context action. A spatula or pan gives up its tamago mix
 * part to the main spawn point, and anything else runs the board's context with no tool.
 */
using System;
using System.Linq;
using Configuration;
using Sushi;
using UnityEngine;
using Spawnpoints;
using LanleTix;

namespace Sushi
{
    public sealed class FishCuttingBoard : Container
    {
        const int TamagoMixIngredientId = 6033;

        public event Action Clicked;
        [SerializeField] GridPositionsSpawnPoint gridPositionsSpawnPoint;
        public GridPositionsSpawnPoint GridPositionsSpawnPoint => gridPositionsSpawnPoint;

        public bool TryGetCutPossibleMovable(out ProductPart result)
        {
            // Returns the first part in list order whose ID has standard cut data; a part with
            // only fast cut data is not matched here.
            result = parts.Find(x => IsStandardCutProduct(x.ID));
            return result != null;
        }

        public bool CanEnterStandardCutContext()
        {
            // Both conditions must hold, so a cuttable part together with any other part is
            // refused, and so is a single part without standard cut data.
            return TryGetCutPossibleMovable(out _) && parts.Count == 1;
        }

        public override void Awake()
        {
            base.Awake();
            gridPositionsSpawnPoint.SetCheckMoveAdditionalCondition(CanMovableBePlaced);
        }

        public bool CanMovableBePlaced(IMovable targetMovable)
        {
            if (targetMovable is ProductPart productPart)
                return IsCutPossibleProduct(productPart.ID) || IsCutResultProduct(productPart.ID);

            return false;
        }

        public override void OnLeftClick()
        {
            // Raised before any branch is chosen, so listeners hear every click even when nothing
            // else happens.
            Clicked?.Invoke();
            var boardCtx = gameObject.GetComponent<ContextObjectData>();
            if (Player.Me.ActivePart.IsNotNull())
            {
                gridPositionsSpawnPoint.OnLeftClick();
            }
            else if (CanEnterStandardCutContext() && Player.Me.ActiveTool is KnifeBetter knife)
            {
                var toolCtx = knife.GetComponent<ContextObjectData>();
                ContextStrategyController.Me.Execute(toolCtx, boardCtx);
            }
            else if (Player.Me.ActiveMovable is SpatulaController spat)
            {
                // Only a part whose productID equals TamagoMixIngredientId is taken; if there is
                // none, the click does nothing further.
                var part = spat.TTrigger.Movables.Find(x => x is ProductPart pp && pp.stats.productID == TamagoMixIngredientId);
                if (part.IsNotNull())
                {
                    ActionsManager.Me.Move(part, MainSpawnPoint);
                }
            }
            else if (Player.Me.ActiveMovable is TamagoyakiPan pan)
            {
                var part = pan.movables.Find(x => x is ProductPart pp && pp.stats.productID == TamagoMixIngredientId);
                if (part.IsNotNull())
                {
                    ActionsManager.Me.Move(part, MainSpawnPoint);
                }
            }
            else
            {
                ContextStrategyController.Me.Execute(null, boardCtx);
            }
        }

        bool IsCutPossibleProduct(int productId)
            => IsStandardCutProduct(productId) || IsFastCutProduct(productId);

        bool IsStandardCutProduct(int productId)
            => Game.Configurations.Sushi.SushiCutProducts.TryFind(productId, out _);

        bool IsFastCutProduct(int productId)
            => Game.Configurations.Sushi.SushiCutProducts.TryFindFastCutData(productId, out _);

        bool IsCutResultProduct(int productId)
        {
            var config = Game.Configurations.Sushi.SushiCutProducts;
            // A product counts as a cut result if it is the nigiri or standard output of any
            // standard cut entry, or the target of any fast cut entry.
            var product = config.SushiProductsDataCollection.FirstOrDefault(x => x.NigiriProductID == productId || x.StandardProductID == productId);
            var fastCut = config.SushiFastCutProductDataCollection.FirstOrDefault(x => x.targetProductId == productId);
            return product != null || fastCut != null;
        }
    }
}
