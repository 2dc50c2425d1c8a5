/*
 * A facade that forwards UI requests to the loading screen, the kitchen GUI and its windows, and
 * the baking tutorial UI. It holds no state beyond the Initialized flag. Guarding differs by
 * group: loading-screen calls check for an instance, and most kitchen calls use null-conditional
 * access and silently do nothing when a part is absent. EnableFadeBackground and the BakingUI
 * tutorial calls dereference directly, so those instances must exist.
 */
using Baking;
using CS.GUI.ScreenUI;
using System;
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

namespace CS.GUI
{
    public class UIFacade : Initialization.IInitializable
    {
        public bool Initialized { get; private set; }
        /// <summary>
        /// Returns false when there is no BakingUI instance or no tutorials object.
        /// </summary>
        public bool IsShowingBakingInGameTutorial => TemporalSingleton<BakingUI>.Me?.BakingTutorials?.IsShowingInGameTutorial ?? false;

        /// <summary>
        /// Can be used for required UI elements, to know if they can be enabled/disabled
        /// </summary>
        /// <param name="initialized">When Init is finished we can perform several tasks and enable/disable stuff</param>
        public void Initialize(Action initialized)
        {
            // The flag is set before the callback, so the callback already sees Initialized as
            // true, and it runs synchronously.
            Initialized = true;
            initialized?.Invoke();
        }
        public void Deinitialize()
        {
            Initialized = false;
        }

        public void ShowLoadingScreen(bool generateNewHint = true, bool hideHint = false)
        {
            // Without a GUILoad instance, the show and hide requests are dropped.
            if (GUILoad.Me != null)
                GUILoad.Me.Show(generateNewHint, hideHint);
        }
        public void HideLoadingScreen()
        {
            if (GUILoad.Me != null)
                GUILoad.Me.Hide();
        }

        public void EnableFadeBackground()
        {
            // Unlike the neighbouring fade calls, this dereferences GUIKitchen.Me and
            // FadeController directly, so both must exist.
            GUIKitchen.Me.FadeController.EnableFadeBackground();
        }
        public void FadeOut(Action callback = null, float duration = 0.25f)
        {
            // If the kitchen GUI or fade controller is missing, nothing happens and callback is
            // never invoked.
            GUIKitchen.Me?.FadeController?.FadeOut(callback, duration);
        }
        public void FadeOutIn(Action fadeOutCallback, Action fadeInCallback = null, float fadeTime = 0.25f)
        {
            // The same applies here: when either part is missing, neither callback runs.
            GUIKitchen.Me?.FadeController?.FadeOutIn(fadeOutCallback, fadeInCallback, fadeTime);
        }

        public void ShowColorPicker(Color currentColor, Action<Color> colorSelectedCallback)
        {
            // The selection callback can fire only if a colour picker is present.
            GUIKitchen.Me?.colorPicker?.OpenWindow(currentColor, colorSelectedCallback);
        }

        public void BlockPauseMenu(bool isLocked)
        {
            GUIKitchen.Me?.BlockPauseMenu(isLocked);
        }

        public void ToggleFade(bool isVisible, float duration, Action callback = null)
        {
            // Shows or hides the fade background over the given duration, with the same silent
            // skip when parts are missing.
            GUIKitchen.Me?.FadeController?.ToggleBG(isVisible, duration, callback);
        }

        public void ChangeFadeBackgroundImageToLight()
        {
            GUIKitchen.Me?.FadeController?.ChangeBackgroundImageToLight();
        }

        public void ChangeFadeBackgroundImageToDark()
        {
            GUIKitchen.Me?.FadeController?.ChangeBackgroundImageToDark();
        }

        public void EnableFadeBackgroundImage()
        {
            GUIKitchen.Me?.FadeController?.EnableBackgroundImage();
        }

        public void OpenTimeConstraintSelection()
        {
            // The setup and save windows below share one pattern: each opens only when both the
            // kitchen GUI and its window exist, and a callback reports the player's choice.
            GUIKitchen.Me?.timeConstraintSelection?.OpenWindow();
        }

        public void ShowCakeCoveringDispenserSetup(CakeCoveringDefinitionInstance definitionInstance, Action<CakeCoveringDefinitionInstance> definitionInstanceSelectedCallback)
        {
            GUIKitchen.Me?.cakeCoveringDispenserSetup?.OpenWindow(definitionInstance, definitionInstanceSelectedCallback);
        }

