using UnityEngine;

// Token: 0x020000A2 RID: 162
public class GUIStar : MonoBehaviour
{
	// Token: 0x06000299 RID: 665 RVA: 0x000031D5 File Offset: 0x000013D5
	private void Start()
	{
	}

	// Token: 0x0600029A RID: 666 RVA: 0x000031D5 File Offset: 0x000013D5
	private void Update()
	{
	}

	// Token: 0x0600029B RID: 667 RVA: 0x00018D03 File Offset: 0x00016F03
	public void SetNope()
	{
		// Both objects off shows an empty star slot.
		fullStar.SetActive(false);
		halfStar.SetActive(false);
	}

	// Token: 0x0600029C RID: 668 RVA: 0x00018D16 File Offset: 0x00016F16
	public void SetHalf()
	{
		fullStar.SetActive(false);
		// Half and full are exclusive, so exactly one star object is active at most.
		halfStar.SetActive(true);
	}

	// Token: 0x0600029D RID: 669 RVA: 0x00018D29 File Offset: 0x00016F29
	public void SetFull()
	{
		fullStar.SetActive(true);
		halfStar.SetActive(false);
	}

	// Token: 0x04000508 RID: 1288
	[SerializeField]
	private GameObject halfStar;

	// Token: 0x04000509 RID: 1289
	[SerializeField]
	private GameObject fullStar;
}
