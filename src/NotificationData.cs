/*
 * One phone notification: its app, sprite, count, visibility and an untyped data payload.
 */
using Baking.GUI.PhoneUI;
using UnityEngine;

public struct NotificationData
{
	public MobileApp mobileApp;

	public Sprite sprite;

	public int count;

	public bool visible;

	public object data;
}
