/*
 * Accepts the hover only when the hovered clickable is a ProgressDiploma, whatever its id.
 */
using Pizza;
using UnityEngine;

namespace CS.Quests
{
    public class CSQCHoverProgressDiploma : CSQCHoverObjectBase
    {
        protected override bool IsObjectCorrect(Clickable clickable)
        {
            return clickable is ProgressDiploma;
        }
    }
}
