using UnityEngine;
using UnityEngine.UI;

// Token: 0x02000049 RID: 73
public class GUIBasicButton : MonoBehaviour
{
	// Token: 0x17000008 RID: 8
	// (get) Token: 0x06000125 RID: 293 RVA: 0x0000CBA8 File Offset: 0x0000ADA8
	public Button Button
	{
		get
		{
			return _button;
		}
	}

	// Token: 0x17000009 RID: 9
	// (get) Token: 0x06000126 RID: 294 RVA: 0x0000CBB0 File Offset: 0x0000ADB0
	public Image Image
	{
		get
		{
			return _image;
		}
	}

	// Token: 0x1700000A RID: 10
	// (get) Token: 0x06000127 RID: 295 RVA: 0x0000CBB8 File Offset: 0x0000ADB8
	// (set) Token: 0x06000128 RID: 296 RVA: 0x0000CBCA File Offset: 0x0000ADCA
	public virtual string Label
	{
		get
		{
			return text.text;
		}
		set
		{
			text.text = value;
		}
	}

	// Token: 0x06000129 RID: 297 RVA: 0x0000CBD8 File Offset: 0x0000ADD8
	private void Start()
	{
		// The minimum height captured at Start is the base; Update adds half the button's width to
		// it.
		this.heightBase = this.layoutElement.minHeight;
		buttonRekt = Button.GetComponent<RectTransform>();
	}

	// Token: 0x0600012A RID: 298 RVA: 0x0000CBF1 File Offset: 0x0000ADF1
	private void Update()
	{
		// For example, a base of 200 and a button width of 100 give a minimum height of 250.
		this.layoutElement.minHeight = this.heightBase + buttonRekt.sizeDelta.x * 0.5f;
	}

	// Token: 0x0400023B RID: 571
	[SerializeField]
	private Button _button;

	// Token: 0x0400023C RID: 572
	[SerializeField]
	private Image _image;

	// Token: 0x0400023D RID: 573
	[SerializeField]
	private Text text;

	// Token: 0x0400023E RID: 574
	private float heightBase = 200f;

	// Token: 0x0400023F RID: 575
	[SerializeField]
	protected LayoutElement layoutElement;

	// Token: 0x04000240 RID: 576
	private RectTransform buttonRekt;
}
