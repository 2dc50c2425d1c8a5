/*
 * Cardboard enemy that throws random products at the player and is destroyed when a moving object
 * hits it. Initialize takes its timing and force values from a CardboardsSpawner and starts a
 * loop. The loop waits firstThrowDelay, then throws every nextThrowDelay seconds until a checkout
 * event or OnDestroy stops it. StartDissolve fades a shader value with DOTween, optionally after a
 * spawn sound.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using Recipes;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

namespace CS.Gallarix
{
    public class CardboardBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Shader float changed by dissolve tweens; Awake sets it to 1, and a dissolve toward 1
        /// sets duringDissolve.
        /// </summary>
        const string DissolveKey = "_Disolve";

        /// <summary>
        /// Product ids that Throw picks from at random; these must be set before the first throw.
        /// </summary>
        public List<int> AvailableProducts { get; set; }

        [SerializeField] private Renderer renderer;
        [SerializeField] private SpawnPoint throwFromSpawnpoint;

        [SerializeField] private string cardobardSpawnSoundName;
        [SerializeField] private float spawnDelayAfterSound;

        private CardboardsSpawner owner;

        private bool duringDissolve;
        /// <summary>
        /// True from a successful CreateProduct until its part spawns and is thrown, so collisions
        /// in that gap are ignored.
        /// </summary>
        private bool disableCollisionOnCreation;

        private Coroutine throwingCoroutine;
        private Coroutine dissolvingCoroutine;

        private float firstThrowDelay;
        private float nextThrowDelay;
        private float penaltyOnPlayerHit;
        private float throwForce;

        /// <summary>
        /// Must run before any throw, because it fills the delays and force that the loop and Throw
        /// read, and then starts the loop at once.
        /// </summary>
        public void Initialize(CardboardsSpawner newOwner, float firstThrowDelay, float nextThrowDelay,
            float penaltyOnPlayerHit, float throwForce)
        {
            owner = newOwner;
            this.firstThrowDelay = firstThrowDelay;
            this.nextThrowDelay = nextThrowDelay;
            this.penaltyOnPlayerHit = penaltyOnPlayerHit;
            this.throwForce = throwForce;
            StartThrowingAfterTime();
        }

        private void Awake()
        {
            renderer.material.SetFloat(DissolveKey, 1);

            CheckoutStand.OnBringOutOrder += HandleOnBringOutOrder;
            CheckoutStand.OnEmptyPlate += HandleOnEmptyPlate;
        }

        public void StartThrowingAfterTime()
        {
            throwingCoroutine = StartCoroutine(ThrowingCoroutine(firstThrowDelay, nextThrowDelay));
        }

        private void HandleOnEmptyPlate()
        {
            // Stops the throw loop and any dissolve still in its delay; a DOTween tween already
            // running is not a coroutine and keeps going.
            StopAllCoroutines();
        }

        private void HandleOnBringOutOrder(RecipeScoreData scoreData)
        {
            StopAllCoroutines();
        }

        private void OnCollisionEnter(Collision collision)
        {
            if (disableCollisionOnCreation || duringDissolve) return;

            var iMovable = collision.gameObject.GetComponent<IMovable>();
            if (iMovable == null)
            {
                iMovable = collision.gameObject.GetComponentInParent<IMovable>();
            }

            if (iMovable != null)
            {
                // A speed above 0.01 counts as a hit; parts carrying
                // SuperhotCardboardThrownMovable were thrown by cardboards and are skipped.
                if (iMovable.PhysicsController.MoveRigidbody.velocity.magnitude > 0.01f &&
                    iMovable.gameObject.GetComponent<SuperhotCardboardThrownMovable>() == null)
                {
                    if (!duringDissolve)
                    {
                        owner.DestroyCardboard(null);
                    }

                    if (iMovable.PhysicsController.CanBreak)
                    {
                        iMovable.PhysicsController.Break(null, 3f);
                    }
                    else
                        iMovable.gameObject.GetComponent<ProductPartCrackController>()?.TryCrack();
                }
            }
        }

        private IEnumerator ThrowingCoroutine(float firstThrowDelay, float nextThrowDelay)
        {
            yield return new WaitForSeconds(firstThrowDelay);
            // A throw skipped during checkout still waits out the full interval before the next
            // try.
            while (true)
            {
                Throw();
                yield return new WaitForSeconds(nextThrowDelay);
            }
        }

        [ContextMenu("Throw")]
        public void Throw()
        {
            if (CheckoutStand.Me != null && CheckoutStand.Me.DuringCheckout) return;

            var product = ProductsManager.Me.CreateProduct(AvailableProducts.RandomElement(), throwFromSpawnpoint, false);

            if (product != null)
            {
                disableCollisionOnCreation = true;

                // Runs when the product's part spawns: it tags the part with the hit penalty, aims
                // it from the throw point at the player's hand spawn point and turns collision
                // handling back on.
                product.ProductPartSpawned += (pp) =>
                {
                    pp.gameObject.AddComponent<SuperhotCardboardThrownMovable>().Initialize(penaltyOnPlayerHit);
                    var dir = Player.Me.HandSpawnPoint.transform.position - throwFromSpawnpoint.transform.position;
                    ActionsManager.Me.Throw(pp, dir, true, throwForce, false);
                    disableCollisionOnCreation = false;
                };
            }
        }

        private void OnDestroy()
        {
            if (throwingCoroutine != null)
            {
                StopCoroutine(throwingCoroutine);
            }

            CheckoutStand.OnBringOutOrder -= HandleOnBringOutOrder;
            CheckoutStand.OnEmptyPlate -= HandleOnEmptyPlate;
        }

        private IEnumerator DissolvingCoroutine(float delay, float endValue, float dissolveDuration,
            Action onComplete)
        {
            yield return new WaitForSeconds(delay);

            // Renderer.material gives this renderer its own material instance, so the fade does
            // not change other objects that share the material.
            var material = renderer.material;

            DOTween.To(() => material.GetFloat(DissolveKey),
                value => { material.SetFloat(DissolveKey, value); }, endValue, dissolveDuration)
                .OnComplete(() => { onComplete?.Invoke(); });

            // Cleared as soon as the tween starts, so StartDissolve can only cancel a dissolve
            // that is still waiting out its delay.
            dissolvingCoroutine = null;
        }

        public void StartDissolve(float endValue, float dissolveDuration, Action onComplete, bool playSound = false)
        {
            // Only a dissolve toward exactly 1 blocks collisions; other end values leave
            // duringDissolve unchanged.
            if (endValue == 1) duringDissolve = true;

            if (dissolvingCoroutine != null)
            {
                StopCoroutine(dissolvingCoroutine);
            }

            if (playSound)
            {
                MasterAudio.PlaySound3DAtTransformAndForget(cardobardSpawnSoundName, transform);
            }

            // With a sound, the fade waits spawnDelayAfterSound first; a 0.5 delay and 0.7
            // duration run onComplete about 1.2 seconds after the call.
            dissolvingCoroutine =
                StartCoroutine(DissolvingCoroutine(playSound ? spawnDelayAfterSound : 0f, endValue, dissolveDuration,
                    onComplete));
        }
    }
}
