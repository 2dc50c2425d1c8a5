/*
 * Supplies the list of hashtags available for a baking day.
 */
namespace Baking.GameplayFlow
{
	using System.Collections.Generic;

	public interface IBakingDayHashtagsProvider
	{
		List<string> GetAvailableHashtags();
	}
}
