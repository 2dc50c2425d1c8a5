/*
 * Turns a PizzaDough into a raw pizza with a timed rolling animation, and moves the pin by tween.
 * RollPizzaDough checks that the pin is idle and that a non-locking decoration stand is locked,
 * then starts RollCoroutine. The coroutine sets IsRolling, plays the sound and animation and
 * starts any PizzaTransformation on the dough. After the clip length it destroys the dough,
 * generates a raw pizza at the dough's pose and raises PizzaRolled. IsMoving and IsRolling
 * together gate CanRoll. The pin also acts as a decoration input provider with fixed answers.
 */
using System;
using System.Collections;

using UnityEngine;

using DarkTonic.MasterAudio;

using DG.Tweening;

using Pizza.Decoration;

namespace Pizza
{
    public class RollingPin : MonoBehaviour, IPizzaDecorationInputProvider
    {
        /// <summary>
        /// Delay, in seconds, passed to the rolling sound.
        /// </summary>
        [SerializeField] private float delaySoundTime = 0.12f;
        
        private const string ANIMATION_ISROLLING = "IsRolling";

        private const string ROLLING_PIN_SAFE_ROLL = "roller_rollingdough";

        [SerializeField] private Animator animator;
        [SerializeField] private AnimationClip rollingAnimation;
        /// <summary>
        /// Used only as a flag: any value above 0 moves the new pizza to the dough's spawn point.
        /// </summary>
        [SerializeField] private float registerToSpawnpointAfterRoll;
        [SerializeField] private float singleRollDuration;
        [SerializeField] private float singleWaitDuration;
        public bool IsMoving { get; private set; }
        public bool IsRolling { get; private set; }
        public bool CanRoll => !this.IsMoving && !this.IsRolling;

        /// <summary>
        /// Static, so subscribers hear rolls from every pin; it carries the recipe ID and the pizza
        /// size.
        /// </summary>
        public static event Action<int, PizzaSize> PizzaRolled = null;

        /// <summary>
        /// Returns the clip so the caller can wait for its length.
        /// </summary>
        public AnimationClip PlayRollingAnimation()
        {
            this.animator.SetBool(ANIMATION_ISROLLING, true);
            return this.rollingAnimation;
        }

        public void StopAnimations()
        {
            this.animator.SetBool(ANIMATION_ISROLLING, false);
        }

        // used to move rolling pin to stand
        public void MoveToPosition(Vector3 destination, float moveTime, Action OnComplete = null)
        {
            this.IsMoving = true;
            // Kills any running tween first; that tween's OnComplete then never fires, so only the
            // newest callback runs.
            this.transform.DOKill();

            this.transform.DOMove(destination, moveTime).OnComplete(() =>
            {
                this.IsMoving = false;
                OnComplete?.Invoke();
            });

            if (moveTime <= 0.0f)
            {
                // DOTween calls OnComplete on the next frame if moveTime <= 0.0f
                this.IsMoving = false;
            }
        }

        public IEnumerator RollCoroutine(PizzaDough doughToRoll, Action onComplete = null)
        {
            this.IsRolling = true;
            
            MasterAudio.PlaySoundAndForget(ROLLING_PIN_SAFE_ROLL, delaySoundTime: delaySoundTime);
            // get transformation to apply when rolling dough to pizza (e.g cheese sculpture)
            PizzaTransformation pizzaTransformation = doughToRoll.GetComponentInChildren<PizzaTransformation>();

            AnimationClip animationToPlay = this.PlayRollingAnimation();
            // transformation animation can modify clip length, so its clip is not played
            pizzaTransformation?.BeginDoughTransformation(doughToRoll);

            // if no custom transformation was applied then use the dough's own color
            if (pizzaTransformation == null)
            {
                doughToRoll.GetDoughColor();
            }
            else
            {
                _ = pizzaTransformation.DoughColor;
            }

            // The callback is handed to Game.Coroutines with the clip length as its delay, so the
            // pizza appears once one animation cycle has passed.
            yield return Game.Coroutines.StartWaitForSeconds(() =>
            {
                this.StopAnimations();
                this.IsRolling = false;
                // Unity defers Destroy to the end of the frame, so the dough's transform, spawn
                // point and volume are still readable below, and the null check at 572 still
                // passes.
                GameObject.Destroy(doughToRoll.gameObject);
                SpawnPoint ownerSpawnPoint = doughToRoll?.OwnerSpawnPoint;
                ownerSpawnPoint?.UnregisterMovable(doughToRoll, false);
                
                if (doughToRoll != null)
                {
                    // apply rolled dough as RawPizza
                    PizzaBase outputPizza =
                        Game.Services.GetService<PizzaService>().PizzaGenerator.GenerateRawPizza(doughToRoll);

                    // The raw pizza takes the dough's exact position and rotation.
                    outputPizza.transform.position = doughToRoll.transform.position;
                    outputPizza.transform.rotation = doughToRoll.transform.rotation;
                    
                    if (this.registerToSpawnpointAfterRoll > 0.0f)
                    {
                        ActionsManager.Me.Move(outputPizza, ownerSpawnPoint);
                    }

                    PizzaRolled?.Invoke(outputPizza.PizzaDoughStats.RecipeID, PizzaDoughExtensions.GetPizzaSizeFromVolumeLevel(doughToRoll.VolumeLevel, PizzaSize.Small));
                }

                onComplete?.Invoke();
            }, animationToPlay.length);
        }

        /// <summary>
        /// Does nothing when the pin is busy, when the locked stand is not a PizzaDecorationStand,
        /// or when that stand is locking; no onComplete is passed here.
        /// </summary>
        public void RollPizzaDough(PizzaDough doughToRoll)
        {
            if (!CanRoll)
            {
                return;
            }

            PizzaDecorationStand decorationStand = Stand.LockedStand as PizzaDecorationStand;
            if (decorationStand == null || decorationStand.locking)
            {
                return;
            }

            this.StartCoroutine(this.RollCoroutine(doughToRoll));
        }

        #region IPizzaDecorationInputProvider

        /// <summary>
        /// Explicit implementation that exposes this component's GameObject to the decoration
        /// system.
        /// </summary>
        GameObject IPizzaDecorationInputProvider.gameObject => this.gameObject;

        /// <summary>
        /// Fixed answers: never empty, no product id, not remembered by the stand, and no
        /// decoration entry from the provider itself.
        /// </summary>
        public bool IsEmpty => false;

        public int DecorationProductId => int.MinValue;

        public bool IsRememberedByDecorationStand => false;

        public bool CanEnterDecoration => false;

        public PizzaDecorationInputSystemType GetInputType()
        {
            return PizzaDecorationInputSystemType.RollingPin;
        }

        public void AfterOnPizzaPlace()
        {
        }

        #endregion

    }
}
