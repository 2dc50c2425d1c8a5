/*
 * Shows one remark line by setting the auto-localized label to the given localization id.
 */
using UnityEngine;
using TMPro;

namespace Sushi.GUI.Phone.Orders.DetailsView
{
	public class GUIDishComponentInfo : MonoBehaviour
	{
		[SerializeField]
		private AutoLocalizedTextMeshProUGUI infoLabel;

		public void SetData(string infoLocId)
		{
			infoLabel.text = infoLocId;
		}

	}
}
