/*
 * A container that takes rice blobs and hosts rice mixing. A held BlobProductPart that the
 * transfer strategy accepts is merged into the first matching blob inside, instead of going
 * through the base click. A held mixing spoon clicks only when mixing is possible, and Update
 * shows the mix hint whenever it is.
 */
using UnityEngine;
using LanleTix;

namespace Sushi
{
    public sealed class SushiOke : Container
    {
        [SerializeField] private RiceMixingAnimator riceMixingAnimator;

        public RiceMixingAnimator RiceMixingAnimator => riceMixingAnimator;

        public override void OnLeftClick()
        {
            if (Player.Me.ActiveMovable.IsNotNull())
            {
                if(Player.Me.ActiveMovable is BlobProductPart blobPart 
                   && SushiRiceBlobTransferStrategy.CanExecute(blobPart, this))
                {
                    BlobProductHelpers.CombineWithFirstMatchingInContainer(blobPart, this);
                    return;
                }
                
                // A spoon click that cannot mix is swallowed; any other held movable falls through
                // to the base click.
                if (Player.Me.ActiveMovable is SushiMixingSpoon && !CanExecuteMixContext())
                    return;
            }

            base.OnLeftClick();
        }
        
        public override void Update()
        {
            base.Update();

            if (CanExecuteMixContext())
            {
                Game.Input.LeftClick.ShowUIHint("DLC_Sushi_tutMixRice");
            }
        }

        public bool CanExecuteMixContext()
        {
            // Mixing requires this tub to be the hovered clickable and the held movable to be a
            // SushiMixingSpoon that the mix strategy accepts; any other movable is passed to the
            // strategy as null.
            return (Game.KitchenServices.KitchenInput.hoveredClickable == this && SushiRiceMixStrategy.CanExecute(Player.Me.ActiveMovable as SushiMixingSpoon, this));
        }
    }
}
