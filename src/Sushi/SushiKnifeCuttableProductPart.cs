/*
 * Product part that can be cut on a board, either in the standard way or through a fast cut,
 * depending on the sushi configuration and what the player holds. Each frame while it is hovered
 * it shows the matching left-click hint, and a left click passes the held item's and the owner's
 * context data to the context strategy controller to carry out the cut.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

namespace Sushi
{
    public class SushiKnifeCuttableProductPart : ProductPart
    {
        private const string STANDARD_CUT_LOC_ID = "DLC_Sushi_cut";
        private const string FAST_CUT_LOC_ID = "DLC_Sushi_fastCut";

        /// <summary>
        /// One line along which the product is cut, with its number of cuts and two scene
        /// endpoints.
        /// </summary>
        [Serializable]
        public class CutLineData
        {
            [SerializeField] private int cutCount = default;
            [SerializeField] private Transform cutBeginPoint = default;
            [SerializeField] private Transform cutEndPoint = default;

            public int CutCount => cutCount;
            public Transform CutBeginPoint => cutBeginPoint;
            public Transform CutEndPoint => cutEndPoint;

            /// <summary>
            /// Unit world-space vector from the begin point to the end point, recomputed from the
            /// current transforms on each read.
            /// </summary>
            public UnityEngine.Vector3 CutLineWorldDirection =>
                (cutEndPoint.position - cutBeginPoint.position).normalized;
        }

        [SerializeField] private List<CutLineData> cutLineDataCollection = default;
        [SerializeField] private List<MovableDestination> movableDestinationsOverride = default;

        [SerializeField] private Vector3 fastCuttingUpAxis = new Vector3();

        /// <summary>
        /// A non-empty override replaces the base destinations; a null or empty list falls back to
        /// them.
        /// </summary>
        public override List<MovableDestination> PossibleDestinations =>
            movableDestinationsOverride != null && movableDestinationsOverride.Count > 0
                ? movableDestinationsOverride
                : base.PossibleDestinations;

        public List<CutLineData> CutLineDataCollection => cutLineDataCollection;

        public Vector3 FastCuttingUpAxis => fastCuttingUpAxis;

        public bool CanCut() =>
            CanExecuteStandardCut() ||
            CanExecuteFastCut();
            
        
        /// <summary>
        /// A standard cut needs a configured cut entry, a held KnifeBetter and the part lying on a
        /// FishCuttingBoard.
        /// </summary>
        private bool CanExecuteStandardCut() =>
            IsStandardCuttable() &&
            Player.Me.ActiveMovable is KnifeBetter &&
            Owner is FishCuttingBoard;

        private bool IsStandardCuttable() =>
            Game.Configurations.Sushi.SushiCutProducts.TryFind(ID, out _);

        /// <summary>
        /// A fast cut needs fast-cut data for this ID plus the strategy's own check on the held
        /// movable.
        /// </summary>
        private bool CanExecuteFastCut() =>
            IsFastCuttable() &&
            SushiFastCutStrategy.CanExecute(Player.Me.ActiveMovable, this);

        private bool IsFastCuttable() =>
            Game.Configurations.Sushi.SushiCutProducts.TryFindFastCutData(ID, out _);

        public override void OnLeftClick()
        {
            base.OnLeftClick();
            
            if (CanCut())
            {
                var contextObjectData = Player.Me.ActiveMovable.gameObject.GetComponent<ContextObjectData>();
                
                // The standard cut wins when both kinds are possible.
                if (CanExecuteStandardCut())
                {
                    var cuttingBoardContextObjectData = Owner.GetComponent<ContextObjectData>();
                    Singleton<ContextStrategyController>.Me.Execute(contextObjectData, cuttingBoardContextObjectData);
                }
                else if (CanExecuteFastCut())
                {
                    var cuttingBoardContextObjectData = Owner.GetComponent<ContextObjectData>();

                    // The holder learns which product to cut before the fast-cut context runs; if
                    // the owner has no holder, the click does nothing.
                    if (Owner.TryGetComponent(out SushiCutContextSetupHolder sushiCutContextSetupHolder))
                    {
                        sushiCutContextSetupHolder.ProductToCut = this;

                        Singleton<ContextStrategyController>.Me.Execute(
                            contextObjectData, 
                            cuttingBoardContextObjectData, 
                            Game.Configurations.Sushi.SushiCutProducts.FastCutContext);
                    }
                }
            }
        }

        public override void Update()
        {
            base.Update();

            // Both hints can be requested in the same frame when both cuts are possible.
            if (IsHovered && CanExecuteStandardCut())
            {
                Game.Input.LeftClick.ShowUIHint(STANDARD_CUT_LOC_ID);
            }

            if (IsHovered && CanExecuteFastCut())
            {
                Game.Input.LeftClick.ShowUIHint(FAST_CUT_LOC_ID);
            }
        }
    }
}
