/*
 * Lets a held knife start a cutting context on a fish cutting board. On each unpaused frame, if
 * this object is the player's held movable and the hovered product part belongs to a board that
 * allows a standard cut, the left-click button runs the context between the knife's and the
 * board's ContextObjectData. If that context is not available, TriedWrongContext is raised
 * instead.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using LanleTix;

namespace Sushi {
    public sealed class SushiKnifeContextTrigger : MonoBehaviour {
        public event Action<IMovable> TriedWrongContext;

        private void Awake() {
            selfMovable = GetComponent<IMovable>();
            srcData = GetComponent<ContextObjectData>();
            
            Game.KitchenServices.ObjectContainer.RegisterObject<SushiKnifeContextTrigger>(this);
        }

        private void OnDestroy() {
            Game.KitchenServices.ObjectContainer.UnRegisterObject<SushiKnifeContextTrigger>(this);
        }
        
        private void Update() {
            if (GameManager.Paused) {
                return;
            }
            
            if (Player.Me.ActiveMovable != selfMovable) {
                return;   
            }
            
            if (Game.KitchenServices.KitchenInput.CurrentHovered is ProductPart productPart) {
                if (productPart.Owner is FishCuttingBoard cuttingBoard) {
                    if (cuttingBoard.CanEnterStandardCutContext()) {
                        // GetButton is true on every frame the button is held, so this runs, and
                        // TriedWrongContext can fire, once per frame while held.
                        if (Game.Input.LeftClick.GetButton(true, "context_13")) {
                            var otherSideData = productPart.Owner.GetComponent<ContextObjectData>();
                            if (!ContextStrategyController.Me.IsAvailableContext(srcData, otherSideData)) {
                                TriedWrongContext?.Invoke(selfMovable);
                                return;
                            }
                            ContextStrategyController.Me.Execute(srcData, otherSideData);
                        }
                    }
                }
            }
        }

        private IMovable selfMovable;
        /// <summary>
        /// Stays null if the object has no ContextObjectData component.
        /// </summary>
        [CanBeNull] private ContextObjectData srcData;
    }
}
