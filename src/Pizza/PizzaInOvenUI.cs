/*
 * Shows floating heat bars for the two pizza slots of an oven, with slot 0 on the left panel and
 * slot 1 on the right. Show reads the oven's pizza list, sets up each occupied slot's bar and heat
 * getter and fades it in, but keeps only the focused slot's panel active. Empty slots fade out and
 * deactivate. While a panel is active and its slot is occupied, Update feeds the bar the pizza's
 * taken heat and keeps the panel over the pizza on screen. Show must run before Update or
 * SetPizzaSpotAsActive read pizzas.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Pizza
{
    public class PizzaInOvenUI : MonoBehaviour
    {
        [SerializeField]
        RectTransform canvasRect;

        [SerializeField]
        float fadeDuration = 1;

        [SerializeField]
        GameObject leftPanel;
        [SerializeField]
        RectTransform leftPanelRect; 
        [SerializeField]
        ThermalProductBar leftPizzaInfo;
        [SerializeField]
        GameObject rightPanel;
        [SerializeField]
        RectTransform rightPanelRect;
        [SerializeField]
        ThermalProductBar rightPizzaInfo;
        [SerializeField]
        Vector2 panelOffsetFromPizza;
        
        /// <summary>
        /// Pairs of an occupied flag and a pizza from the flow manager; indexes 0 and 1 are read,
        /// so the list must hold at least two entries.
        /// </summary>
        List<(bool, PizzaBase)> pizzas;
        Func<float> leftHeatGetter;
        Func<float> rightHeatGetter;
        CanvasGroup leftPanelCanvasGroup;
        CanvasGroup rightPanelCanvasGroup;
        
        Camera cam;

        void Awake()
        {
            cam = Camera.main;
            // Both panels need a CanvasGroup for fading, and both start transparent and inactive.
            leftPanelCanvasGroup = leftPanel.GetComponent<CanvasGroup>();
            rightPanelCanvasGroup = rightPanel.GetComponent<CanvasGroup>();

            leftPanelCanvasGroup.alpha = 0;
            rightPanelCanvasGroup.alpha = 0;
            leftPanel.SetActive(false);
            rightPanel.SetActive(false);
        }

        void Update()
        {
            if (leftPanel.activeSelf && pizzas[0].Item1)
            {
                leftPizzaInfo.UpdateThermal(leftHeatGetter());
                SetPosition(pizzas[0].Item2, leftPanelRect);
            }

            if (rightPanel.activeSelf && pizzas[1].Item1)
            {
                rightPizzaInfo.UpdateThermal(rightHeatGetter());
                SetPosition(pizzas[1].Item2, rightPanelRect);
            }
        }

        public void Show(PizzaOvenStand oven, int focusedOvenSpotIndex)
        {
            pizzas = oven.PizzaOvenFlowManager.GetPizzas();

            bool left = pizzas[0].Item1;
            bool right = pizzas[1].Item1;

            if (left)
            {
                Color color;
                Sprite spriteToDisplay = pizzas[0].Item2.GetIcon(out color);
                leftPizzaInfo.SetProductData(pizzas[0].Item2.LocalizationKey, spriteToDisplay, color);
                // Forcing canvas update so the heat icon will be dissapearing faster.
                Canvas.ForceUpdateCanvases();
                // The getter reads the pizzas field when called, so it follows the list stored by
                // the latest Show.
                leftHeatGetter = () => pizzas[0].Item2.PizzaHeatTakerComponent.TakenHeat;
                leftPanelCanvasGroup.alpha = 0;
                leftPanelCanvasGroup.DOFade(1, fadeDuration);
                
                leftPanel.SetActive(focusedOvenSpotIndex == 0);
            }
            else
            {
                leftHeatGetter = () => 0;
                // The panel is activated first so the fade-out tween can play before OnComplete
                // deactivates it.
                leftPanel.SetActive(true);
                leftPanelCanvasGroup.DOFade(0, fadeDuration).OnComplete(() => leftPanel.SetActive(false));
            }

            if (right)
            {
                Color color;
                Sprite spriteToDisplay = pizzas[1].Item2.GetIcon(out color);
                rightPizzaInfo.SetProductData(pizzas[1].Item2.LocalizationKey, spriteToDisplay, color);
                // Forcing canvas update so the heat icon will be dissapearing faster.
                Canvas.ForceUpdateCanvases();
                rightHeatGetter = () => pizzas[1].Item2.PizzaHeatTakerComponent.TakenHeat;
                rightPanelCanvasGroup.alpha = 0;
                rightPanelCanvasGroup.DOFade(1, fadeDuration);

                rightPanel.SetActive(focusedOvenSpotIndex == 1);
            }
            else
            {
                rightHeatGetter = () => 0;
                rightPanel.SetActive(true);
                rightPanelCanvasGroup.DOFade(0, fadeDuration).OnComplete(() => rightPanel.SetActive(false));
            }
        }
        
        public void Hide(PizzaOvenStand oven)
        {
            leftPanelCanvasGroup.DOFade(0, fadeDuration).OnComplete(() => leftPanel.SetActive(false));
            rightPanelCanvasGroup.DOFade(0, fadeDuration).OnComplete(() => rightPanel.SetActive(false));
        }

        /// <summary>
        /// Switches the visible panel to the given slot without fading. For example, spot 1 with
        /// both slots occupied hides the left panel and shows the right one.
        /// </summary>
        public void SetPizzaSpotAsActive(int spot)
        {
            leftPanel.SetActive(pizzas[0].Item1 && spot == 0);
            rightPanel.SetActive(pizzas[1].Item1 && spot == 1);
        }

        /// <summary>
        /// Projects the pizza's world position to screen space and adds the offset: a pizza at
        /// screen (800, 400) with offset (0, 120) places the panel at (800, 520).
        /// </summary>
        private void SetPosition(PizzaBase pizza, RectTransform panelRectTransform)
        {
            Vector2 screenPosition = cam.WorldToScreenPoint(pizza.transform.position);
            panelRectTransform.position = screenPosition + panelOffsetFromPizza;
        }
    }
}
