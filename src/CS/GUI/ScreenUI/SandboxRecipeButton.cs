/*
 * Shows one Sandbox recipe card. SetData fills the name key, the image and the content-specific
 * decorations and hooks up the details callback. StartRecipe hands the recipe to RecipesManager,
 * and ToggleHoverAnimation slides the name panel between a visible and a hidden anchor. Tweens run
 * on the shared Game.Coroutines runner, so the card keeps a handle to its current one and stops it
 * on disable. The hidden anchor sits one panel height below the origin and is recomputed after a
 * language change the next time the card is enabled.
 */
namespace CS.GUI.ScreenUI
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;

	public class SandboxRecipeButton : MonoBehaviour
	{
		[Header("Button data")]
		[SerializeField] private Image imgDishRender;
		[SerializeField] private AutoLocalizedText txtDishName;
		[SerializeField] private Button btnShowInfo;
		[SerializeField] private Button btnStartRecipe;
		[SerializeField] private List<RecipeContentIDData> recipeContentIDDataCollection;
		
		[SerializeField, ReadOnly] private Recipe displayedRecipe;

		[Header("Hover animation")]
		[SerializeField] private RectTransform rtNamePanel;
		[SerializeField] private RectTransform rtNameVisible;
		[SerializeField] private RectTransform rtNameHidden;
		[SerializeField] private float animationDurationTime;

		private Coroutine twnHoverAnimation;
		private bool languageChanged;

		#region public

		public Recipe Recipe => displayedRecipe;

		public void SetData(Recipe recipe, Action showDetails)
		{
			displayedRecipe = recipe;

			// Example: recipe ID 12 sets the text recipe_12 on the AutoLocalizedText.
			txtDishName.text = "recipe_" + recipe.ID;

			// Without an image the render is disabled rather than left showing a previous sprite.
			if (recipe.image != null)
			{
				imgDishRender.sprite = recipe.image;
				imgDishRender.enabled = true;
			}
			else
			{
				imgDishRender.enabled = false;
			}

			//Action on Details button
			btnShowInfo.onClick.AddListener(() => { showDetails(); });

			// Each entry's objects are active only when its ContentID matches the recipe's; all
			// other entries' objects are switched off.
			foreach(RecipeContentIDData recipeContentData in recipeContentIDDataCollection)
			{
				bool isActive = recipeContentData.ContentID == recipe.GetContentID();
				recipeContentData.SetActiveAll(isActive);
			}
		}

        public void StartRecipe()
		{
			LanleTix.TemporalSingleton<RecipesManager>.Me.StartRecipe(displayedRecipe);
		}

		public void ToggleHoverAnimation(bool on)
		{
			// Stopping the previous tween first keeps two coroutines from moving the panel at
			// once; the new one starts from wherever the panel currently is.
			if (twnHoverAnimation != null)
			{
				Game.Coroutines.StopCoroutine(twnHoverAnimation);
			}

			twnHoverAnimation = Game.Coroutines.StartCoroutine(ToogleHoverAnimation(animationDurationTime,
				on ? rtNameVisible.localPosition : rtNameHidden.localPosition, rtNamePanel.gameObject));
		}

		#endregion


		#region private

		/// <summary>
		/// Waits one frame, then lerps from the current position using unscaled time, so a paused
		/// time scale does not freeze it.
		/// </summary>
		private IEnumerator ToogleHoverAnimation(float time, Vector3 wantedPosition, GameObject gO)
		{
			yield return null;

			Vector3 startPos = gO.transform.localPosition;
			float timePassed = 0f;

			while (gO.transform.localPosition != wantedPosition)
			{
				timePassed += Time.unscaledDeltaTime;
				// Example: time 0.2 with 0.05 s frames gives fractions 0.25, 0.5, 0.75 and 1; the
				// clamp makes the last step land exactly on the target, which ends the loop.
				timePassed = Mathf.Clamp(timePassed, 0f, time);

				gO.transform.localPosition = Vector3.Lerp(startPos, wantedPosition, timePassed / time);

				yield return null;
			}
		}

		#endregion

		#region Unity

		private IEnumerator Start()
		{
			// rtNamePanel.sizeDelta is read one frame after start; the panel then begins hidden,
			// one height down.
			yield return null;

			rtNameHidden.transform.localPosition = new Vector3(0f, -rtNamePanel.sizeDelta.y);
			rtNamePanel.localPosition = rtNameHidden.localPosition;

			// Unsubscribed again in OnDestroy.
			Localization.OnLanguageChange += OnChangeLanguage;
		}

		private void OnEnable()
		{
			// Each enable snaps the panel to hidden; a language change since the last enable also
			// triggers ResetNamePanel.
			rtNamePanel.localPosition = rtNameHidden.localPosition;

			if (languageChanged)
			{
				ResetNamePanel();
			}
		}

		private void OnDisable()
		{
			if (twnHoverAnimation != null)
			{
				Game.Coroutines.StopCoroutine(twnHoverAnimation);
			}
		}

		private void OnDestroy()
		{
			Localization.OnLanguageChange -= OnChangeLanguage;
		}

		#endregion


		#region Private

		private void OnChangeLanguage(string newLang)
		{
			languageChanged = true;
		}

		private void ResetNamePanel()
		{
			// Parks the panel two heights down, then on the next frame recomputes the hidden
			// anchor from the panel's current height and clears the flag.
			rtNamePanel.localPosition = new Vector3(0f, -rtNamePanel.sizeDelta.y * 2);

			Game.Coroutines.StartWaitForNextFrame(() =>
			{
				rtNameHidden.transform.localPosition = new Vector3(0f, -rtNamePanel.sizeDelta.y);
				rtNamePanel.localPosition = rtNameHidden.localPosition;
				languageChanged = false;
			});
		}

		#endregion

		/// <summary>
		/// Pairs a content ID with the objects shown only for recipes of that content.
		/// </summary>
		[System.Serializable]
		private class RecipeContentIDData
		{
			[SerializeField]
			private string contentID;

			[SerializeField]
			private List<GameObject> activeGameObjects;

			public string ContentID { get { return contentID; } }
			public List<GameObject> ActiveGameObjects { get { return activeGameObjects; } }

			public void SetActiveAll(bool state)
			{
				foreach(GameObject gameObject in activeGameObjects)
				{
					gameObject.SetActive(state);
				}
			}
		}
	}
}
