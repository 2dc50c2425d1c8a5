/*
 * Builds the tutorials list: one header per tutorial category, followed by an entry per tutorial.
 * Both come from the baking tutorial configuration and are checked against the player's completion
 * data. Each rebuild destroys the previous headers, then walks the categories in configured order.
 * With showNotUnlockedAsHidden off, only categories with a completed tutorial and only completed
 * tutorials appear. With it on, every tutorial appears and incomplete ones show as locked entries.
 * Entries carry the tutorial ID used to select them later.
 */
using System.Collections.Generic;
using Baking;
using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI
{
	public class UIBakingTutorialListCategoryHeader : MonoBehaviour
	{
		[SerializeField] private AutoLocalizedText nameLabel = null;
		
		public void Present(string labelLocalizationKey)
		{
			if (nameLabel != null)
			{
				nameLabel.text = labelLocalizationKey;
			}
		}
	}
	
	/// <summary>
	/// A tutorial entry: completed ones show their header key and are clickable, others show "?"
	/// and cannot be clicked.
	/// </summary>
	public class UIBakingTutorialListElement : UIListElement
	{
		[SerializeField] private AutoLocalizedText nameLabel = null;
		[SerializeField] private Button button = null;
		[SerializeField] private Animator buttonAnimator = null;
		[SerializeField] private GameObject unreadIcon = null;
		
		public string TutorialID { get; private set;}
		
		public override void SetSelectedState(bool selected)
		{
			base.SetSelectedState(selected);
			if (selected)
			{
				buttonAnimator?.Play("Selected");
			}
			else
			{
				buttonAnimator?.Play("Deselected");
			}
		}
		
		public void SetUnreadIconState(bool active)
		{
			unreadIcon?.gameObject?.SetActive(active);
		}
		
		public void SetData(string tutorialID, string labelLocalizationKey, bool isTutorialCompleted)
		{
			TutorialID = tutorialID;
			
			if (nameLabel != null)
			{
				nameLabel.text = isTutorialCompleted ? labelLocalizationKey : "?";
			}

			if (button != null)
			{
				button.interactable = isTutorialCompleted;
			}
		}
	}
	
	public class UIBakingTutorialsElementsList : UIElementsList<UIBakingTutorialListElement>
	{
		[SerializeField] private UIBakingTutorialListCategoryHeader categoryHeaderTemplate = null;
		/// <summary>
		/// When true, incomplete tutorials and categories without completed tutorials are still
		/// listed, as locked "?" entries.
		/// </summary>
		[SerializeField] private bool showNotUnlockedAsHidden = false;
		private List<UIBakingTutorialListCategoryHeader> CreatedHeaders { get; set; } = new List<UIBakingTutorialListCategoryHeader>();
        public void SetSelectedElement(string tutorialID)
		{
			// Does not stop at the first match, so every element with this ID is passed to
			// SelectElement in turn.
			foreach (UIBakingTutorialListElement element in ListElementsRead)
			{
				if (element.TutorialID == tutorialID)
				{
					SelectElement(element);
				}
			}
		}

		protected override void CreateElements()
		{
			base.CreateElements();
			CreatedHeaders.ForEach(element => Destroy(element.gameObject));
			CreatedHeaders.Clear();
			
			var allCategoriesIDs = Game.Configurations.Baking.Tutorial.CategoryIDsRead;
			foreach (string categoryID in allCategoriesIDs)
			{
				CreateCategoryElements(categoryID);
			}
		}

		private void CreateCategoryElements(string categoryID)
		{
			BakingTutorialCategoryConfigurationData categoryData = Game.Configurations.Baking.Tutorial.FindTutorialCategoryData(categoryID);
			
			// Read as: data missing, or (nothing completed and locked entries hidden), because &&
			// binds tighter than ||.
			if (categoryData == null || !Game.Services.GetService<BakingService>().Data.BakingTutorialData.HasAnyCompletedTutorialForCategory(categoryID) && !showNotUnlockedAsHidden)
			{
				return;
			}
			
			CreateCategoryHeader(categoryData);
			
			foreach (var tutorialData in categoryData.BakingTutorialConfigurationDataCollection)
			{
				CreateCategoryTutorialElement(tutorialData);
			}
		}

		private void CreateCategoryHeader(BakingTutorialCategoryConfigurationData categoryData)
		{
			UIBakingTutorialListCategoryHeader headerInstance = Instantiate(categoryHeaderTemplate, SpawnParent);
			// Puts the header after the children already under SpawnParent, such as the previous
			// category's entries.
			headerInstance.transform.SetAsLastSibling();
			headerInstance.Present(categoryData.NameLocalizationKey);
			
			CreatedHeaders.Add(headerInstance);
		}

		private void CreateCategoryTutorialElement(BakingTutorialConfigurationData tutorialData)
		{
			var tutorialService = Game.Services.GetService<BakingService>();
			bool isTutorialCompleted = tutorialService.Data.BakingTutorialData.IsTutorialCompleted(tutorialData.ID);
			
			if (!isTutorialCompleted && !showNotUnlockedAsHidden)
			{
				return;
			}
			
			UIBakingTutorialListElement elementInstance = CreateElementInstance();
			elementInstance.SetData(tutorialData.ID, tutorialData.HeaderLocalizationKey, isTutorialCompleted);
			// Only completed tutorials can show the unread icon.
			elementInstance.SetUnreadIconState(isTutorialCompleted && ShouldShowUnreadIconForTutorial(tutorialData.ID));
		}
		
		/// <summary>
		/// True only when saved data exists for the tutorial and it has not been marked as shown in
		/// the tutorials window.
		/// </summary>
		private bool ShouldShowUnreadIconForTutorial(string tutorialID)
		{
			var tutorialService = Game.Services.GetService<BakingService>();
			Baking.Data.BakingTutorialData tutorialData = tutorialService.Data.BakingTutorialData.FindDataForTutorial(tutorialID);
			if (tutorialData == null)
			{
				return false;
			}
			
			return !tutorialData.ShownInTutorialsWindow;
		}
 }
}
