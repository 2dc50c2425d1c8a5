/*
 * Social reaction kinds, Like through Angry, valued zero to five.
 */
namespace Baking
{
	using UnityEngine;

	public enum SocialReactionType
	{
		Like,
		Wow,
		Haha,
		Heart,
		Sad,
		Angry
	}
}
