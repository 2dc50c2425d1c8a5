/*
 * A window that lists every recipe returned by RecipesManager.GetRecipes as buttons; clicking one
 * asks RecipesManager to start that recipe. Show clears and respawns all buttons, and Hide clears
 * them. As in the tablet recipe list, the content size fitter runs for one second after each
 * rebuild before its size is frozen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI.ScreenUI
{
    public class TabletGUIStartRecipe : ScreenGUIWindowBase
    {
        [HideInInspector] public TabletGUI parent;
        [SerializeField] private TabletGUIRecipeChoiceButton buttonTemplate;
        [SerializeField] private Transform gridParent;
        [SerializeField] private Scrollbar scrollbar;

        [SerializeField] private FakeCanvasPointer pointer;

        private List<TabletGUIRecipeChoiceButton> spawnedButtons = new List<TabletGUIRecipeChoiceButton>();

        [SerializeField] ContentSizeFitter contentFitter;
        bool ContentFitterActive
        {
            get => contentFitter.enabled;
            set
            {
                if (contentFitter.enabled == value)
                    return;
                contentFitter.enabled = value;
                if (contentFitter.enabled)
                {
                    Game.Coroutines.StartWaitForSeconds(SaveAndDisableContentFitter, 1f);
                }
            }
        }

        public override void Show()
        {
            base.Show();
            // Old buttons are destroyed before new ones are spawned, so Show can be called
            // repeatedly without duplicates.
            Clear();

            gameObject.SetActive(true);
            foreach (Recipe r in LanleTix.TemporalSingleton<RecipesManager>.Me.GetRecipes())
            {
                Recipe rr = r;
                TabletGUIRecipeChoiceButton b = Instantiate(buttonTemplate, gridParent);
                b.SetData(rr);
                // Each button's action is bound to its own recipe.
                b.Action = () => Assign(rr);
                spawnedButtons.Add(b);
            }

            ContentFitterActive = true;
        }

        public override void Hide()
        {
            base.Hide();
            Clear();
        }

        private void Clear()
        {
            foreach (TabletGUIRecipeChoiceButton b in spawnedButtons) Destroy(b.gameObject);
            spawnedButtons.Clear();
        }

        public void Assign(Recipe selectedRecipe)
        {
            // A null recipe is ignored, and the window stays open after a recipe starts.
            if (selectedRecipe != null)
            {
                LanleTix.TemporalSingleton<RecipesManager>.Me.StartRecipe(selectedRecipe);
            }
        }

        private void SaveAndDisableContentFitter()
        {
            // The size is captured before the fitter is disabled and restored afterwards, so the
            // list keeps its fitted height.
            Vector2 size = contentFitter.transform.GetComponent<RectTransform>().sizeDelta;
            ContentFitterActive = false;
            contentFitter.transform.GetComponent<RectTransform>().sizeDelta = size;
        }
    }
}
