/*
 * Shows a hover panel for one cutting machine. Show activates the panel, remembers the machine and
 * fills the fields once. Update hides the panel as soon as that machine reference compares equal
 * to null, which in Unity includes a destroyed object. Fields are not refreshed while the panel is
 * shown, so a change in the machine's contents only appears on the next Show call.
 */
using CS.GUI;
using UnityEngine;
using UnityEngine.UI;

namespace Sushi.GUI.Hovers
{
	public class GUICuttingMachineHover : GUIObjectHover
	{
		[SerializeField]
		private AutoLocalizedTextMeshProUGUI headerText;
		
		[SerializeField]
		private AutoLocalizedTextMeshProUGUI noProductText;

		[SerializeField]
		private AutoLocalizedTextMeshProUGUI productText;
		
		[SerializeField]
		private TMPro.TMP_Text productMass;
		
		[SerializeField]
		private Image headerIcon;
		
		[SerializeField]
		private Image noProductImage;
		
		[SerializeField]
		private Image productImage;

		private SushiCuttingMachine target;
		
		protected override void Update()
		{
			base.Update();

			if (target == null)
			{
				Hide();
			}
		}

		public void Show(SushiCuttingMachine target)
		{
			gameObject.SetActive(true);
			
			this.target = target;
			UpdateCutterMachineInfo(target);
		}
		
		private void UpdateCutterMachineInfo(SushiCuttingMachine cutterMachine)
		{
			headerText.text = cutterMachine.LocalizationId;
			headerIcon.sprite = cutterMachine.Icon;

			// The product widgets and the "no product" widgets are toggled as opposite pairs, so
			// exactly one group is visible for a given IsEmpty value.
			productText.gameObject.SetActive(!cutterMachine.IsEmpty);
			productImage.gameObject.SetActive(!cutterMachine.IsEmpty);
			productMass.gameObject.SetActive(!cutterMachine.IsEmpty);

			noProductText.gameObject.SetActive(cutterMachine.IsEmpty);
			noProductImage.gameObject.SetActive(cutterMachine.IsEmpty);

			if (!cutterMachine.IsEmpty)
			{
				productText.text = "product_" + cutterMachine.CurrentProductID;
				ProductGroup productGroup = ProductsManager.Me.GetProductGroup(cutterMachine.CurrentProductID);
				// If no product group is found, the product image and mass keep whatever they last
				// showed.
				if (productGroup != null)
				{
					productImage.sprite = productGroup.icon;
					productMass.text = PresentationUtils.GetProductCountString(productGroup, cutterMachine.CurrentProductGramsWeight);
				}
			}
		}
	}
}
