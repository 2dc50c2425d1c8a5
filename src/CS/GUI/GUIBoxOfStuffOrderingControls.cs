/*
 * Highlights the sort button whose position equals the SortMode value, so the button order must
 * match the enum order; clicking a button re-sorts the owning window.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CS.GUI
{
	public class GUIBoxOfStuffOrderingControls : MonoBehaviour
	{
		public void SetHighlight(GUIBoxOfStuff.SortMode mode)
		{
			int index = (int)mode;
			this.SetHighlight(index);
		}

		public void SetHighlight(int index)
		{
			for (int i = 0; i < this.buttons.Count; i++)
			{
				this.buttons[i].SetHighlighted(i == index);
			}
		}

		public void React(int index)
		{
			this.SetHighlight(index);
			GUIBoxOfStuff.SortMode sm = (GUIBoxOfStuff.SortMode)index;
			this.window.SetSortMode(sm);
		}

		public GUIBoxOfStuff window;

		[SerializeField]
		private List<SlidingOutButton> buttons;
	}
}
