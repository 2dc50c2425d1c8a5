/*
 * Cooking-school task finish condition that passes once the serialized target object is itself
 * active (activeSelf ignores parent state).
 */
using UnityEngine;
using CS;

public class AwaitTargetObjectEnabled : MonoBehaviour, CS.CookingSchool.ICookSchoolTaskFinishCondition
{
	[SerializeField]
	private GameObject targetObject;

	public bool Check()
	{
		return targetObject.activeSelf;
	}
}
