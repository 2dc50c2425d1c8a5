/*
 * Hover for a stack of containers. Show records the stack, writes a localized header key from the
 * container ID, tries to fetch the container's icon, and shows the price colored by whether the
 * player can afford it. In sandbox mode the price is hidden.
 */
using System.Collections;
using System.Collections.Generic;
using CS.GUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;
using static PresentationUtils;

namespace Baking.GUI.Hovers
{
    public class StackHover : GUIHoverInfoStackBase
    {
        [Header("Content info management")]
        [SerializeField] private AutoLocalizedTextMeshProUGUI headerText;
        [SerializeField] private Image headerIcon;
        [SerializeField] private TextMeshProUGUI priceText;
        [SerializeField] private Image currencyIcon;
        [SerializeField] private Color canAffordColor;
        [SerializeField] private Color cannotAffordColor;
        /// <summary>
        /// Last stack passed to Show.
        /// </summary>
        [ReadOnly] public Stack HoveredStack;

        public override void Show(Stack stack)
        {
            gameObject.SetActive(true);

            HoveredStack = stack;

            headerText.text = "container_" + stack.idToCreate;
            // Any failure while getting the template, its Container or its icon disables the
            // header icon and the rest of Show still runs.
            try
            {
                headerIcon.enabled = true;
                Sprite icon;
                Sprite miniature;
                // Only the full icon is used; the miniature is discarded.
                GetIcon(Game.KitchenServices.ObjectsFactory.GetContainerTemplate(stack.idToCreate).GetComponent<Container>(), out icon, out miniature);
                headerIcon.sprite = icon;
            }
            catch
            {
                headerIcon.enabled = false;
            }

            SetPrice(stack);
        }

        private void SetPrice(ICost content)
        {
            // Sandbox hides the price text; the currency icon keeps its last color.
            if (GameManager.Me.GameState.HasFlag(GameState.Sandbox))
            {
                priceText.gameObject.SetActive(false);
            }
            else
            {
                float price = PresentationUtils.GetPrice(content);
                bool canAfford = CanAfford(price);

                priceText.gameObject.SetActive(true);
                // F0 prints no decimals and rounds the price: 12.6 shows as 13.
                priceText.text = price.ToString("F0");
                // The text and the currency icon share the same afford or cannot-afford color.
                priceText.color = canAfford ? canAffordColor : cannotAffordColor;
                currencyIcon.color = canAfford ? canAffordColor : cannotAffordColor;
            }
        }
    }
}
