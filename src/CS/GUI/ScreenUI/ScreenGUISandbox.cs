/*
 * Switches a sandbox window between a recipe list with filters and a details view for one recipe.
 * Show always returns to the list, and ShowDetails hides both the list and the filters. While
 * details are open the window refuses to hide, and a right click, if the player has that ability,
 * goes back to the list.
 */
using UnityEngine;

namespace CS.GUI.ScreenUI
{
    public class ScreenGUISandbox : ScreenGUIWindowBase
    {
        [SerializeField] private ScreenGUISandboxRecipeStarter listView = null;
        [SerializeField] private ScreenGUISandboxDetailsView detailsView = null;
        [SerializeField] private GameObject filtersGameObject = null;

        public override bool CanHide => !detailsView.gameObject.activeInHierarchy;

        public override void Show()
        {
            base.Show();
            detailsView.Hide();
            filtersGameObject.SetActive(true);
            listView.Show();
        }

        public void ShowDetails(Recipe recipe)
        {
            detailsView.Show(recipe);
            filtersGameObject.SetActive(false);
            listView.Hide();
        }

        private void Update()
        {
            if (Player.Me.HasAbilityForSchool(PlayerActionAbility.RightClickNotebook)
                && Game.Input.RightClick.GetButtonDown())
            {
                if (detailsView.gameObject.activeSelf)
                {
                    Show();
                }
            }
        }
    }
}
