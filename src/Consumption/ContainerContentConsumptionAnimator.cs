/*
 * Flies a product part along a curved path to a target transform over animationTime seconds, then
 * hands it to a callback. Each PresentConsumption call starts its own coroutine, so several parts
 * can move at once.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Consumption
{
    public class ContainerContentConsumptionAnimator : MonoBehaviour, IContainerContentConsumptionAnimator
    {
        [SerializeField] private float animationTime;
        [SerializeField] private Transform consumptionTargetPosition;
        [SerializeField] private Transform consumptionTargetIntermediatePosition;
        
        public virtual void PresentConsumption(ProductPart productPart, Action<ProductPart> finished)
        {
            StartCoroutine(ProductPartConsumptionCoroutine(productPart, finished));
        }
        
        private IEnumerator ProductPartConsumptionCoroutine(ProductPart productPart, Action<ProductPart> finished)
        {
            float currentAnimationTime = 0f;
            
            Vector3 initialPosition = productPart.transform.position;
            
            while (currentAnimationTime <= animationTime)
            {
                SetProductPartPositionByTime(productPart, initialPosition, consumptionTargetPosition.position, currentAnimationTime / animationTime);
                
                yield return null;
                currentAnimationTime += Time.deltaTime;
            }
            
            // The last loop frame can end below full progress, so the part is snapped onto the
            // target before finished runs.
            SetProductPartPositionByTime(productPart, initialPosition, consumptionTargetPosition.position, 1f);
            finished?.Invoke(productPart);
        }
        
        private void SetProductPartPositionByTime(ProductPart productPart, Vector3 beginPosition, Vector3 endPosition, float progress)
        {
            // Nested lerp: at progress 0.5 the part sits at 0.25 begin + 0.25 intermediate + 0.5
            // end, bending the path toward the intermediate point without passing through it.
            Vector3 intermediatePosition = Vector3.Lerp(beginPosition, consumptionTargetIntermediatePosition.position, progress);
            productPart.transform.position = Vector3.Lerp(intermediatePosition, endPosition, progress);
        }
    }
}
