/*
 * Keeps a side panel of input hints that callers must request every frame. ShowActionTutorial
 * finds or creates a label keyed by the first action name, the axis range and the parent object,
 * and marks the label visible. Update then shows marked labels, hides the rest, slides the panel
 * in or out and clears every mark. As a result, a hint disappears on the frame after callers stop
 * requesting it. Labels are only added to the dictionary, never removed; unused ones are hidden.
 */
using System.Collections.Generic;
using UnityEngine;
using Rewired;
using LanleTix;

namespace CS.GUI {
    /// <summary>
    /// Dictionary key for a hint label. Lookups in ShowActionTutorial scan entries with the custom
    /// Equals below; the dictionary Add in CreateNewTutorial uses the struct's default equality.
    /// </summary>
    internal struct InputActionIdentification
    {
		public string actionName;
		public AxisRange targetRange;
		public int parentObjectID;
        public InputActionIdentification(string actionName, AxisRange targetRange, int parentObjectID)
        {
            this.actionName = actionName;
            this.targetRange = targetRange;
            this.parentObjectID = parentObjectID;
        }


        public bool Equals(string actionName, AxisRange targetRange, int parentObjectID)
        {
            return this.actionName == actionName && this.targetRange == targetRange && this.parentObjectID.Equals(parentObjectID);
        }
    }

    internal class TutorialLabelInfo
    {
		public GUIInputTutorial label;
		public string text;
		/// <summary>
		/// Set by ShowTutorial and cleared at the end of each Update.
		/// </summary>
		public bool visible;
        public TutorialLabelInfo(GUIInputTutorial label, string text)
        {
            this.label = label;
            this.text = text;
        }
    }

	public class GUITutorial : MonoBehaviour
	{
		public bool CanTutorialHintsBeVisible { get; set; } = true;

		[SerializeField]
		private GameObject gridObject;
		[SerializeField]
		private GUIInputTutorial inputTutorialPrefab;
		/// <summary>
		/// hiddenX is the anchored x when hidden. startX, captured in Awake from the initial
		/// anchored position, is the shown x.
		/// </summary>
		public float hiddenX = 280;
		private float startX = -1;


		private Dictionary<InputActionIdentification, TutorialLabelInfo> allActionTutorials = new Dictionary<InputActionIdentification, TutorialLabelInfo>(); 
		RectTransform transform;
		float showPercent;

		void Awake()
		{
			transform = (base.transform as RectTransform);
			startX = transform.anchoredPosition.x;
		}
		void Update()
		{
			// When hints are disabled, Update returns before clearing, so the labels keep their
			// last shown or hidden state and marks remain.
			if (!CanTutorialHintsBeVisible) { return; }
			var anyVisible = ApplyVisibleHints();
            UpdatePanelPosition(anyVisible);
            ClearHintsForNextFrame();
		}

        public void UpdatePanelPosition(bool anyVisible)
        {
			// The panel also hides whenever GUIKitchen reports that side menus should be hidden,
			// even if hints are marked visible.
			if (!GUIKitchen.Me.SideMenusShouldBeHidden && anyVisible)
			{
				showPercent = 1;
			}
			else
			{
				showPercent = 0;
			}

			var t = PresentationUtils.SinPow01WithMargins(showPercent, 0.6f, 0f, 0.2f);

			// Interpolates from hiddenX at t 0 to startX at t 1. For example, with hiddenX 280,
			// startX 0 and t 0.5, x is 140.
			transform.anchoredPosition = new Vector2(Mathf.Lerp(hiddenX, startX, t), transform.anchoredPosition.y);
		}

        private void ClearHintsForNextFrame()
        {
			foreach (var action in allActionTutorials.Values)
            {
				action.visible = false;
            }
        }

        private bool ApplyVisibleHints()
        {
			bool anyVisible = false;

			foreach(var action in allActionTutorials)
            {
                if (action.Value.visible)
                {
					anyVisible = true;
					action.Value.label.Show();
                }
                else
                {
					action.Value.label.Hide();
                }
            }
			return anyVisible;
        }

        public void ShowActionTutorial(IReadOnlyList<string> actionNames, string labelLocID, IReadOnlyList<Sprite> icons, bool pressed, AxisRange targetRange = AxisRange.Full, GUIInputTutorial customPrefab = null, GameObject customParent = null, bool spawnAsLast = false) {
			// Only actionNames[0] identifies the label. The full list is used only for the text
			// and for the many-icons display.
			if (actionNames.Count == 0) { return; }

			int parentObjectID = GetInstanceID(customParent);
			TutorialLabelInfo targetTutorial = null;
            // A linear scan with the custom Equals finds an existing label for the same action,
            // range and parent.
            foreach (var existingActionTutorial in allActionTutorials)
            {
                if (existingActionTutorial.Key.Equals(actionNames[0], targetRange, parentObjectID))
                {
					targetTutorial = existingActionTutorial.Value;
					break;
                }
            }

            if (targetTutorial == null)
            {
				targetTutorial = CreateNewTutorial(actionNames[0], targetRange, customPrefab, customParent, spawnAsLast);
            }

			ShowTutorial(targetTutorial, actionNames, labelLocID, icons, pressed);
		}

		private TutorialLabelInfo CreateNewTutorial(string actionName, AxisRange targetRange, GUIInputTutorial customPrefab = null, GameObject customParent = null, bool spawnAsLast = false)
		{
			GUIInputTutorial newTutorial = null;
			if(customPrefab != null)
            {
				// When customPrefab is given, customParent must be non-null, because its transform
				// is used as the parent.
				newTutorial = Instantiate(customPrefab, customParent.transform);
			}
            else
            {
				newTutorial = Instantiate(inputTutorialPrefab, gridObject.transform);

			}

			// New labels go to the top of the parent's child order unless spawnAsLast is set.
			if (!spawnAsLast)
            {
				newTutorial.transform.SetAsFirstSibling();
            }
            else
            {
				newTutorial.transform.SetAsLastSibling();
            }

			// The key is built with the same parent ID that the lookup uses, so the next request
			// for this action finds this entry.
			InputActionIdentification key = new InputActionIdentification(actionName, targetRange, GetInstanceID(customParent));
			TutorialLabelInfo newInstance = new TutorialLabelInfo(newTutorial, actionName);
			allActionTutorials.Add(key, newInstance);
			return newInstance;
		}

		private void ShowTutorial(TutorialLabelInfo targetTutorial, IReadOnlyList<string> actionNames, string labelLocID, IReadOnlyList<Sprite> icons, bool pressed)
		{
			if(targetTutorial == null) { return; }
			targetTutorial.visible = true;
			targetTutorial.label.SetText(actionNames[0], labelLocID);

			// The first icon is the single icon, or null when there is none. Two or more icons are
			// also passed to SetManyIcons.
			targetTutorial.label.SetIcon(icons.Count == 0 ? null : icons[0], pressed);
			if (icons.Count > 1)
			{
				targetTutorial.label.SetManyIcons(icons, actionNames, pressed);
			}
		}


		private int GetInstanceID(GameObject customParent)
        {
			// A null parent maps to gridObject's ID, so every label in the default grid shares one
			// parent ID.
			return customParent?.GetInstanceID() ?? gridObject.GetInstanceID();
        }
	}
}
