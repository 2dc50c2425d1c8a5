/*
 * Builds the cooking-school lesson list with one element per id in the classesIcons map, each
 * wired so its play button starts that lesson through CookSchoolManager. Navigation for the play
 * buttons is set up one frame later. The first play button gets focus on Show and, under joystick
 * control, right after spawning. The serializable IdSpriteDictionary keeps a list of id–sprite
 * pairs that Unity can store and rebuilds the dictionary from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CS.CookingSchool;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LanleTix;

namespace CS.GUI
{
	public class GUICookSchool : GUISingleInitWindow
	{
		[SerializeField] private GUICookSchoolElement elementPrefab;
		[SerializeField] private RectTransform contentParent;
		[SerializeField] private IdSpriteDictionary classesIcons;
		private List<GUICookSchoolElement> spawnedElements = new List<GUICookSchoolElement>();

		protected override void Update()
		{
			base.Update();

			if (Game.Input.Accept.GetButtonDown(false, ""))
			{
				// Compares the selected object with each element's own GameObject, not its play
				// button, before forcing play.
				if (spawnedElements.Any(x => EventSystem.current.currentSelectedGameObject == x.gameObject))
				{
					EventSystem.current.currentSelectedGameObject.GetComponent<GUICookSchoolElement>().ForcePlay();
				}
			}
		}

		protected override void InitView()
		{
			base.InitView();

			foreach (var t in classesIcons)
			{
				InstantiateElement(t.Key);
			}

			Game.Coroutines.StartWaitForNextFrame(() =>
			{
				spawnedElements.Select(x => x.PlayButton).ToArray().SetAutoNavigation(false, true);

				// Assumes at least one element was spawned, as does Show below.
				if (Game.Input.JoystickControl)
					EventSystem.current.SetSelectedGameObject(spawnedElements[0].PlayButton.gameObject);
			});
		}

		void InstantiateElement(int lessonID)
		{
			var element = Instantiate(elementPrefab, contentParent);
			classesIcons.TryGetValue(lessonID, out var sprite);

			element.SetData(lessonID, StartCookingSchool, sprite);
			spawnedElements.Add(element);
		}

		public void StartCookingSchool(int lessonID)
		{
			CookSchoolManager.StartLesson(lessonID);
		}

		public override void Show(Action onBack, Action onHide)
		{
			base.Show(onBack, onHide);
			EventSystem.current.SetSelectedGameObject(spawnedElements[0].PlayButton.gameObject);
		}
	}

	/// <summary>
	/// Both callbacks rebuild the dictionary from the list, so edits go into the list; when ids
	/// repeat, the first entry wins.
	/// </summary>
	[Serializable]
	public class IdSpriteDictionary : Dictionary<int, Sprite>, ISerializationCallbackReceiver
	{
		[SerializeField] private List<IdSprite> list;

		public void OnAfterDeserialize()
		{
			// A count mismatch means the dictionary is out of step with the list, so it is
			// rebuilt. With duplicate ids the list count stays above Count, and the rebuild
			// happens every time.
			if (list == null || list.Count != Count)
			{
				OnBeforeSerialize();
			}
		}

		public void OnBeforeSerialize()
		{
			this.Clear();

			if (list == null)
			{
				list = new List<IdSprite>();
			}

			for (int i = 0; i < list.Count; i++)
			{
				if (!this.ContainsKey(list[i].Id))
				{
					this.Add(list[i].Id, list[i].Sprite);
				}
			}
		}
	}
}
