/*
 * Plain container that pairs a parent transform with lists of active and pooled recipe grid
 * widgets, with no behavior of its own.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Shelter.GUI.Handbook
{
	public class GUIHandbookRecipesGridPage
	{
		public Transform elementsParent;
		
		public List<GUIHandbookRecipesGridElement> activeElements = new List<GUIHandbookRecipesGridElement>();
		public List<GUIHandbookRecipesGridElement> pooledElements = new List<GUIHandbookRecipesGridElement>();
	}
}