        public void ShowCakeCoveringDispenserSavePopUp(List<string> usedNames, Action<string> nameSelected, CakeCoveringType cakeCoveringType)
        {
            GUIKitchen.Me?.cakeCoveringSave?.OpenWindow(usedNames, nameSelected, cakeCoveringType);
        }

        public void ShowLooseProductsDispenserSetup(int looseProductID, LooseProductsDispenserType dispenserType, Action<int> looseProductSelectedCallback)
        {
            GUIKitchen.Me?.toppingCoveringDispenserSetup?.OpenWindow(looseProductID, dispenserType, looseProductSelectedCallback);
        }

        public void ShowFigurinesDrawerSetup(int bundleID, Action<int> figurinesBundleSelectedCallback)
        {
            GUIKitchen.Me?.figurinesDrawerSetup?.OpenWindow(bundleID, figurinesBundleSelectedCallback);
        }

        public void ShowBakingTutorialSceneFlowUI()
        {
            // The tutorial calls from here on need a BakingUI instance with BakingTutorials, or
            // they throw.
            TemporalSingleton<BakingUI>.Me.BakingTutorials.ShowBakingTutorialSceneFlowUI();
        }

        public void HideBakingTutorialSceneFlowUI()
        {
            TemporalSingleton<BakingUI>.Me.BakingTutorials.HideBakingTutorialSceneFlowUI();
        }

        public void ShowBakingTutorialSceneFlowTutorUI()
        {
            TemporalSingleton<BakingUI>.Me.BakingTutorials.ShowBakingTutorialSceneFlowTutorUI();
        }

        public void HideBakingTutorialSceneFlowTutorUI()
        {
            TemporalSingleton<BakingUI>.Me.BakingTutorials.HideBakingTutorialSceneFlowTutorUI();
        }

        public void UpdateBakingTutorSceneFlowMessage(string headerLocalizationKey, string messageLocalizationKey)
        {
            TemporalSingleton<BakingUI>.Me.BakingTutorials.UpdateBakingTutorSceneFlowMessage(headerLocalizationKey, messageLocalizationKey);
        }

        public void ShowBakingTutorSceneFlowMessage(string headerLocalizationKey, string messageLocalizationKey)
        {
            TemporalSingleton<BakingUI>.Me.BakingTutorials.ShowBakingTutorSceneFlowMessage(headerLocalizationKey, messageLocalizationKey);
        }

        public void HideShowBakingTutorSceneFlowMessage()
        {
            TemporalSingleton<BakingUI>.Me.BakingTutorials.HideShowBakingTutorSceneFlowMessage();
        }

        public void ShowBakingTutorSceneFlowHint()
        {
            TemporalSingleton<BakingUI>.Me.BakingTutorials.ShowBakingTutorSceneFlowHint();
        }

        public void HideBakingTutorSceneFlowHint()
        {
            TemporalSingleton<BakingUI>.Me.BakingTutorials.HideBakingTutorSceneFlowHint();
        }

        public void ShowBakingInitialTutorials(Action finished)
        {
            // finished is handed to BakingTutorials, which decides when it is called.
            TemporalSingleton<BakingUI>.Me.BakingTutorials.ShowInitialTutorials(finished);
        }

        public void ShowBakingTutorialAvailable(string tutorialID, Action interruptedCallback, Action shownCallback, Action ignoredCallback)
        {
            // The interrupted, shown and ignored callbacks are passed through unchanged, and the
            // tutorial UI chooses which one runs.
            TemporalSingleton<BakingUI>.Me.BakingTutorials.ShowBakingTutorialAvailableUI(tutorialID, interruptedCallback, shownCallback, ignoredCallback);
        }

        public void ShowBakingTutorialImmediate(string tutorialID)
        {
            TemporalSingleton<BakingUI>.Me.BakingTutorials.ShowBakingTutorialImmediateUI(tutorialID);
        }

        public void ShowBakingTutorialsWindow(Action closedCallbackToInvoke)
        {
            // This window goes through the kitchen GUI rather than BakingUI, so it is null-guarded
            // like the other kitchen calls.
            GUIKitchen.Me?.bakingTutorialsWindow?.OpenWindow(closedCallbackToInvoke);
        }
    }
}
