/*
 * Exposes the button, image and label text. Start takes the layout element's minimum height as its
 * base height, replacing the 200 default. Every frame the minimum height is set to that base plus
 * half the button's sizeDelta.x; for example, base 200 with sizeDelta.x 80 gives 240.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIBasicButton : MonoBehaviour
{
	public Button Button
	{
		get
		{
			return _button;
		}
	}

	public Image Image
	{
		get
		{
			return _image;
		}
	}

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

	private void Start()
	{
		this.heightBase = this.layoutElement.minHeight;
		buttonRekt = Button.GetComponent<RectTransform>();
	}

	private void Update()
	{
		this.layoutElement.minHeight = this.heightBase + buttonRekt.sizeDelta.x * 0.5f;
	}

	[SerializeField]
	private Button _button;

	[SerializeField]
	private Image _image;

	[SerializeField]
	private Text text;

	private float heightBase = 200f;

	[SerializeField]
	protected LayoutElement layoutElement;

	private RectTransform buttonRekt;
}
