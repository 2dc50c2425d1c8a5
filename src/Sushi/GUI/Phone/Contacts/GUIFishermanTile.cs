/*
 * Describes one supplier-and-product pair for a contacts tile and binds it to the tile's widgets.
 * FishermanTileData resolves names, sprites, belt colour and the "new" badge from game services
 * when asked, and the tile reads them once in SetData. Highlighting a tile that still shows the
 * badge clears it both in the notifications service and on screen. Clicking a tile runs the action
 * carried in its data.
 */
using System;
using CS.GUI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Sushi.GUI.Phone.Contacts
{
	public struct FishermanTileData
	{
		public FishSupplier FishSupplier { get; }
		public Action OnClick { get; }
		public int ProductId { get; }
		public Sprite FishermanSprite => FishSupplier.Icon;
		public string FishermanNameLocID => FishSupplier.NameLocId;
		/// <summary>
		/// Queried from the notifications service on every read, so it reflects the current badge
		/// state rather than a value stored in the struct.
		/// </summary>
		public bool IsNew => Game.CurrentSushiGameService.Notifications.HasBadge(BadgeType.Supplier, FishSupplier.Id);

		public FishermanTileData(FishSupplier supplier, Action onClick, int productId)
		{
			this.FishSupplier = supplier;
			this.OnClick = onClick;
			this.ProductId = productId;
		}


		public void GetFishNameAndSprite(out string nameLocId, out Sprite icon)
		{
			var productGroup = ProductsManager.Me.GetProductGroup(ProductId);

			// An unknown product id gives an empty name id and a null sprite rather than failing.
			if (productGroup == null)
			{
				nameLocId = string.Empty;
				icon = null;
				return;
			}
			
			icon = productGroup.icon;
			nameLocId = productGroup.NameLocId;
		}
		
		public Color GetBeltColor()
		{
			MasteryBelt belt = GetBelt();
			return Game.Configurations.Sushi.Progression.GetBeltColor(belt);
		}

		private MasteryBelt GetBelt()
		{
			Game.Configurations.Sushi.Progression.TryGetBeltBySupplier(FishSupplier.Id, out MasteryBelt belt);
			return belt;
		}

		public void ClearNew()
		{
			Game.CurrentSushiGameService.Notifications.ClearBadge(BadgeType.Supplier, FishSupplier.Id);
		}
	}
	
	public class GUIFishermanTile : MonoBehaviour
	{
		[SerializeField]
		private ExtendableButton button;

		[SerializeField]
		private AutoLocalizedTextMeshProUGUI fishermanName;
		
		[SerializeField]
		private AutoLocalizedTextMeshProUGUI fishName;
		
		[SerializeField]
		private Image fishermanImage;

		[SerializeField]
		private Image fishImage;

		[SerializeField]
		private Image beltImage;

		[SerializeField]
		private Image newBadgeNotification;
		
		
		private FishermanTileData data;
		
		private void Awake()
		{
			// Both hooks depend on the button. Without one, the tile only displays data.
			if (button != null)
			{
				button.SelectionStateChanged += ButtonOnSelectionStateChanged;
				button.onClick.AddListener(OnClicked);
			}
		}

		private void ButtonOnSelectionStateChanged(bool instant)
		{
			// The null check covers a tile highlighted before SetData, while data is still the
			// default struct. Clearing happens only in the highlighted state and only while the
			// badge is set, so it runs once per badge.
			if (button.CurrentSelectionState == SelectionState.Highlighted && data.FishSupplier != null && data.IsNew)
			{
				data.ClearNew();
				newBadgeNotification.enabled = false;
			}
		}
		
		public void SetData(FishermanTileData data)
		{
			this.data = data;
			
			fishermanName.text = data.FishermanNameLocID;
			fishermanImage.sprite = data.FishermanSprite;

			data.GetFishNameAndSprite(out string nameLocId, out Sprite icon);
			fishName.text = nameLocId;
			fishImage.sprite = icon;
			
			beltImage.color = data.GetBeltColor();

			newBadgeNotification.enabled = data.IsNew;
		}

		private void OnClicked()
		{
			data.OnClick?.Invoke();
		}
	}
}
