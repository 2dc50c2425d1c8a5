/*
 * Shows one product of a dish element: the name from the product group's localization id, the mass
 * formatted by PresentationUtils, an icon, and the passed and failed requirement texts. The data
 * class bundles these values so a content panel can pass them as one object, and its Show overload
 * unpacks them into the parameter overload.
 */
using JetBrains.Annotations;
using Pizza.GUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Sushi.GUI
{
	public class GUISushiDishProductControlData
	{
		public readonly int productId;
		public readonly int productMass;
		public readonly Sprite productIcon;
		public readonly string passedRequirementsText;
		public readonly string failedRequirementsText;

		public GUISushiDishProductControlData(int productId, int productMass, Sprite productIcon, string passedRequirementsText, string failedRequirementsText)
		{
			this.productId = productId;
			this.productMass = productMass;
			this.productIcon = productIcon;
			this.passedRequirementsText = passedRequirementsText;
			this.failedRequirementsText = failedRequirementsText;
		}
	}

	public class GUISushiDishProductControl : MonoBehaviour
	{
		[SerializeField, UsedImplicitly] private AutoLocalizedTextMeshProUGUI productNameLabel;
		[SerializeField, UsedImplicitly] private Image productIconImage;
		[SerializeField, UsedImplicitly] private TMP_Text massLabel;

		[SerializeField, UsedImplicitly] private GameObject failedRequirementsParent;
		[SerializeField, UsedImplicitly] private AutoLocalizedTextMeshProUGUI failedRequirementsLabel;

		[SerializeField, UsedImplicitly] private GameObject passedRequirementsParent;
		[SerializeField, UsedImplicitly] private AutoLocalizedTextMeshProUGUI passedRequirementsLabel;

		public void Show(GUISushiDishProductControlData data)
		{
			Show(data.productId, data.productMass, data.productIcon, data.passedRequirementsText, data.failedRequirementsText);
		}

		public void Show(int productId, int productMass, Sprite productIcon, [CanBeNull] string passedRequirementsText, [CanBeNull] string failedRequirementsText)
		{
			// The label receives the product group's localization id rather than translated text.
			productNameLabel.text = ProductsManager.Me.GetProductGroup(productId).NameLocId;

			massLabel.text = PresentationUtils.ProductQuantityToString(productMass, ProductQuantityType.GKg, 0);

			productIconImage.sprite = productIcon;

			// A null text and an empty text both hide their section, so callers may pass either
			// one for "no requirements".
			passedRequirementsParent.SetActive(!string.IsNullOrEmpty(passedRequirementsText));
			failedRequirementsParent.SetActive(!string.IsNullOrEmpty(failedRequirementsText));

			// Texts are assigned even when their section is hidden.
			failedRequirementsLabel.text = failedRequirementsText;
			passedRequirementsLabel.text = passedRequirementsText;
		}
	}
}
