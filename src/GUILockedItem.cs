using UnityEngine;
using UnityEngine.UI;

// Token: 0x0200006E RID: 110
public class GUILockedItem : MonoBehaviour
{
	// Token: 0x06000205 RID: 517 RVA: 0x00013FEB File Offset: 0x000121EB
	public void SetLevel(int level)
	{
		// Shows the level number as plain digits with no prefix or formatting.
		txtLevelValue.text = level.ToString();
	}

	// Token: 0x040002DD RID: 733
	[SerializeField]
	private Text txtLevelValue;
}
