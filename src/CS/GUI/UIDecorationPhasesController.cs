/*
 * Shows a panel of cake decoration phases for whatever decorable the cursor hovers over. Each
 * UIDecorationPhaseElement switches between inactive and active pictures and between done and
 * blocked status marks. The controller waits for the baking service, then subscribes to its cake
 * events. Update tracks the hovered decorable, showing the panel when one is first hovered and
 * hiding it once nothing is hovered while no phase is active. UpdateElements recomputes every
 * element from the active phase, the tracked decorable's completed phases and the photo-of-the-day
 * cake, and each cake event repeats that for the tracked cake.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Baking;
using Baking.PhotoOfTheDay;
using static Baking.PhotoOfTheDay.PhotoOfTheDayDataComponent;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace CS.GUI
{
    /// <summary>
    /// One phase row; Awake starts it inactive with no status mark.
    /// </summary>
    public class UIDecorationPhaseElement : MonoBehaviour
    {
        [SerializeField] private DecorationPhase decorationPhase = DecorationPhase.None;
        [SerializeField] private GameObject phaseInactiveObject = null;
        [SerializeField] private GameObject phaseActiveObject = null;
        [SerializeField] private GameObject phaseStatusDone = null;
        [SerializeField] private GameObject phaseStatusBlocked = null;
        [SerializeField] private string descriptionStringID = null;

        public DecorationPhase DecorationPhase => decorationPhase;
        public string DescriptionStringID => descriptionStringID;

        private void Awake()
        {
            SwitchToInactivePresentation();
            SwitchToCleanProgressStatus();
        }

        /// <summary>
        /// Inactive and active pictures are exclusive: both are turned off before one is turned on.
        /// </summary>
        public void SwitchToInactivePresentation()
        {
            DisableActiveStatus();
            
            phaseInactiveObject?.SetActive(true);
        }

        public void SwitchToActivePresentation()
        {
            DisableActiveStatus();
            
            phaseActiveObject?.SetActive(true);
        }

        public void SwitchToCleanProgressStatus()
        {
            phaseStatusDone?.SetActive(false);
            phaseStatusBlocked?.SetActive(false);
        }

        /// <summary>
        /// Shows exactly one of the done and blocked marks.
        /// </summary>
        public void SwitchToCompletedPresentation(bool isDone)
        {
            phaseStatusDone?.SetActive(isDone);
            phaseStatusBlocked?.SetActive(!isDone);
        }

        private void DisableActiveStatus()
        {
            phaseInactiveObject?.SetActive(false);
            phaseActiveObject?.SetActive(false);
        }
    }

    public class UIDecorationPhasesController : MonoBehaviour
    {
        [SerializeField] private GameObject presentationParent = null;
        [SerializeField] private List<UIDecorationPhaseElement> decorationPhaseElements = null;
        [SerializeField] private GUIFader guiFader = null;

        [SerializeField] private AutoLocalizedText phaseDescription = null;
        /// <summary>
        /// The decorable the panel currently describes; null when nothing is tracked.
        /// </summary>
        private IDecorable Decorable { get; set; }
        /// <summary>
        /// Cached once the service exists. Hide reads its fading time, so Hide needs
        /// InitializeInternal to have run.
        /// </summary>
        private Configuration.BakingWhippedCreamsDataDefinition bakingWhippedCreamsData = null;
        /// <summary>
        /// Handle of the pending delayed fade-out started by Hide, which Show stops.
        /// </summary>
        private Coroutine coroutine = null;
        
        private void Awake()
        {
            Initialize();
        }

        private void Initialize()
        {
            // Subscription is deferred until the baking service is registered.
            Game.Coroutines.StartWaitForPredicate(() => Game.Services.GetService<BakingService>() != null, InitializeInternal);
        }
        
        private void InitializeInternal()
        {
            bakingWhippedCreamsData = Game.Configurations.Baking.Common.BakingWhippedCreamsData;

            if (Game.Services.TryGetService<Baking.BakingService>(out Baking.BakingService bakingService))
            {
                bakingService.CakeEvents.CakeCoveringChanged += OnCoveringChanged;
                bakingService.CakeEvents.CakeStackChanged += OnCakeStackChanged;
                bakingService.CakeEvents.CakeToppingChanged += OnCakeToppingChanged;
                bakingService.CakeEvents.CakeItemDecorationChanged += OnCakeDecorationsCollectionChanged;
                bakingService.CakeEvents.CakeCreamDecorationChanged += OnCakeCreamDecorationChanged;
                bakingService.CakeEvents.CakeFillingChanged += OnCakeFillingChanged;
            }
        }

        private void Update()
        {
            IDecorable currentHoveredDecorable = TryGetCurrentHoveredDecorable();
            DecorationPhase? phaseOfTheBakingService = Game.CurrentBakingGameService?.CakeDecorationPhases?.CurrentActiveDecorationPhase;
            // A first hover with nothing tracked shows the panel. Hovering a different decorable
            // only swaps the tracked one, without calling Show again.
            if (currentHoveredDecorable != null && Decorable == null)
            {
                InitializeDecorable(currentHoveredDecorable);
                Show();
            }
            else if (currentHoveredDecorable != null && Decorable != null && currentHoveredDecorable != Decorable)
            {
                InitializeDecorable(currentHoveredDecorable);
            }
            else if ((currentHoveredDecorable == null && Decorable != null || currentHoveredDecorable != Decorable) && phaseOfTheBakingService == DecorationPhase.None)
            {
                // Clearing Decorable means later frames with no hover match no branch, so Hide is
                // started once.
                DeinitializeDecorable();
                Hide();
            }
        }

        private IDecorable TryGetCurrentHoveredDecorable()
        {
            var hovered = Game.KitchenServices.KitchenInput.CurrentHovered;
            
            // Hovering a cake's covering counts as hovering its cake.
            if (hovered is CakeCovering cakeCovering)
            {
                return cakeCovering.OwnerCake;
            }

            return hovered as IDecorable;
        }
        
        private void OnCakeToppingChanged(Cake cake)
        {
            TryUpdateElements(cake);
        }

        private void OnCakeStackChanged(Cake cake)
        {
            TryUpdateElements(cake);
        }

        private void OnCoveringChanged(Cake cake)
        {
            TryUpdateElements(cake);
        }

        private void OnCakeDecorationsCollectionChanged(Cake cake)
        {
            TryUpdateElements(cake);
        }
        
        private void OnCakeFillingChanged(Cake cake)
        {
            TryUpdateElements(cake);
        }

        private void OnCakeCreamDecorationChanged(Cake cake)
        {
            TryUpdateElements(cake);
        }

        private void TryUpdateElements(Cake cake)
        {
            // Events for other cakes are ignored; a non-cake decorable casts to null and never
            // matches a raised cake.
            if ((Decorable as Cake) == cake)
            {
                UpdateElements();
            }
        }

        private void Deinitialize()
        {
            if (Game.Services.TryGetService<Baking.BakingService>(out Baking.BakingService bakingService) && bakingService.CakeEvents != null)
            {
                bakingService.CakeEvents.CakeCoveringChanged -= OnCoveringChanged;
                bakingService.CakeEvents.CakeStackChanged -= OnCakeStackChanged;
                bakingService.CakeEvents.CakeToppingChanged -= OnCakeToppingChanged;
                bakingService.CakeEvents.CakeItemDecorationChanged -= OnCakeDecorationsCollectionChanged;
                bakingService.CakeEvents.CakeFillingChanged -= OnCakeFillingChanged;
                bakingService.CakeEvents.CakeCreamDecorationChanged -= OnCakeCreamDecorationChanged;
            }
        }

        public virtual void Show()
        {
            // Stops a pending delayed fade-out so it cannot hide the panel that was just shown.
            if (coroutine != null)
            {
                Game.Coroutines.StopCoroutine(coroutine);
            }
            
            presentationParent?.SetActive(true);
            guiFader.FadeIn();
        }

        public virtual void Hide()
        {
            // The fade-out is delayed by DecorationPhasesFadingTime seconds, and Show can cancel
            // it within that time.
            coroutine = Game.Coroutines.StartWaitForSeconds(() =>
            {
                guiFader.FadeOut();
                coroutine = null;
            }, bakingWhippedCreamsData.DecorationPhasesFadingTime);
        }

        public void ForceHide()
        {
            guiFader.FadeOut();
            coroutine = null;
        }

        private void InitializeDecorable(IDecorable decorable)
        {
            Decorable = decorable;
            UpdateElements();
        }

        private void DeinitializeDecorable()
        {
            Decorable = null;
        }

        private void UpdateElements()
        {
            var isActivePhaseFound = false;
            // For each element, the inner loop over the enum values, skipping None, matters in two
            // cases. The element may be the Photo row while the tracked cake is the current
            // photo-of-the-day cake. Or the element's phase may equal the active phase, which
            // marks it active, sets its description and ends the inner loop.
            foreach (UIDecorationPhaseElement phaseElement in decorationPhaseElements)
            {
                var isCurrentPhaseDone = false;
                var isCurrentCakePhotoManager = false;

                foreach (DecorationPhase currentPhase in Enum.GetValues(typeof(DecorationPhase)).Cast<DecorationPhase>())
                {
                    if (currentPhase == DecorationPhase.None)
                    {
                        continue;
                    }

                    if (currentPhase == DecorationPhase.Photo && phaseElement.DecorationPhase == DecorationPhase.Photo &&
                        !isCurrentCakePhotoManager)
                    {
                        if (Decorable is Cake cakeToDecor)
                        {
                            PhotoOfTheDayManager me = TemporalSingleton<PhotoOfTheDayManager>.Me;
                            PhotoOfTheDayPictureData currentPhotoOfTheDayData = me.PhotoOfTheDayDataComponent.CurrentPhotoOfTheDayData;
                            // The photo row counts as done only when the tracked decorable is a
                            // Cake whose GlobalId matches the current photo-of-the-day cake.
                            if (currentPhotoOfTheDayData != null && cakeToDecor.GlobalId == currentPhotoOfTheDayData.PhotoOfTheDayCakeId)
                            {
                                isCurrentCakePhotoManager = true;
                            }
                        }
                    }
                    
                    DecorationPhase currentActivePhaseOfDecorationPhasesSO = Game.CurrentBakingGameService?.CakeDecorationPhases?.CurrentActiveDecorationPhase ?? DecorationPhase.None;
                    if (currentPhase == currentActivePhaseOfDecorationPhasesSO && phaseElement.DecorationPhase == currentActivePhaseOfDecorationPhasesSO)
                    {
                        isCurrentPhaseDone = true;
                        SetPhaseDescription(phaseElement.DescriptionStringID);
                        break;
                    }
                }

                if (isCurrentPhaseDone)
                {
                    isActivePhaseFound = true;
                    phaseElement.SwitchToCleanProgressStatus();
                    phaseElement.SwitchToActivePresentation();
                }
                else if(isCurrentCakePhotoManager)
                {
                    // Marks the photo row done without changing its active or inactive picture.
                    phaseElement.SwitchToCompletedPresentation(true);
                }
                else
                {
                    // Clears the description when the element is not active, unless an earlier
                    // element was the active phase and already set the text.
                    if (!isActivePhaseFound)
                    {
                        SetPhaseDescription();
                    }
                    
                    phaseElement.SwitchToCleanProgressStatus();
                    phaseElement.SwitchToInactivePresentation();
                }

                // Compares the enum values, then HasFlag reads the decorable's phase as a set of
                // bits. If the element's phase were 4 and the decorable's 5 (bits 1 and 4), 4 <= 5
                // and the bit is set, so the row shows done; with 3 the row is skipped. This runs
                // after the branches above and can overwrite their status marks. Decorable must
                // not be null here.
                if (phaseElement.DecorationPhase <= Decorable.DecorationPhase)
                {
                    bool isDone = Decorable.DecorationPhase.HasFlag(phaseElement.DecorationPhase);
                    phaseElement.SwitchToCompletedPresentation(isDone);
                }
            }
        }
        
        private void SetPhaseDescription(string localizationKey = null)
        {
            DecorationPhase? activePhase = Game.CurrentBakingGameService?.CakeDecorationPhases?.CurrentActiveDecorationPhase;
            // A null phase, when the service or its phases are missing, differs from None, so the
            // label is then enabled and shows the key.
            if (activePhase != DecorationPhase.None)
            {
                phaseDescription.enabled = true;
                phaseDescription.text = localizationKey;
            }
            else
            {
                phaseDescription.enabled = false;
            }
        }

        protected virtual void OnDestroy()
        {
            DeinitializeDecorable();
            Deinitialize();
        }
    }
}
