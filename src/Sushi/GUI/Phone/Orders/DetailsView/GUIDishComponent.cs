/*
 * Row for one dish component: shows its name and icon, fills a child list with one info element
 * per remark id, and when remarks exist shows a warning icon and disables the title's layout
 * element.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace Sushi.GUI.Phone.Orders.DetailsView
{
	public class GUIDishComponent : MonoBehaviour
	{
		[System.Serializable]
		private class InfoList : UIContentPanel<GUIDishComponent, GUIDishComponentInfo, string>
		{
			protected override void SetData(GUIDishComponentInfo uiElement, string dataElement)
			{
				uiElement.SetData(dataElement);
			}
		}

		[SerializeField]
		private AutoLocalizedTextMeshProUGUI nameLabel;

		[SerializeField]
		private Image icon;

		[SerializeField]
		private Image warningIcon;

		[SerializeField]
		private InfoList infoList;

		[SerializeField]
		private LayoutElement titleLayoutElement;

		private void Start()
		{
			// Hides the template object the info list spawns its elements from.
			infoList.ObjectPrefab.gameObject.SetActive(false);
		}

		public void SetData(DishComponentData data)
		{
			nameLabel.text = data.NameLocId;
			icon.sprite = data.Icon;
			infoList.UpdateView(data.RemarkLocIds);

			// An empty remark list shows no warning and leaves the title layout element enabled.
			bool hasWarnings = data.RemarkLocIds.Count != 0;

			titleLayoutElement.enabled = !hasWarnings;
			warningIcon.enabled = hasWarnings;
		}
	}
}
