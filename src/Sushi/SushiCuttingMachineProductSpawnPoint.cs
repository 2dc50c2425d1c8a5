/*
 * Acts as the cutting machine's product slot, with an animated lid. A left click, when the machine
 * is idle and the held part or container is valid, lifts the lid, moves the held object through
 * the base spawn point logic and then lowers the lid. Each product part registered here is passed
 * to the machine's AddProduct. Lowering the lid raises Closed, which the machine uses to destroy
 * the placed part's object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;

namespace Sushi {
    public class SushiCuttingMachineProductSpawnPoint : AutomaticCutterProductSpawnPoint, IOpenable {
        #region IOpenable

        public event Action Closed;

        #endregion

        public SushiCuttingMachine CutterMachine => cutterMachine;

        [SerializeField] private SushiCuttingMachine cutterMachine;
        [SerializeField] private CutterMachineAnimationController cutterMachineAnimationController;
        public bool IsOpened => cutterMachineAnimationController.IsOpened;

        #region IOpenable

        /// <summary>
        /// Passing false lowers the lid and also raises Closed when the animation ends.
        /// </summary>
        public void OpenClose(bool shouldOpen = true, Action onEnd = null) {
            if (shouldOpen) {
                Open(onEnd);
            } else {
                Close(onEnd);
            }
        }

        private void Open(Action finishedCallback) {
            cutterMachineAnimationController.TryLiftTopBase(finishedCallback);
        }

        private void Close(Action finishedCallback) {
            // Combining the delegates makes the animation end call the Closed subscribers first
            // and then the caller's callback. Either one may be null; if both are null, nothing is
            // invoked.
            var closedActionWithCallback = Closed + finishedCallback;
            cutterMachineAnimationController.TryLowerTopBase(closedActionWithCallback);
        }

        #endregion

        #region Clickable

        public override void OnLeftClick() {
            // Clicks are ignored while cutting or when the held object would be rejected, so the
            // lid never opens for an invalid item.
            if (cutterMachine.IsRunning || !IsCorrectActiveMovable()) {
                return;
            }

            Open(() => {
                // The lid is lowered from the move callback, which runs after a completed move and
                // also when the move is skipped as invalid.
                DetermineWhatToDoWithMovable(Player.Me.ActiveMovable, () => { Close(null);});
            });
        }

        #endregion

        #region SpawnPoint

        public override void RegisterMovable(IMovable toRegister, bool copy, bool pay, bool playSound = true,
            bool fromSave = false) {
            base.RegisterMovable(toRegister, copy, pay, playSound, fromSave);

            if (toRegister is ProductPart productPart) {
                cutterMachine.AddProduct(productPart);
            }
        }

        #endregion

        /// <summary>
        /// Hover feedback appears only when the held object is valid.
        /// </summary>
        public override void OnHover(bool over, bool beforeClick, bool lookForRange = true) {
            if (IsCorrectActiveMovable()) {
                base.OnHover(over, beforeClick, lookForRange);
            }
        }

        private bool IsCorrectActiveMovable() {
            return IsCorrectActiveMovable(out _);
        }

        private bool IsCorrectActiveMovable(out CuttingMachineProductAddResult result) {
            if (Player.Me.ActiveMovable is ProductPart productPart) {
                return cutterMachine.IsCorrectActiveMovable(productPart, out result);
            } else if (Player.Me.ActiveMovable is Container container) {
                return ContainerContainsCorrectProduct(container, out result);
            }

            result = CuttingMachineProductAddResult.Unknown;
            return false;
        }

        protected override void DetermineWhatToDoWithMovable(IMovable movable, OnMoveEndCallback callback) {
            if (!IsCorrectActiveMovable()) {
                callback?.Invoke();
                return;
            }

            base.DetermineWhatToDoWithMovable(movable, callback);
        }

        /// <summary>
        /// Uses the same rules as the machine's container check, with one difference for an empty
        /// container. Here it is reported as ContainerDifferentProduct or ContainerProductNotValid
        /// rather than ContainerEmpty.
        /// </summary>
        private bool ContainerContainsCorrectProduct(Container container, out CuttingMachineProductAddResult result) {
            var correctProductID = cutterMachine.CurrentProductID;
            var partsThatCanBeChopped = container.GetPartsThatCanBeChopped();

            if (correctProductID != int.MinValue) {
                if (partsThatCanBeChopped.Any(element => cutterMachine.CanAddProduct(element))) {
                    result = CuttingMachineProductAddResult.Ok;
                    return true;
                }

                result = CuttingMachineProductAddResult.ContainerDifferentProduct;
                return false;
            } else {
                var uniqueProducts = new HashSet<int>();
                partsThatCanBeChopped.ForEach(element => uniqueProducts.Add(element.ID));

                result = CuttingMachineProductAddResult.Ok;
                if (uniqueProducts.Count != 1 || !cutterMachine.IsProductValidForCutting(uniqueProducts.First())) {
                    result = CuttingMachineProductAddResult.ContainerProductNotValid;
                }

                return result == CuttingMachineProductAddResult.Ok;
            }
        }

        /// <summary>
        /// Iterates over a copy of the list. Parts the machine would reject are skipped. The
        /// callback is attached to the pick of the last part, or is invoked directly if the last
        /// part is rejected. movingMultipleProductPartsDelay is waited between picks.
        /// </summary>
        protected override IEnumerator MoveProductsToAutomaticCutter(List<ProductPart> productPartsInContainer,
            OnMoveEndCallback callback) {
            var productPartsToMove = new List<ProductPart>(productPartsInContainer);
            for (int i = 0; i < productPartsToMove.Count; ++i) {
                if (!cutterMachine.CanAddProduct(productPartsToMove[i])) {
                    if (i == productPartsToMove.Count - 1) {
                        callback?.Invoke();
                    }

                    continue;
                }

                if (i != productPartsToMove.Count - 1) {
                    ActionsManager.Me.Pick(productPartsToMove[i], null, this);
                } else {
                    ActionsManager.Me.Pick(productPartsToMove[i], callback, this);
                }

                yield return movingMultipleProductPartsDelay;
            }
        }
    }
}
