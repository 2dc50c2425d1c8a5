/*
 * Unlocks one recipe, taken from a template ID or given directly, when Update runs. The
 * parameterless constructor sets neither recipe nor initialized.
 */
using UnityEngine;

public class UnlockRecipe : BaseCsimEventAction
{
	private Recipe recipe;

	public UnlockRecipe() { }

	public UnlockRecipe(int givenID)
	{
		recipe = LanleTix.TemporalSingleton<RecipesManager>.Me.GetRecipeTemplate(givenID);
		initialized = true;
	}

	public UnlockRecipe(Recipe givenID)
	{
		recipe = givenID;
		initialized = true;
	}

	public override void EndAction()
	{
		LanleTix.TemporalSingleton<RecipesManager>.Me.UnlockRecipe(recipe, false, true, true);
		base.IsFinished = true;
	}

	public override void Update(float pTime)
	{
		if (!initialized)
		{
			return;
		}
		EndAction();
	}
}
