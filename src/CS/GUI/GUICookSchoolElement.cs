/*
 * One lesson row. SetData fills the title and description with localization keys built from the
 * lesson id, sets the icon and routes the play button to a callback; pointer hover toggles the pad
 * highlighter.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CS.GUI
{
	public class GUICookSchoolElement : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
	{
		[SerializeField] private AutoLocalizedText title;
		[SerializeField] private AutoLocalizedText description;
		[SerializeField] private Image icon;
		[SerializeField] private Button playButton;
		[SerializeField] private SelectedDeselectedSpriteSwitcher padHighlighter;

		public int LessonID { get; private set; }
		public Button PlayButton => playButton;

		public void SetData(int lessonId, Action<int> onClickPlay, Sprite icon)
		{
			playButton.onClick.RemoveAllListeners();
			// LessonID is read at click time, not when wired, so the callback gets the id from the
			// latest SetData.
			playButton.onClick.AddListener(() => { onClickPlay(LessonID); });
			LessonID = lessonId;
			// For lesson id 3 the key is cookschool_lessontitle_3.
			this.title.text = $"cookschool_lessontitle_{lessonId}";
			this.description.text = $"cookschool_lessondesc_{lessonId}";
			this.icon.sprite = icon;
		}

		public void SetSelected(bool selected)
		{
			padHighlighter.SetSelected(selected);
		}

		public void ForcePlay()
		{
			playButton.onClick.Invoke();
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			padHighlighter.SetSelected(true);
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			padHighlighter.SetSelected(false);
		}
	}
}
