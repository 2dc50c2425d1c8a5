/*
 * Fills a reusable panel of fisherman tiles by passing each FishermanTileData to its tile's
 * SetData.
 */
using System;

namespace Sushi.GUI.Phone.Contacts
{
	[Serializable]
	public class GUIFishermanTileList : UIContentPanel<SushiContactsAppView, GUIFishermanTile, FishermanTileData>
	{
		protected override void SetData(GUIFishermanTile uiElement, FishermanTileData dataElement)
		{
			uiElement.SetData(dataElement);
		}
	}
}
