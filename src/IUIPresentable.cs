/*
 * Supplies a localization key for a name and an icon sprite for UI display.
 */
using UnityEngine;

public interface IUIPresentable
{
	string PresentationNameLocalizationKey { get; }

	Sprite PresentationIcon { get; }
}
