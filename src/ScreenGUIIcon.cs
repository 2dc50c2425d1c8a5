/*
 * Icon with a button, image and truncated caption that runs Action when clicked.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ScreenGUIIcon : MonoBehaviour
{
	[SerializeField]
	private Button _button;

	[SerializeField]
	private Image _image;

	[SerializeField]
	private Text _text;

	public string Label
	{
		get
		{
			return _text.text;
		}
		set
		{
            // Labels over 20 characters become the first 20 plus "...", so 25 characters show as
            // 23, and the getter returns that shortened text.
            if (value.Length > 20)
            {
                _text.text = value.Substring(0, 20) + "...";
            }
            else
            {
                _text.text = value;
            }
		}
	}

	public Sprite Sprite
	{
		get
		{
			return _image.sprite;
		}
		set
		{
			_image.sprite = value;
		}
	}

	public Button Button
	{
		get
		{
			return _button;
		}
	}

	public UnityEngine.Events.UnityAction Action;

	private void Start()
	{
		// Action is read on each click, so it may be set after Start, and a null Action does
		// nothing.
		Button.onClick.AddListener(delegate
		{
			if (Action != null)
			{
				this.Action();
			}
		});
	}

	private void Update()
	{
		
	}
}
