using System.Collections.Generic;

namespace Baking.GameplayFlow
{
    /// <summary>
    /// Provider that currently has no hashtags to give.
    /// </summary>
    public class BakingDayHashtagsProvider : IBakingDayHashtagsProvider
    {
        // HashSet used just to announce the intention of not providing duplicates
        public List<string> GetAvailableHashtags()
        {
            // Always returns a new empty list.
            return new(new HashSet<string>());
        }
    }
}
