/*
 * Reports its hashtags as a map from tag text to a float value.
 */
namespace Baking
{
	using System.Collections.Generic;

	public interface IBakingHashtagOwner
	{
		Dictionary<string, float> GetHashtags();
	}
}
