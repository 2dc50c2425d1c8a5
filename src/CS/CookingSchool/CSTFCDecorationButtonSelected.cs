/*
 * Reports true while the decoration-choice button whose DecoID equals decorationID is highlighted.
 */
using CS.GUI.ScreenUI;
using System.Linq;
using UnityEngine;

namespace CS.CookingSchool
{
	public class CSTFCDecorationButtonSelected : MonoBehaviour, ICookSchoolTaskFinishCondition
	{
		public int decorationID;
		ScreenGUIButtonOfDecorationChoice button;

		void Start()
		{
			// First throws if no button matches, so the button must already exist when Start runs.
			button = FindObjectsOfType<ScreenGUIButtonOfDecorationChoice>().Where(x => x.DecoID == decorationID).First();
		}

		public bool Check()
		{
			if(button == null)
			{
				return false;
			}
			return button.IsHighlighted;
		}
	}
}
