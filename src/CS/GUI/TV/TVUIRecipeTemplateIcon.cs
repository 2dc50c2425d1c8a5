/*
 * Drives one pinned-recipe icon on the TV order grid. SetData binds the recipe and the choice
 * menu, fills the localized name, picture and mask, and hands the pin-to-HUD icon its context.
 * Each frame, unless a generic window is open, HandleInput checks the shared TV cursor against a
 * cancel circle and then a button circle. It either unpins the recipe or reports the click to the
 * choice menu. Destroying the icon also destroys its content mover.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI.TV
{
	public class TVUIRecipeTemplateIcon : MonoBehaviour, ITVDisplayable
	{
		[SerializeField] private GUIContentMover contentMover;

		[HideInInspector] public Recipe recipe;
		[SerializeField] private Text name;
		[SerializeField] private Image image, background, mask;

		[Space(10)]
		[Header("Custom hover/click system")]
		[SerializeField] private RectTransform cancelRT;
		[SerializeField] private RectTransform cancelTop, cancelLeft, cancelTopForward;
		[SerializeField] private TVUIPinToHUDIcon pinToHUDIcon;

		//button
		[SerializeField] private RectTransform buttonRT;
		[SerializeField] private RectTransform buttonLeftSideRT;
		[SerializeField] private RectTransform buttonTopSideRT;
		[SerializeField] private RectTransform buttonTopForwardideRT;

		private TV.TVUIOrdersChoice choiceMenu;

		private TV.TVUI.SpritesBase spritesToUse;

		public void SetData(Recipe r, TV.TVUIOrdersChoice choiceMenu)
		{
			recipe = r;
			this.choiceMenu = choiceMenu;
			pinToHUDIcon.Inject(choiceMenu, recipe, false);
			spritesToUse = choiceMenu.TV.Sprites;
			(name as AutoLocalizedText).text = "recipe_" + recipe.ID;
			if (r.image)
			{
				image.sprite = r.image;
				image.enabled = true;
			}
			else
			{
				image.enabled = false;
			}

			SetMask(spritesToUse.standardMask);
			contentMover.realParent = transform;
		}

		public GUIContentMover GetContentMover()
		{
			return contentMover;
		}

		public Transform GetTransform()
		{
			return transform;
		}

		public Recipe GetRecipe()
		{
			return recipe;
		}

		private void SetBackground(Sprite s)
		{
			background.sprite = s;
		}

		private void SetMask(Sprite s)
		{
			mask.sprite = s;
		}

		private void Update()
		{
			if (GUIGenericWindow.AnyWindowActive) // Skip input handling when a window is active
				return;

			HandleInput();
		}

		private void HandleInput()
		{
			if (pinToHUDIcon.IsHovered)
				return;

			// The accept button is used with a joystick, the left click otherwise.
			InputButton btn = Game.Input.JoystickControl ? Game.Input.UIAccept : Game.Input.LeftClick;

			// The cancel area is tested first, so a press over both cancels rather than clicks.
			// Input is ignored while the pin-to-HUD icon is hovered.
			if (TVUIHelper.CursorInCircle(choiceMenu, cancelRT, cancelTop, cancelLeft, cancelTopForward) && btn.GetButtonDown(false))
			{
				CancelRecipe();
			}
			else if (CursorHoveringButton && btn.GetButtonDown(false))
			{
				Click();
			}
		}

		public void Click()
		{
			choiceMenu.ReactToClick(this);
		}

		private void OnDestroy()
		{
			// The content mover is destroyed explicitly, since SetData only sets its realParent
			// and does not parent it under this object.
			Destroy(contentMover.gameObject);
		}

		public void CancelRecipe()
		{
			// Removes the ID from the pinned list and the order from the TV.
			RecipesManager.Me.pinnedRecipeTemplates.Remove(recipe.ID);

			TVUI.RemoveOrder(recipe);
		}

		public bool CursorHoveringButton
		{
			get
			{
				// This is a circular hit test in the button's local space. The cursor counts as
				// over the button when its distance from the centre is less than the left-side
				// marker's distance. The cursor must also be active, and the camera's forward axis
				// must have a positive dot product with the top marker minus the top-forward
				// marker.
				Vector3 vectorFromCrossHairToCentre = buttonRT.InverseTransformPoint(choiceMenu.TV.cursorSprite.position);
				Vector3 vectorFromSideOfButton = buttonRT.InverseTransformPoint(buttonLeftSideRT.position);

				return choiceMenu.TV.cursorSprite.gameObject.activeInHierarchy
					&& Vector3.Dot(Camera.main.transform.forward,
						buttonTopSideRT.transform.position - buttonTopForwardideRT.transform.position) > 0 &&
					vectorFromCrossHairToCentre.magnitude < vectorFromSideOfButton.magnitude;
			}
		}
	}
}
