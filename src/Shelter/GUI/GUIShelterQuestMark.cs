/*
 * Swaps the image to the sprite configured for a faction order state by scanning the whole list.
 * With duplicate states the last matching entry wins, and with no match the sprite is left
 * unchanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Shelter.GUI
{
	public class GUIShelterQuestMark : MonoBehaviour
	{
		[Serializable]
		private class StateSprite
		{
			public Sprite sprite;
			public FactionOrderState orderState;
		}

		[SerializeField]
		private Image image;
		[SerializeField]
		private List<StateSprite> sprites;

		public void SetState(FactionOrderState state)
		{
			for (int i = 0; i < sprites.Count; i++)
			{
				if (sprites[i].orderState == state)
				{
					image.sprite = sprites[i].sprite;
				}
			}
		}
	}
}
