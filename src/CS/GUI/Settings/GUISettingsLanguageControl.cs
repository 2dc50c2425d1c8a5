/*
 * Fills a dropdown with the languages known to the LanguageManager singleton, shown by native name
 * and mapped by index to language ids, and switches the game language when the choice changes.
 * While the option toggles are focused, Update scrolls the list so the focused option stays in
 * view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CS.GUI.Settings
{
	public class GUISettingsLanguageControl : MonoBehaviour, ISubmitHandler
	{
		[Header("Bindings")]
		public Dropdown dropdown;

		[Header("Loading")]
		[SerializeField]
		private GameObject loadingScreen;

		private Scrollbar _scrollbar;
		private Toggle[] _toggles;

		private GameObject _lastSelectedGameObject;

		private List<string> languageIds = new List<string>();

		private void Start()
		{
			dropdown.ClearOptions();
			dropdown.onValueChanged.AddListener(OnIndexChange);

			languageIds.AddRange(LanleTix.Singleton<LanguageManager>.Me.LanguagesInCommon);

			dropdown.AddOptions(LanleTix.Singleton<LanguageManager>.Me.LanguagesInNative);
			// The dropdown index is the position of the current language in languageIds, so the id
			// list and the native-name list must be in the same order.
			dropdown.value = languageIds.IndexOf(Localization.language);
		}

		private void Update()
		{
			if (_scrollbar != null && _toggles != null && _toggles.Length > 0)
			{
				for (int i = 0; i < _toggles.Length; i++)
				{
					if (EventSystem.current.currentSelectedGameObject == _toggles[i].gameObject
						&& _toggles[i].gameObject != _lastSelectedGameObject)
					{
						// Scroll value 1 is the top. For 5 languages and the third option, size is
						// 0.2 and offset 0.4, giving 1 - 0.6 = 0.4.
						float size = 1f / languageIds.Count;
						float offset = size * i;
						if (i == 0)
						{
							_scrollbar.value = 1;
						}
						else if (i == _toggles.Length - 1)
						{
							_scrollbar.value = 0;
						}
						else
						{
							_scrollbar.value = 1 - (offset + size);
						}
						
						_lastSelectedGameObject = _toggles[i].gameObject;
					}
				}
			}
		}

		public void OnIndexChange(int index)
		{
			if (index > languageIds.Count || index < 0)
			{
				Debug.LogError("No such language id index exists: " + index);
				return;
			}

			loadingScreen.SetActive(true);
			// A loading screen covers the switch. The new language is set when the update
			// coroutine calls back, whatever its result.
			StartCoroutine(LanguageManager.UpdateLanguage(languageIds[index], (bool result) =>
			{
				Localization.language = languageIds[index];
				loadingScreen.SetActive(false);
			}));
		}

		public void OnSubmit(BaseEventData eventData)
		{
			// The Scrollbar and Toggles are looked up when the dropdown is submitted and are then
			// reused by Update.
			_scrollbar = GetComponentInChildren<Scrollbar>();
			_toggles = GetComponentsInChildren<Toggle>();
		}
	}
}
