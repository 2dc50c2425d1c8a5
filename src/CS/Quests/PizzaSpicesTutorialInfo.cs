/*
 * Requests a pizza tutorial message whenever a context interaction has an infinite spice product
 * as its source and the dough machine's mixer container as its destination. While enabled, it
 * handles the context strategy controller's before-enter, before-update and before-exit events,
 * checking each with IsContextCorrect. OnDisable removes the same three handlers, so no callbacks
 * reach a disabled object.
 */
using CS.GUI;
using Pizza;
using UnityEngine;
using LanleTix;

namespace CS.Quests
{
    public class PizzaSpicesTutorialInfo : MonoBehaviour
    {
        [SerializeField] private bool forceShow;
        [SerializeField] private UIPizzaTutorialMessageData messageData;

        protected virtual void OnEnable()
        {
            Singleton<ContextStrategyController>.Me.OnBeforeEnterStrategies 
                += HandleOnOnBeforeEnterStrategies;
            Singleton<ContextStrategyController>.Me.OnBeforeUpdateStrategies 
                += HandleOnOnBeforeUpdateStrategies;
            Singleton<ContextStrategyController>.Me.OnBeforeExitStrategies 
                += HandleOnOnBeforeExitStrategies;

            // The current context is checked after subscribing, so an interaction already under
            // way shows the message without waiting for the next event.
            BaseContextStrategy currentContext = Singleton<ContextStrategyController>.Me.CurrentContext;

            if (currentContext != null && IsContextCorrect(currentContext.SrcData, currentContext.DestData))
            {
                ShowInfoMessage();
            }
        }

        protected virtual void OnDisable()
        {
            Singleton<ContextStrategyController>.Me.OnBeforeEnterStrategies 
                -= HandleOnOnBeforeEnterStrategies;
            Singleton<ContextStrategyController>.Me.OnBeforeUpdateStrategies 
                -= HandleOnOnBeforeUpdateStrategies;
            Singleton<ContextStrategyController>.Me.OnBeforeExitStrategies 
                -= HandleOnOnBeforeExitStrategies;
        }

        private void HandleOnOnBeforeEnterStrategies(ContextObjectData source, ContextObjectData destination)
        {
            if (IsContextCorrect(source, destination))
            {
                ShowInfoMessage();
            }
        }


        /// <summary>
        /// Each matching event requests the message again; whether a repeat is actually shown is
        /// left to the message controller, with forceShow passed along.
        /// </summary>
        private void HandleOnOnBeforeUpdateStrategies(ContextObjectData source, ContextObjectData destination)
        {
            if (IsContextCorrect(source, destination))
            {
                ShowInfoMessage();
            }
        }

        private void HandleOnOnBeforeExitStrategies(ContextObjectData source, ContextObjectData destination)
        {
            if (IsContextCorrect(source, destination))
            {
                ShowInfoMessage();
            }
        }

        private bool IsContextCorrect(ContextObjectData source, ContextObjectData destination)
        {
            // A null source or destination makes the matching component null through ?., so the
            // check returns false instead of throwing.
            InfiniteSpiceProduct spiceProduct = source?.GetComponent<InfiniteSpiceProduct>();
            PizzaDoughMachineMixerContainer mixerContainer = destination?.GetComponent<PizzaDoughMachineMixerContainer>();

            // Both ends must match; a spice dropped onto any other destination, or another product
            // onto the mixer, shows nothing.
            if (spiceProduct != null && mixerContainer != null)
            {
                return true;
            }

            return false;
        }

        private void ShowInfoMessage()
        {
            TemporalSingleton<PizzaUI>.Me.TutorialMessageController.RequestShowMessage(
                messageData, 
                forceShow);
        }
    }
}
