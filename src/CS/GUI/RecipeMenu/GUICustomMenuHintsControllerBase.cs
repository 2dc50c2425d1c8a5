using LanleTix;
using UnityEngine;

namespace CS.GUI.RecipeMenu
{
    /// <summary>
    /// Keeps the element of a custom menu that has the focus and, each frame, lets it show its
    /// input hints with the menu's hint prefab under the menu's hint parent.
    /// </summary>
    public abstract class GUICustomMenuHintsControllerBase : TemporalSingleton<GUICustomMenuHintsControllerBase>
    {
        [SerializeField]
        protected GUIInputTutorial customPrefab;

        [SerializeField]
        protected GameObject customParent;

        protected IRecipeMenuHintsHandler target;

        protected virtual void Update()
        {
            DisplayTargetHint();
        }

        protected virtual void DisplayTargetHint()
        {
            target?.HandleGamepad(customPrefab, customParent);
        }

        public virtual void OnFocused(IRecipeMenuHintsHandler target)
        {
            this.target = target;
        }

        public virtual void OnFocusEnded(IRecipeMenuHintsHandler target)
        {
            if (this.target == target)
            {
                this.target = null;
            }
        }
    }
}
