/*
 * Reports true once the scene's box-of-stuff panel has the button whose LabelID equals buttonID
 * selected. Start looks up the panel and that button once and logs an error for either one that is
 * missing.
 */
using CS.GUI;
using System.Linq;
using UnityEngine;

namespace CS.CookingSchool
{
	public class CSTFCBoxOfStuffButtonSelected : MonoBehaviour, ICookSchoolTaskFinishCondition
	{
		public string buttonID;

		GUIBoxOfStuffButton target;

		GUIBoxOfStuff manager;

		void Start()
		{
			manager = FindObjectOfType<GUIBoxOfStuff>();
			// The first button with a matching label is used; if none matches the result is null,
			// and Check then returns false.
			target = FindObjectsOfType<GUIBoxOfStuffButton>().Where(x => x.LabelID == buttonID).FirstOrDefault();
			if (manager == null)
			{
				Debug.LogError("GUIBoxOfStuff is not present in scene.");
			}
			if (target == null)
			{
				Debug.LogError("GUIBoxOfStuffButton of LabelID [" + buttonID + "] is not present in scene.");
			}
		}

		public bool Check()
		{
			return target != null && manager.CurrentSelectedButton == target;
		}
	}
}
