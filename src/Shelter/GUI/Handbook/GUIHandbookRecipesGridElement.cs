/*
 * A single recipe cell in the handbook grid, bound to one data entry at a time through SetData,
 * which also keeps the entry's Owner back-link consistent. Locked recipes show a separate
 * presentation and get no hover fade and no pin buttons. Both pointer hover and UI select events
 * drive selection. While a cell is selected under joystick control, HandleUpdate turns the accept
 * and pin inputs into a details request and a pin toggle. Pin state follows the handbook's pin
 * events.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LanleTix;

namespace Shelter.GUI.Handbook
{
	public class GUIHandbookRecipesGridElement : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
	{
		[SerializeField] private CanvasGroup elementCanvasGroup;

		[SerializeField] private GameObject unlockedPresentation;
		[SerializeField] private GameObject lockedPresentation;
		
		[SerializeField] private CanvasGroup hoverCanvasGroup;
		[SerializeField] private float hoverAnimationSeconds;
		
		[SerializeField] private AutoLocalizedTextMeshProUGUI recipeNameLabel;
		[SerializeField] private AutoLocalizedTextMeshProUGUI recipeOriginLabel;
		[SerializeField] private TMPro.TMP_Text recipeRankLabel;
		[SerializeField] private TMPro.TextMeshProUGUI radiationLabel;
		[SerializeField] private Image recipeIconImage;

		[SerializeField] private Button detailsButton;
		[SerializeField] private Button pinButton;
		[SerializeField] private Button unpinButton;

		[SerializeField] private Selectable targetSelectable;

		[SerializeField] private Image backgroundImage;
		[SerializeField] private Sprite normalBackgroundSprite;
		[SerializeField] private Sprite pinnedBackgroundSprite;

		/// <summary>
		/// This is null while the widget holds no data, and IsUnlocked then reads false.
		/// </summary>
		public Recipe Recipe => Data?.Recipe;

		public Selectable Selectable => targetSelectable;

		public bool IsUnlocked => Data?.IsUnlocked ?? false;

		public bool IsSelected { get; private set; }
		
		public GUIHandbookRecipesGridElementData Data { get; set; }

		public event Action<GUIHandbookRecipesGridElement> DetailsClicked;
		public event Action DataSet;

		public void OnSelect(BaseEventData eventData)
		{
			SetSelected(true);
		}

		public void OnDeselect(BaseEventData eventData)
		{
			SetSelected(false);
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			SetSelected(true);
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			SetSelected(false);
		}

		public void SetSelected(bool selected)
		{
			IsSelected = selected;

			if (IsUnlocked)
			{
				// Only the hover overlay fades; a locked cell still records IsSelected but shows
				// no highlight.
				hoverCanvasGroup.DOFade(selected ? 1 : 0, hoverAnimationSeconds);
			}
		}
		
		public void SetPinned(bool pinned)
		{
			// The pin buttons belong to the unlocked state only, but the background sprite changes
			// either way.
			if (IsUnlocked)
			{
				pinButton.gameObject.SetActiveWithNullCheck(pinned == false);
				unpinButton.gameObject.SetActiveWithNullCheck(pinned);				
			}

			backgroundImage.sprite = pinned ? pinnedBackgroundSprite : normalBackgroundSprite;
		}

		public void SetData(GUIHandbookRecipesGridElementData data)
		{
			// The old entry's back-link is cleared only if it still points here, because
			// GetGridElement may already have moved that entry to another widget.
			if (Data != null && Data.Owner == this)
			{
				Data.Owner = null;
			}
			Data = data;
			// A null entry leaves the labels and presentation from the previous data in place.
			if (data == null)
			{
				return;
			}

			data.Owner = this;
			
			if (IsUnlocked)
			{
				// The label receives a key built from the recipe ID, not the displayed text.
				recipeNameLabel.text = "recipe_" + Recipe.ID;
				
				ShelterFaction faction = Game.CurrentShelterGameService.FactionsService.GetRecipeFactionSource(Recipe);
				recipeOriginLabel.text = faction?.GetNameLocalizationdId();
				
				radiationLabel.text = data.RecipeRadiation.ToString();
				// The rank is zero-based, so rank 0 is passed as 1; with no faction, the label is
				// left empty.
				recipeRankLabel.text = faction != null ? ShelterPresentationUtils.NumberToRoman(faction.Rank + 1) : string.Empty;
				recipeIconImage.sprite = Recipe.image; 
			}

			// Reapplying the pin state and clearing selection keeps a recycled widget from
			// carrying over the previous recipe's state.
			SetPinned(GUIHandbook.Me.PinnedRecipe == Recipe);
			SetSelected(false);
			
			unlockedPresentation.SetActiveWithNullCheck(IsUnlocked);
			lockedPresentation.SetActiveWithNullCheck(!IsUnlocked);

			DataSet?.Invoke();
		}
		
		protected virtual void Start()
		{
			detailsButton.onClick.AddListener(DetailsButtonOnClick);
			
			pinButton.onClick.AddListener(PinButtonOnClick);
			unpinButton.onClick.AddListener(UnpinButtonOnClick);

			// These subscriptions last for the widget's whole life, including while it is pooled,
			// so hidden widgets also react to pin changes.
			GUIHandbook.Me.RecipePinned += HandleOnRecipePinned;
			GUIHandbook.Me.RecipeUnpinned += RecipeUnpinned;
		}

		protected virtual void OnDestroy()
		{
			detailsButton.onClick.RemoveListener(DetailsButtonOnClick);
			
			pinButton.onClick.RemoveListener(PinButtonOnClick);
			unpinButton.onClick.RemoveListener(UnpinButtonOnClick);
			
			GUIHandbook.Me.RecipePinned -= HandleOnRecipePinned;
			GUIHandbook.Me.RecipeUnpinned -= RecipeUnpinned;
		}

		public void HandleUpdate()
		{
			// The grid calls this every frame, and this return limits input handling to the
			// selected cell in joystick mode.
			if (IsSelected == false || Game.Input.JoystickControl == false)
			{
				return;
			}

			if (Game.Input.ShelterHandbookAccept.GetButtonDown())
			{
				DetailsClicked?.Invoke(this);
			}

			if (Game.Input.ShelterHandbookPinRecipe.GetButtonDown())
			{
				// The pin input toggles: pressing it on the pinned recipe unpins it.
				if (GUIHandbook.Me.PinnedRecipe == Recipe)
				{
					UnpinButtonOnClick();
					return;
				}
				
				PinButtonOnClick();
			}
		}

		private void DetailsButtonOnClick()
		{
			DetailsClicked?.Invoke(this);
		}
		
		private void PinButtonOnClick()
		{
			GUIHandbook.Me.PinRecipe(Recipe);
		}
		
		private void UnpinButtonOnClick()
		{
			GUIHandbook.Me.UnpinRecipe();
		}
		
		private void HandleOnRecipePinned(Recipe pinnedRecipe)
		{
			SetPinned(Recipe == pinnedRecipe);
		}

		private void RecipeUnpinned()
		{
			SetPinned(false);
		}
		
		/// <summary>
		/// Only alpha changes, so the widget stays active, subscribed and in the layout.
		/// </summary>
		public void Hide()
		{
			elementCanvasGroup.alpha = 0;
		}

		public void Show()
		{
			elementCanvasGroup.alpha = 1;
		}
	}
}
