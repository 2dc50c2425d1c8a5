/*
 * Gives singleton access to the baking tutorials UI component assigned in the scene.
 */
using UnityEngine;
using LanleTix;

namespace Baking
{
    public class BakingUI : TemporalSingleton<BakingUI>
    {
        [SerializeField] private UIBakingTutorials bakingTutorials = null;

        public UIBakingTutorials BakingTutorials { get { return bakingTutorials; } }
    }
}
