using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Token: 0x0200004E RID: 78
[ExecuteInEditMode]
public class GUIContentMover : MonoBehaviour
{
	// Token: 0x06000132 RID: 306 RVA: 0x0000CE34 File Offset: 0x0000B034
	public void InitFirstTime(List<GUIContentMover> neighbours, Transform tempParent, int count)
	{
		base.enabled = true;
		this.preEnabled = false;
		this.neighbours = neighbours;
		this.realParent = base.transform.parent;
		base.transform.SetParent(tempParent);
		// Each mover starts further left in proportion to count, 0.1 world units per step, so they
		// arrive in turn.
		base.transform.Translate(-this.right * (1f + 0.1f * (float)count), Space.World);
	}

	// Token: 0x06000133 RID: 307 RVA: 0x0000CEA2 File Offset: 0x0000B0A2
	public void InitNextTime(Transform tempParent)
	{
		this.realParent = base.transform.parent;
		base.transform.SetParent(tempParent);
		this.updated = false;
	}

	// Token: 0x06000134 RID: 308 RVA: 0x0000CEC7 File Offset: 0x0000B0C7
	public void InitNextTime(Transform tempParent, Transform realParent)
	{
		this.realParent = realParent;
		base.transform.SetParent(tempParent);
		this.updated = false;
	}

	// Token: 0x06000135 RID: 309 RVA: 0x0000CEE2 File Offset: 0x0000B0E2
	public void PreEnable()
	{
		this.preEnabled = true;
	}

	// Token: 0x06000136 RID: 310 RVA: 0x0000CEEB File Offset: 0x0000B0EB
	public void Enable()
	{
		base.enabled = true;
		this.preEnabled = false;
	}

	// Token: 0x06000137 RID: 311 RVA: 0x0000CEFC File Offset: 0x0000B0FC
	private void Update()
	{
		this.updated = true;
		base.transform.Translate(this.right * Time.deltaTime * this.speedFactor, Space.World);
		// If the parent is gone the component removes itself instead of moving with no target.
		if (this.realParent == null)
		{
			UnityEngine.Object.Destroy(this);
			return;
		}
		// The move ends once the mover is within 0.01 local units of the parent's x position.
		if (base.transform.localPosition.x >= this.realParent.transform.localPosition.x - 0.01f)
		{
			this.EndMove();
		}
		if (!this.startedPushing && this.neighbours != null && this.neighbours.Count > 0)
		{
			if (this.neighbours[this.neighbours.Count - 1] == null)
			{
				return;
			}
			// Neighbours are woken once this mover comes within 0.33 world units of the last one
			// in the list.
			if (Vector3.Distance(base.transform.position, this.neighbours[this.neighbours.Count - 1].transform.position) < 0.33f)
			{
				List<GUIContentMover> list = this.neighbours;
				for (int i = 0; i < list.Count; i++)
				{
					GUIContentMover guicontentMover = list[i];
					// Movers that have already ticked are skipped, and the list is cleared so this
					// happens only once.
					if (!guicontentMover.updated && !LanleTix.Extensions.IsNull(guicontentMover))
					{
						guicontentMover.Enable();
					}
				}
				this.startedPushing = true;
				this.neighbours.Clear();
			}
		}
	}

	// Token: 0x06000138 RID: 312 RVA: 0x0000D050 File Offset: 0x0000B250
	public void EndMove()
	{
		base.transform.SetParent(this.realParent);
		base.transform.position = this.realParent.position;
		// Resets all flags and disables the component, so a new Init call is needed before it
		// moves again.
		base.enabled = this.preEnabled = this.startedPushing = false;
	}

	// Token: 0x0400024A RID: 586
	private Vector3 right = Vector3.right;

	// Token: 0x0400024B RID: 587
	[SerializeField]
	private float speedFactor = 1f;

	// Token: 0x0400024C RID: 588
	private Vector3 realPosition;

	// Token: 0x0400024D RID: 589
	public Transform realParent;

	// Token: 0x0400024E RID: 590
	public bool startedPushing;

	// Token: 0x0400024F RID: 591
	public bool preEnabled;

	// Token: 0x04000250 RID: 592
	public bool updated;

	// Token: 0x04000251 RID: 593
	public bool endMove;

	// Token: 0x04000252 RID: 594
	private List<GUIContentMover> neighbours;
}
