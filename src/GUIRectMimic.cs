/*
 * Each frame, and once in Awake, copies another RectTransform's anchored position and its size
 * plus sizeOffset onto this one.
 */
using UnityEngine;

public class GUIRectMimic : MonoBehaviour
{
	public RectTransform sourceRect;

	public Vector2 sizeOffset;

	private void Awake()
	{
		Update();
	}

	private void Update()
	{
		((RectTransform)base.transform).anchoredPosition = sourceRect.anchoredPosition;
		((RectTransform)base.transform).sizeDelta = sourceRect.sizeDelta + sizeOffset;
	}
}
