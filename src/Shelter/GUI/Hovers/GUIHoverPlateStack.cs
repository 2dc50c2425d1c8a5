/*
 * Fills the plate-stack hover and keeps it current. Show sets the header once from the container
 * template for the stack's id, then calls Refresh. Update calls Refresh again on every unpaused
 * frame, so the free count, the price and its colour follow the hovered stack while the hover
 * stays open.
 */
using CS.GUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Shelter.GUI.Hovers
{
    /// <summary>
    /// Hover for a stack of plates: the plate's name and icon, its price (hidden in sandbox play)
    /// coloured by affordability, and how many handed-back plates can be taken again for free.
    /// </summary>
    public class GUIHoverPlateStack : GUIHoverInfoStackBase
    {
        [SerializeField] private AutoLocalizedTextMeshProUGUI headerText;
        [SerializeField] private Image headerIcon;
        [SerializeField] private GameObject pricePanel;
        [SerializeField] private TMP_Text priceText;
        [SerializeField] private Color canAffordColor = Color.white;
        [SerializeField] private Color cannotAffordColor = Color.red;
        [SerializeField] private GameObject freeCountPanel;
        [SerializeField] private TMP_Text freeCountText;

        public Stack HoveredStack { get; private set; }

        public override void Show(Stack stack)
        {
            // While a weapon is held in the shelter, nothing is shown and HoveredStack keeps its
            // previous value.
            if (GameManager.Me.GameState.HasFlag(GameState.Shelter) && Game.CurrentShelterGameService?.WeaponManager?.CurrentWeapon != null)
            {
                return;
            }

            HoveredStack = stack;
            gameObject.SetActive(true);

            // The header key is the stack's id after a "container_" prefix, e.g. id 7 gives
            // "container_7".
            headerText.text = "container_" + stack.idToCreate;
            GameObject template = Game.KitchenServices.ObjectsFactory.GetContainerTemplate(stack.idToCreate);
            Container container = template != null ? template.GetComponent<Container>() : null;
            // The icon is turned off when there is no template or the template has no Container.
            headerIcon.enabled = container != null;
            if (container != null)
            {
                headerIcon.sprite = PresentationUtils.GetIcon(container);
            }

            Refresh();
        }

        private void Refresh()
        {
            // A handed-back plate is given out again before any is bought, so the price only
            // applies once none are left.
            bool hasFree = HoveredStack.countOfPutoff > 0;
            freeCountPanel.SetActive(hasFree);
            freeCountText.text = HoveredStack.countOfPutoff.ToString();

            // Sandbox play hides the price whether or not free plates remain.
            if (GameManager.Me.IsSandboxMode || hasFree)
            {
                pricePanel.SetActive(false);
                return;
            }

            float price = PresentationUtils.GetPrice(HoveredStack);
            pricePanel.SetActive(true);
            // "F0" rounds to a whole number, e.g. 12.6 shows "13".
            priceText.text = price.ToString("F0");
            priceText.color = PresentationUtils.CanAfford(price) ? canAffordColor : cannotAffordColor;
        }

        protected override void Update()
        {
            base.Update();

            // While the game is paused, the panels keep their last values.
            if (GameManager.Paused)
            {
                return;
            }

            if (HoveredStack == null)
            {
                Hide();
                return;
            }

            Refresh();
        }

        public override void Hide()
        {
            // Hiding only goes through when the hover is shown, so a repeated Hide call does
            // nothing.
            if (IsShown)
            {
                base.Hide();
            }
        }
    }
}
