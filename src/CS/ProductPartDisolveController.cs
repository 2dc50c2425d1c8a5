/*
 * Two components decide what happens to product parts when they break. ProductPartCrackController
 * listens for throw collisions on its own ProductPart. When the impulse is large enough and the
 * part has been cut fewer times than the cutter's plane count, it slices the part through the
 * AutomaticCutterCuttingController on the same object and plays a crack sound. When cutting ends,
 * it lowers the solver iterations of every resulting part for a short time, removes their
 * KeepTransformOnObject, and starts each part's ProductPartDisolveController. That component fades
 * already-cut pieces out after a few seconds and destroys them, unless the player picks one up
 * first.
 */
using DG;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CS
{
    public class ProductPartCrackController : MonoBehaviour
    {
        /// <summary>
        /// Solver iteration count used for the first two seconds after a cut, before every part is
        /// set back to Physics.defaultSolverIterations.
        /// </summary>
        private const int RigidbodySolverInterations = 2;
        private const float DelayBeforeRigidbodySetDefaultSolverInterationsCount = 2.0f;

        /// <summary>
        /// Collision impulse magnitude that must be strictly exceeded for the part to crack.
        /// </summary>
        [SerializeField] float impulseTresholdToCrack;
        [SerializeField] string CrackSound = "IceBreaking";

        [SerializeField] List<MonoBehaviour> toDeleteOnCreateBySlice = new List<MonoBehaviour>();

        ProductPart productPart;
        AutomaticCutterCuttingController automaticCutterCuttingController;

        #region Unity Functions

        private void Awake()
        {
            // Members must be fetched before the events subscribe, because InitializeEvents
            // dereferences both components.
            InitializeMembers();
            InitializeEvents();
        }

        #endregion

        private void InitializeMembers()
        {
            productPart = GetComponent<ProductPart>();
            automaticCutterCuttingController = GetComponent<AutomaticCutterCuttingController>();
        }

        private void InitializeEvents()
        {
            productPart.OnThrowCollisionEvent += ProductPartOnThrowCollisionEvent;
            automaticCutterCuttingController.OnCuttingProcessEnd += AutomaticCutterCuttingControllerOnCuttingProcessEnd;
        }

        private void AutomaticCutterCuttingControllerOnCuttingProcessEnd(List<ProductPart> productParts)
        {
            StartCoroutine(ChangeRigidbodiesSolverIteration(productParts));
        }

        IEnumerator ChangeRigidbodiesSolverIteration(List<ProductPart> productParts)
        {
            for (int i = 0; i < productParts.Count; i++)
            {
                ProductPart productPart = productParts[i];
                Rigidbody rb = productPart.PhysicsController.MoveRigidbody;

                Destroy(rb.GetComponent<KeepTransformOnObject>());

                rb.solverIterations = RigidbodySolverInterations;
                productPart.GetComponent<ProductPartDisolveController>()?.StartDissolveChecker();
            }

            yield return new WaitForSeconds(DelayBeforeRigidbodySetDefaultSolverInterationsCount);

            for (int i = 0; i < productParts.Count; i++)
            {
                // Defaults are restored one part per frame.
                productParts[i].PhysicsController.MoveRigidbody.solverIterations = Physics.defaultSolverIterations;
                yield return null;
            }
        }

        private void ProductPartOnThrowCollisionEvent(Collision collision)
        {
            if (collision.impulse.magnitude > impulseTresholdToCrack)
            {
                TryCrack();
            }
        }

        public void TryCrack()
        {
            // Cracking is allowed only while the cut count is below the cutter's plane count; with
            // 3 planes, a part already cut 3 times no longer cracks.
            if (productPart.Sliceable.CutCount < automaticCutterCuttingController.SlicePlanesCount)
            {
                Crack();
            }
        }

        public void Crack()
        {
            // The part is detached from whichever of its two spawn points exist before it is
            // sliced.
            productPart.OwnerSpawnPoint?.UnregisterMovable();
            productPart.PreviousSpawnPoint?.UnregisterMovable();
            automaticCutterCuttingController.Slice(productPart);

            DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget(CrackSound, transform, 1);
        }

        private void OnDestroy()
        {
            DeinitializeEvents();
        }

        private void DeinitializeEvents()
        {
            // Removing a handler that was never added does nothing in C#, so this simply mirrors
            // the subscriptions made in Awake.
            productPart.OnThrowCollisionEvent -= ProductPartOnThrowCollisionEvent;
            automaticCutterCuttingController.OnCuttingProcessEnd -= AutomaticCutterCuttingControllerOnCuttingProcessEnd;
        }
    }

    public class ProductPartDisolveController : MonoBehaviour
    {
        /// <summary>
        /// Fading starts after 3 s plus a random offset in [-0.5, 0.5], so somewhere between 2.5
        /// and 3.5 s, and pieces from one cut start at different times.
        /// </summary>
        const float DelayBeforeStartDissolving = 3.0f;
        const float OffsetToDelayBeforeStartDissolving = 0.5f;

        const float DissolveEndValue = 1f;
        const float DissolveEffectDuration = 0.3f;

        const string DissolveKey = "_Disolve";

        ProductPart productPart;
        Material material;

        #region API
        public void StartDissolveChecker()
        {
            // Uncut parts never fade; only a piece with at least one cut subscribes and starts the
            // timer.
            if (productPart.Sliceable.CutCount > 0)
            {
                ActionsManager.OnPickUp += HandleOnPickUp;
                StartCoroutine(DissolveCoroutine());
            }
        }

        #endregion

        #region Unity Functions

        private void Awake()
        {
            InitializeMembers();

        }

        private void OnDestroy()
        {
            ActionsManager.OnPickUp -= HandleOnPickUp;
        }
        #endregion

        private void InitializeMembers()
        {
            productPart = GetComponent<ProductPart>();
            // The material is fetched once in Awake, so the fade drives whichever material the
            // current renderer held at that moment.
            material = productPart.PhysicsController.CurrentRenderer.material;
        }

        #region Private Functions

        IEnumerator DissolveCoroutine()
        {
            float randomizeStartTimeOffset = UnityEngine.Random.Range(-OffsetToDelayBeforeStartDissolving, OffsetToDelayBeforeStartDissolving);
            float waitTime = DelayBeforeStartDissolving + randomizeStartTimeOffset;
            yield return new WaitForSeconds(waitTime);

            // Tweens the shader's dissolve float from its current value to 1 over 0.3 s. On
            // completion, a part the player still holds is thrown first, and then the object is
            // destroyed.
            DOTween.To(() => material.GetFloat(DissolveKey),
               (value) => { material.SetFloat(DissolveKey, value); },
               DissolveEndValue, DissolveEffectDuration).OnComplete(() =>
               {
                   if (Player.Me.ActivePart == productPart)
                   {
                       LanleTix.Singleton<ActionsManager>.Me.Throw(productPart, false, 1f, false);
                   }

                   Destroy(gameObject);
               });
        }

        private void HandleOnPickUp(IMovable movable)
        {
            if (movable == productPart)
            {
                // Picking up this exact part cancels the pending wait, disables the component and
                // drops the static subscription; pickups of other movables are ignored.
                StopAllCoroutines(); //stop dissolving
                enabled = false;

                ActionsManager.OnPickUp -= HandleOnPickUp;
            }
        }

        #endregion
    }
}
