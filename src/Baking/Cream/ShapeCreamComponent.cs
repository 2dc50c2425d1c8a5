/*
 * Places a cream shape at the first point it is given. After a configured delay, it grows its
 * scale transform from the minimum to the maximum shape scale for as long as Execute keeps being
 * called. Each Execute call sets the position once, starts the delay coroutine once, and, after
 * the delay ends, sets the scale from the time elapsed since then.
 */
using System.Collections;
using UnityEngine;

namespace Baking.Cream
{
	public class ShapeCreamComponent : BaseCreamComponent
    {
        private const float LerpApproximation = 0.01f;

        [SerializeField] private Transform scaleTransform;

        private Coroutine delayCoroutine;

        private bool canSetPosition = true;
        private bool canSetScale = false;
        private float startTime;

        public override CreamShapeType CreamShapeType => CreamShapeType.Shape;
        public override MeshFilter MeshFilter => scaleTransform.GetComponent<MeshFilter>();
        public override MeshRenderer MeshRenderer => scaleTransform.GetComponent<MeshRenderer>();

        public override void Initialize(CreamDataDefinitionInstance creamData)
        {
            base.Initialize(creamData);
            MeshRenderer.material = CreamData.CreateCreamMaterial<ShapeCreamComponent>();
        }

        public override void Execute(Vector3 point, Transform parent)
        {
            SetInitialData(point);

            // The null check stops repeated Execute calls from starting more than one delay.
            if (delayCoroutine == null && canSetScale == false)
            {
                delayCoroutine = StartCoroutine(DelayBeforeScaling());
            }

            if (canSetScale)
            {
                Vector3 startScale = CreamData.CreamDataDefinition.MinScaleOfCreamShape;
                Vector3 maxScale = CreamData.CreamDataDefinition.MaxScaleOfCreamShape;
                // Vector3.Lerp clamps t to 0..1. With a speed of 2, scaling is halfway after 0.25
                // s and complete after 0.5 s.
                float t = (Time.time - startTime) * CreamData.CreamDataDefinition.CreamShapeScalingSpeed;
                Vector3 lerp = Vector3.Lerp(startScale, maxScale, t);
                scaleTransform.localScale = lerp;
                // Snaps to the exact maximum when the squared lengths differ by less than
                // LerpApproximation.
                if (Mathf.Abs(maxScale.sqrMagnitude - lerp.sqrMagnitude) < LerpApproximation)
                {
                    scaleTransform.localScale = maxScale;
                }
            }
        }

        private void SetInitialData(Vector3 point)
        {
            // Only the first call positions the shape; points from later calls are ignored.
            if (canSetPosition)
            {
                transform.position = point;
                transform.localScale = CreamData.CreamDataDefinition.MinScaleOfCreamShape;
                canSetPosition = false;
            }
        }

        private IEnumerator DelayBeforeScaling()
        {
            canSetScale = false;
            yield return new WaitForSeconds(CreamData.CreamDataDefinition.DelayBeforeShapeStartScaling);
            startTime = Time.time;
            canSetScale = true;
            delayCoroutine = null;
        }

        public static class Factory
        {
            public static ShapeCreamComponent Create(ICreamComponent creamComponent, Transform parent)
            {
                return Object.Instantiate(creamComponent as ShapeCreamComponent, parent);
            }
        }
    }
}
