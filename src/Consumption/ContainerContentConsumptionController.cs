/*
 * Empties a container over time: solid parts are detached, cut into smaller pieces and handed one
 * by one to the animator to be destroyed, while the fluid is drained in step with elapsed time.
 * ConsumeContainer sets up the run and starts ConsumptionCoroutine, which each frame slices,
 * consumes and drains on separate intervals. Parts move from ProductsToSlice to ProductsToConsume,
 * and the run ends only once the estimated time has passed and both lists are empty. Both
 * StopConsuming and the normal end invoke the finished callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Consumption
{
    public class ContainerContentConsumptionController : MonoBehaviour
    {
        [SerializeField] private bool useFixedConsumptionTime;
        [SerializeField] private float fixedConsumptionTime;
        
        [SerializeField] private float secondsIntervalBetweenSlicing;
        [SerializeField] private float secondsIntervalBetweenSliceConsume;
        [SerializeField] private float fluidConsumptionSpeedPerSecond;
        [SerializeField] private ContainerContentConsumptionAnimator consumptionAnimator;
        [SerializeField] private ProductPartSlicingHelper productPartSlicingHelper;
        
        /// <summary>
        /// Parts whose ID is listed here are left out of ProductsToSlice, so they are neither
        /// detached nor consumed and stay in the container.
        /// </summary>
        private readonly List<int> ProductsBlockedToEat = new List<int>() {1001};
        
        public bool IsConsuming { get; private set; }
        public Container ConsumingContainer { get; private set; }
        public float EstimatedConsumptionTimeInSeconds { get; private set; }
        public float CurrentAnimationTime { get; private set; }
        
        private float InitialFluidQuantity { get; set; }
        private float LastTimeSlicedProduct { get; set; }
        private float LastTimeConsumedProduct { get; set; }
        
        private float ActualSecondsIntervalBetweenSlicing { get; set; }
        private float ActualSecondsIntervalBetweenSliceConsume { get; set; }

        /// <summary>
        /// While false, CanConsumeNextProduct lets the first ready part go without waiting for the
        /// consume interval; InitializeConsumingProperties leaves it unchanged.
        /// </summary>
        private bool FirstPartConsumed { get; set; }
        
        private List<ProductPart> ProductsToSlice { get; set; }
        private List<ProductPart> ProductsToConsume { get; set; }
        
        private Action FinishedCallback { get; set; }
        private Action FirstPartConsumedCallback { get; set; }

        public void ConsumeContainer(Container container)
        {
            ConsumeContainer(container, null, null);
        }

        /// <summary>
        /// Rejects a call while another run is active, for a null container, or for one with
        /// neither fluid nor parts; then finished is invoked at once and the current run's
        /// callbacks stay untouched.
        /// </summary>
        public void ConsumeContainer(Container container, Action finished, Action firstPartConsumed = null)
        {
            if (IsConsuming || container == null || (!container.IsAnyFluid && container.Parts.Count < 1))
            {
                finished?.Invoke();
                return;
            }
            
            FinishedCallback = finished;
            FirstPartConsumedCallback = firstPartConsumed;
            
            IsConsuming = true;
            ConsumingContainer = container;
            
            InitializeConsumingProperties();
            ExtractProductsFromContainer();

            StartCoroutine(ConsumptionCoroutine());
        }
        
        /// <summary>
        /// Stops only this component's coroutines, so parts already handed to the animator keep
        /// flying and are still destroyed; unlike the normal finish, the fluid is not cleared.
        /// </summary>
        public void StopConsuming()
        {
            StopAllCoroutines();
            
            IsConsuming = false;
            ConsumingContainer = null;
            
            OnFinished();
        }
        
        private void InitializeConsumingProperties()
        {
            ProductPartStats fluidStats = ConsumingContainer.GetFluid();

            LastTimeSlicedProduct = 0f;
            LastTimeConsumedProduct = 0f;

            CurrentAnimationTime = 0f;
            ProductsToSlice = new List<ProductPart>(ConsumingContainer.Parts.Where(x => !ProductsBlockedToEat.Contains(x.ID)));
            ProductsToConsume = new List<ProductPart>();

            InitialFluidQuantity = fluidStats?.quantity ?? 0f;

            // Fixed mode spreads slices evenly: with fixedConsumptionTime 10 and 4 estimated
            // slices, each interval is 10 / (4 + 1) = 2 seconds, and the +1 keeps the division
            // defined when nothing can be sliced. Consuming uses the same interval.
            if (useFixedConsumptionTime)
            {
                EstimatedConsumptionTimeInSeconds = fixedConsumptionTime;
                ActualSecondsIntervalBetweenSlicing = EstimatedConsumptionTimeInSeconds / (productPartSlicingHelper.GetEstimatedNumberOfSlices(ProductsToSlice) + 1);
                ActualSecondsIntervalBetweenSliceConsume = ActualSecondsIntervalBetweenSlicing;
            }
            else
            {
                ActualSecondsIntervalBetweenSlicing = secondsIntervalBetweenSlicing;
                ActualSecondsIntervalBetweenSliceConsume = secondsIntervalBetweenSliceConsume;

                // Free mode takes the longer of solids and fluid: 6 slices at 0.5 s give 3 s, 200
                // fluid at 50 per second gives 4 s, so the estimate is 4 s.
                float productsConsumingTime = (productPartSlicingHelper.GetEstimatedNumberOfSlices(ProductsToSlice) * secondsIntervalBetweenSlicing);
                float fluidConsumingTime = (InitialFluidQuantity / fluidConsumptionSpeedPerSecond);

                EstimatedConsumptionTimeInSeconds = Mathf.Max(productsConsumingTime, fluidConsumingTime);
            }
        }
        
        private void ExtractProductsFromContainer()
        {
            foreach (ProductPart productPart in ProductsToSlice)
            {
                ConsumingContainer.MovableDetached(productPart);
            }
        }
        
        private IEnumerator ConsumptionCoroutine()
        {
            // Slicing and consuming are paced by their intervals, not by the estimate, so the loop
            // keeps running past the estimate until both lists are empty.
            while (CurrentAnimationTime < EstimatedConsumptionTimeInSeconds || ProductsToConsume.Count > 0 || ProductsToSlice.Count > 0)
            {
                UpdateConsumptionByTime();
                
                yield return null;
                CurrentAnimationTime += Time.deltaTime;
            }

            // Pinning time to the estimate gives the final update progress 1, so the fluid target
            // reaches zero before the container is cleared.
            CurrentAnimationTime = EstimatedConsumptionTimeInSeconds;
            
            UpdateConsumptionByTime();
            FinishConsumption();
        }

        private void UpdateConsumptionByTime()
        {
            TryToSliceProducts();
            TryToConsumeProducts();
            
            UpdateFluidProductConsumptionByProgress();
        }
        
        private void TryToSliceProducts()
        {
            if (CanSliceNextProduct() == false)
            {
                return;
            }
            
            ProductPart productToSlice = PopRandomListElement(ProductsToSlice);
            
            if (productToSlice.sliceEnabled)
            {
                SliceSingleProduct(productToSlice);
            }
            else
            {
                ProductsToConsume.Add(productToSlice);
            }
            
            // The interval is measured from the last pop, whether the part was cut or passed on
            // whole.
            LastTimeSlicedProduct = CurrentAnimationTime;
        }
        
        private void SliceSingleProduct(ProductPart productToSlice)
        {
            // Pieces still heavy enough for another cut go back to ProductsToSlice and the rest
            // become ready to eat; with one or no pieces the original is queued for eating as it
            // is.
            List<ProductPart> productSlicingResult = ProductSlicingFacade.SliceForNiceEating(productToSlice, 2);

            if (productSlicingResult.Count > 1)
            {
                foreach (ProductPart resultProductPart in productSlicingResult)
                {
                    if (productPartSlicingHelper.CanSlice(resultProductPart))
                    {
                        ProductsToSlice.Add(resultProductPart);
                    }
                    else
                    {
                        ProductsToConsume.Add(resultProductPart);
                    }
                }
            }
            else
            {
                ProductsToConsume.Add(productToSlice);
            }
        }
        
        private bool CanSliceNextProduct()
        {
            return CurrentAnimationTime >= (LastTimeSlicedProduct + ActualSecondsIntervalBetweenSlicing) && ProductsToSlice.Count > 0;
        }

        private void TryToConsumeProducts()
        {
            if (CanConsumeNextProduct() == false)
            {
                return;
            }

            FirstPartConsumed = true;
            
            ProductPart productToConsume = PopRandomListElement(ProductsToConsume);
            // The callback runs when the flight ends: it destroys the part and fires
            // FirstPartConsumedCallback, which is then nulled so only the first completed flight
            // reports.
            consumptionAnimator.PresentConsumption(productToConsume, (productPart) =>
            {
                Destroy(productPart.gameObject);
                
                FirstPartConsumedCallback?.Invoke();
                FirstPartConsumedCallback = null;
            });
            
            LastTimeConsumedProduct = CurrentAnimationTime;
        }

        private bool CanConsumeNextProduct()
        {
            if (FirstPartConsumed == false && ProductsToConsume.Count > 0)
            {
                return true;
            }   
            return CurrentAnimationTime >= (LastTimeConsumedProduct + ActualSecondsIntervalBetweenSliceConsume) && ProductsToConsume.Count > 0;
        }

        private void UpdateFluidProductConsumptionByProgress()
        {
            // Drains toward InitialFluidQuantity × (1 − progress): with 100 initial, progress 0.25
            // and 80 in the container, the delta is 75 − 80 = −5, applied to the container's
            // physics and to the fluid stats.
            float progress = Mathf.Clamp01(CurrentAnimationTime / EstimatedConsumptionTimeInSeconds);
            ProductPartStats fluidStats = ConsumingContainer.GetFluid();
            
            if (fluidStats != null)
            {
                float normalizedFluidQuantity = InitialFluidQuantity * (1.0f - progress);
                float currentFluidQuantity = normalizedFluidQuantity - ConsumingContainer.FluidsQuantity;
                
                ConsumingContainer.ChangeWaterPhysicals(currentFluidQuantity, ConsumingContainer.FluidsTemperature);
                fluidStats.quantity += currentFluidQuantity;
            }
        }
        
        private void FinishConsumption()
        {
            ConsumingContainer.ClearContaierFromFluid();
            
            IsConsuming = false;
            ConsumingContainer = null;

            OnFinished();
        }

        private void OnFinished()
        {
            FinishedCallback?.Invoke();
        }
        
        /// <summary>
        /// Returns default on an empty list; both callers here check the count first, so a part is
        /// found.
        /// </summary>
        private T PopRandomListElement<T>(List<T> list)
        {
            if (list.Count < 1)
            {
                return default(T);
            }

            int randomIndex = UnityEngine.Random.Range(0, list.Count);
            
            T randomElement = list[randomIndex];
            list.RemoveAt(randomIndex);

            return randomElement;
        }
    }
}
