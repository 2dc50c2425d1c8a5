/*
 * Cooking-school task finish condition: Check returns the added flag, which OnEnable resets to
 * false.
 */
using UnityEngine;

public class AwaitAddingRecipeToMenu : MonoBehaviour, CS.CookingSchool.ICookSchoolTaskFinishCondition
{
	[HideInInspector]
	public bool added;

	void OnEnable()
	{
		added = false;
	}

	public bool Check()
	{
		return added;
	}
}
