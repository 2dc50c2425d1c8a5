/*
 * Writes the given level number into the assigned Text label.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUILockedItem : MonoBehaviour
{
	public void SetLevel(int level)
	{
		txtLevelValue.text = level.ToString();
	}

	[SerializeField]
	private Text txtLevelValue;
}
