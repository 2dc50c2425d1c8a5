/*
 * Hover for a stack that spawns containers: it shows the container's localized name, its icon and
 * a price coloured by whether the player can afford it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using CS.GUI;
using TMPro;

namespace Pizza.GUI.Hovers
{
    public class StackHover : GUIHoverInfoStackBase
    {        
        [Header("Content info management")]
        [ReadOnly]
        public Stack HoveredStack;
        [SerializeField] private AutoLocalizedTextMeshProUGUI headerText;
        [SerializeField] private Image headerIcon;
        [SerializeField] private TextMeshProUGUI priceText;
        [SerializeField] private Image currencyIcon;
        [SerializeField] private List<GameObject> toTurnOffOnSandbox = new List<GameObject>();
        [SerializeField] private Color canAffordColor;
        [SerializeField] private Color cannotAffordColor;

        public override void Show(Stack stack)
        {
            gameObject.SetActive(true);
            HoveredStack = stack;
            // The header text is a localization key built from the container ID that the stack
            // creates.
            headerText.text = $"container_{stack.idToCreate}";
            // Any exception while resolving the container template or its icon hides the header
            // icon instead of breaking the hover.
            try
            {
                headerIcon.enabled = true;
                Sprite tempIcon = null;
                Sprite maskIcon = null;
                PresentationUtils.GetIcon(Game.KitchenServices.ObjectsFactory.GetContainerTemplate(stack.idToCreate).GetComponent<Container>(),
                    out tempIcon, out maskIcon);
                headerIcon.sprite = tempIcon;
            }
            catch
            {
                headerIcon.enabled = false;
            }
            
            SetPrice(stack);   
        }
        
        private void SetPrice(ICost content)
        {
            // In sandbox mode or for a zero cost, every object in toTurnOffOnSandbox is hidden and
            // no price is written.
            if (GameManager.Me.GameState.HasFlag(GameState.Sandbox) || content.Cost == 0)
            {
                toTurnOffOnSandbox.ForEach(dataObj =>
                {
                    dataObj.SetActive(false);
                });
                return;
            }
            
            var price = content.GetPrice();
            // The price text and currency icon share one colour: canAffordColor or
            // cannotAffordColor.
            var canAfford = PresentationUtils.CanAfford(price);
            priceText.gameObject.SetActive(true);
            priceText.text = price.ToString("F0");
            priceText.color = canAfford ? canAffordColor : cannotAffordColor;
            currencyIcon.color = canAfford ? canAffordColor : cannotAffordColor;
        }
    }
}
