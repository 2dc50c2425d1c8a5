using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CS.GUI
{
	/// <summary>
	/// The leaderboards screen of the game modes window: shown with a back callback, and Cancel
	/// goes back through it (GUISingleInitWindow). It lists a recipe tile per recipe with a
	/// leaderboard, with the scores fetched from its board; a tile's play starts the leaderboards
	/// run on that recipe.
	/// </summary>
	public class GUILeaderboards : GUISingleInitWindow
	{
		private const string LEADERBOARDS_KITCHEN_ID = "LeaderboardsKitchen";

		[SerializeField] private GUISuperhotElement elementPrefab;
		[SerializeField] private RectTransform contentParent;

		private List<GUISuperhotElement> spawnedElements = new List<GUISuperhotElement>();

		private RecipeLeaderboardDataFetcher leaderboardDataFetcher = new RecipeLeaderboardDataFetcher();

		public override void Show(Action onBack = null, Action onHide = null)
		{
			base.Show(onBack, onHide);
			leaderboardDataFetcher.FetchRecipesLeaderBoardData(spawnedElements.Select(element => element.Recipe.ID).ToList(), FillFetchedData);
		}

		public override void Hide()
		{
			base.Hide();
			leaderboardDataFetcher.DiscardCurrentRequests();
		}

		protected override void InitView()
		{
			base.InitView();
			// The recipes of the content that GameManager.StartLeaderboards loads.
			List<Recipe> recipes = Game.Configurations.Common.Recipes.GetRecipesByContentID(new List<string> { "base", "pelnelor" });
			foreach (Recipe recipe in recipes.Where(r => r.HasLeaderboard))
			{
				GUISuperhotElement element = Instantiate(elementPrefab, contentParent);
				element.Init(recipe, 0, 0, 0);
				// The tile's own play starts the Superhot mode; here it starts the leaderboards run.
				element.btnPlay.onClick.RemoveAllListeners();
				element.btnPlay.onClick.AddListener(() => Play(recipe));
				spawnedElements.Add(element);
			}
		}

		private void FillFetchedData(RecipeLeaderboardData recipeLeaderboardData)
		{
			spawnedElements.FirstOrDefault(element => element.Recipe.ID == recipeLeaderboardData.recipeID)?.SetFetchedData(recipeLeaderboardData);
		}

		private void Play(Recipe recipe)
		{
			Hide();
			GameManager.Me.StartLeaderboards(LEADERBOARDS_KITCHEN_ID, recipe);
		}
	}
}
