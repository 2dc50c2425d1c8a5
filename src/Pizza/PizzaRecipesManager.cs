/*
 * Tracks which dough and sauce recipe IDs the player knows, plus a subset that is known but not
 * yet usable. Each new unlock lands in that subset, and it is emptied on Initialize and on every
 * DayStarted, so recipes unlocked mid-day become usable the next day. Unlocking also unlocks the
 * recipe's ingredient products and can raise RecipeUnlocked. For saving, the nested pack points at
 * the manager's lists; on load it replays the unlocks through SetFromSave. Initialize must run
 * first, because it supplies allRecipes.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;


namespace Pizza
{
	public class PizzaRecipesManager : ISaveable
	{
		/// <summary>
		/// Duplicate-free lists of recipe IDs, since UnlockRecipe checks Contains before adding.
		/// </summary>
		private List<int> knownDoughRecpies = new List<int>();
		private List<int> knownSauceRecpies = new List<int>();
		
		// recipes which are known but cannot be used to create pizza
		private List<int> knownButNotUsableDoughRecpies = new List<int>();
		private List<int> knownButNotUsableSauceRecpies = new List<int>();

		/// <summary>
		/// Null until Initialize, so every lookup before it fails.
		/// </summary>
		private List<PizzaRecipeBase> allRecipes;

		public event Action<PizzaRecipeBase> RecipeUnlocked;
		
		/// <summary>
		/// A read-only wrapper over the same list, not a snapshot.
		/// </summary>
		public ReadOnlyCollection<PizzaRecipeBase> AllRecipes => this.allRecipes.AsReadOnly();
		
		
		public bool SaveInDefaultSave => false;
		
		public int SavePriority => 0;


		public void Initialize(List<PizzaRecipeBase> allRecipes)
		{
			Game.SaveLoadManager.RegisterToSave(this);
			this.allRecipes = allRecipes;

			// Order matters: the always-known recipes first land in the not-usable lists, and the
			// clear on the next line makes them usable at once.
			AddAlwaysKnownRecipes();
			this.ForceMakeRecipesUsable();

			Game.CurrentPizzaGameService.DayFlow.DayStarted += Me_DayStarted; ;
		}

		private void Me_DayStarted()
		{
			ForceMakeRecipesUsable();
		}

		public void Deinitialize()
		{
			Game.SaveLoadManager.UnregisterFromSave(this);
			this.knownDoughRecpies?.Clear();
			this.knownSauceRecpies?.Clear();

			// Checks for null before unsubscribing, since DayFlow may already be gone during
			// teardown.
			if (Game.CurrentPizzaGameService.DayFlow != null)
			{
				Game.CurrentPizzaGameService.DayFlow.DayStarted -= Me_DayStarted; ;
			}
		}


		public ISavePack SaveYourself()
		{
			PizzaRecipesManagerSave save = new PizzaRecipesManagerSave();

			// The pack stores references to the live lists, not copies, so it reflects the state
			// at the moment it is serialized.
			return save.Set(this);
		}

		
		public void AddAlwaysKnownRecipes()
		{
			// Passes false so that startup unlocks raise no RecipeUnlocked events.
			this.allRecipes.Where(r => r.AlwaysKnown).ToList().ForEach(r => this.UnlockRecipe(r, false));
		}

		
		public PizzaRecipeBase GetRecipe(PizzaRecipeType type, int id)
		{
			// Returns the first recipe with both a matching type and ID, or null; a null result
			// makes UnlockRecipe return false.
			return this.allRecipes.FirstOrDefault(r => r.RecipeType == type && r.ID == id);
		}

		
		public List<PizzaRecipeBase> GetRecipes(string category)
		{
			return this.allRecipes.Where(r => r.Categories.Contains(category)).ToList();
		}

		public bool UnlockRecipe(PizzaRecipeType type, int id, bool raiseEvent)
		{
			return this.UnlockRecipe(this.GetRecipe(type, id), raiseEvent);
		}

		/// <summary>
		/// Returns true only when the recipe is newly added; null, already-known recipes or other
		/// recipe types return false. A new ID goes into both the known and the not-usable lists.
		/// Example: unlocking dough 5 mid-day gives IsKnown true but IsKnownAndUsable false until
		/// the next DayStarted.
		/// </summary>
		public bool UnlockRecipe(PizzaRecipeBase recipe, bool raiseEvent)
		{
			if (recipe == null)
			{
				return false;
			}

			switch (recipe.RecipeType)
			{
				case PizzaRecipeType.DoughRecipe:
					if (!this.knownDoughRecpies.Contains(recipe.ID))
					{
						this.knownDoughRecpies.Add(recipe.ID);
						this.knownButNotUsableDoughRecpies.Add(recipe.ID);
						this.UnlockRecipeIngredients(recipe);

						if (raiseEvent)
						{
							this.RecipeUnlocked?.Invoke(recipe);
						}

						return true;
					}
					break;

				
				case PizzaRecipeType.SauceRecipe:
					if (!this.knownSauceRecpies.Contains(recipe.ID))
					{
						this.knownSauceRecpies.Add(recipe.ID);
						this.knownButNotUsableSauceRecpies.Add(recipe.ID);
						this.UnlockRecipeIngredients(recipe);

						if (raiseEvent)
						{
							this.RecipeUnlocked?.Invoke(recipe);
						}

						return true;
					}
					break;

			}

			return false;
		}

		
		public void ForceMakeRecipesUsable()
		{
			this.knownButNotUsableDoughRecpies.Clear();
			this.knownButNotUsableSauceRecpies.Clear();
		}

		
		private void UnlockRecipeIngredients(PizzaRecipeBase recipe)
		{
			// Only the product keys are used; the float amount of each ingredient is ignored here.
			foreach (KeyValuePair<int, float> kvp in recipe.GetIngredients())
			{
				ProductsManager.Me.UnlockProduct(kvp.Key, false);
			}
		}


		/// <summary>
		/// Returns the internal list itself, so a caller that changes it changes the manager's
		/// state and the saved data.
		/// </summary>
		public List<int> GetKnownDoughRecipes()
		{
			return this.knownDoughRecpies;
		}

		public List<int> GetKnownSauceRecipes()
		{
			return this.knownSauceRecpies;
		}

		
		public List<int> GetKnownAndUsableDoughRecipes()
		{
			// Builds a new list on each call; Except works as a set difference, so the result
			// holds no duplicates.
			return this.knownDoughRecpies.Except(this.knownButNotUsableDoughRecpies).ToList();
		}

		public List<int> GetKnownAndUsableSauceRecipes()
		{
			return this.knownSauceRecpies.Except(this.knownButNotUsableSauceRecpies).ToList();
		}


		public bool IsKnown(PizzaRecipeBase recipe)
		{
			if (recipe == null) return false;

			return this.IsKnown(recipe.RecipeType, recipe.ID);
		}

		public bool IsKnown(PizzaRecipeType type, int id)
		{
			switch (type)
			{
				case PizzaRecipeType.DoughRecipe:
					return this.knownDoughRecpies.Contains(id);

				case PizzaRecipeType.SauceRecipe:
					return this.knownSauceRecpies.Contains(id);
			}

			// not implemented or not existing recipe type
			return false;
		}

		
		public bool IsKnownAndUsable(PizzaRecipeBase recipe)
		{
			if (recipe == null) return false;

			return this.IsKnownAndUsable(recipe.RecipeType, recipe.ID);
		}

		/// <summary>
		/// Each call builds a new filtered list before searching it.
		/// </summary>
		public bool IsKnownAndUsable(PizzaRecipeType type, int id)
		{
			switch (type)
			{
				case PizzaRecipeType.DoughRecipe:
					return this.GetKnownAndUsableDoughRecipes().Contains(id);

				case PizzaRecipeType.SauceRecipe:
					return this.GetKnownAndUsableSauceRecipes().Contains(id);
			}

			// not implemented or not existing recipe type
			return false;
		}

		/// <summary>
		/// Replays every saved ID through UnlockRecipe, so IDs with no matching recipe are dropped
		/// and ingredients are unlocked again. The replay fills the not-usable lists, but the saved
		/// lists then replace them wholesale, so only the saved usability state survives.
		/// AddAlwaysKnownRecipes covers always-known recipes missing from the save.
		/// </summary>
		private void SetFromSave(List<int> knownDoughRecpies, List<int> knownSauceRecpies, List<int> knownButNotUsableDoughRecpies, List<int> knownButNotUsableSauceRecpies)
		{
			foreach (int id in knownDoughRecpies)
			{
				this.UnlockRecipe(PizzaRecipeType.DoughRecipe, id, false);
			}
			
			foreach (int id in knownSauceRecpies)
			{
				this.UnlockRecipe(PizzaRecipeType.SauceRecipe, id, false);
			}

			this.AddAlwaysKnownRecipes();

			this.knownButNotUsableDoughRecpies = knownButNotUsableDoughRecpies;
			this.knownButNotUsableSauceRecpies = knownButNotUsableSauceRecpies;
		}


		
		public class PizzaRecipesManagerSave : ISavePack
		{
			public List<int> knownDoughRecpies = new List<int>();
			public List<int> knownSauceRecpies = new List<int>();
			
			// recipes which are known but cannot be used to create pizza
			public List<int> knownButNotUsableDoughRecpies = new List<int>();
			public List<int> knownButNotUsableSauceRecpies = new List<int>();


			public ISavePack Set(PizzaRecipesManager recipesManager)
			{
				this.knownDoughRecpies = recipesManager.knownDoughRecpies;
				this.knownSauceRecpies = recipesManager.knownSauceRecpies;
				this.knownButNotUsableDoughRecpies = recipesManager.knownButNotUsableDoughRecpies;
				this.knownButNotUsableSauceRecpies = recipesManager.knownButNotUsableSauceRecpies;

				return this;
			}


			public void AfterLoad()
			{
				// Without a PizzaService or its RecipesManager, the loaded data is ignored.
				if (!Game.Services.TryGetService<PizzaService>(out PizzaService pizzaService))
				{
					return;
				}

				pizzaService.RecipesManager?.SetFromSave(this.knownDoughRecpies, this.knownSauceRecpies, this.knownButNotUsableDoughRecpies, this.knownButNotUsableSauceRecpies);
			}

			public void BeforeSave()
			{
			}

			/// <summary>
			/// Sends no binary payload: it returns false with a null array.
			/// </summary>
			public bool BinaryData(out int id, out byte[] data)
			{
				id = int.MinValue;

				data = null;
				return false;
			}
			
			
			public void DeserializeBinary(Dictionary<int, byte[]> data)
			{
			}



		}
	}
}
