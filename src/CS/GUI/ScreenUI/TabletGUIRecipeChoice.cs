/*
 * Lists the current recipes as buttons on the tablet and sends the chosen one to
 * TabletGUI.ChooseRecipe. Show rebuilds the whole list from RecipesManager.currentRecipes. Update
 * rebuilds it again whenever that collection's count differs from the count last shown. A fake
 * canvas pointer follows the mouse each frame for the list's raycaster, and the content size
 * fitter runs for only one second after each rebuild before its size is frozen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI.ScreenUI
{
    public class TabletGUIRecipeChoice : MonoBehaviour
    {
        /// <summary>
        /// Assigned by TabletGUI in its Awake.
        /// </summary>
        [HideInInspector]public TabletGUI parent;
        [SerializeField] private TabletGUIRecipeChoiceButton buttonTemplate;
        [SerializeField] private Transform gridParent;
        [SerializeField] private Scrollbar scrollbar;

        [SerializeField] private GraphicRaycaster raycaster;
        private FakeCanvasPointer pointer;


        private List<TabletGUIRecipeChoiceButton> spawnedButtons = new List<TabletGUIRecipeChoiceButton>();

        [SerializeField] ContentSizeFitter contentFitter;
        bool ContentFitterActive
        {
            get => contentFitter.enabled;
            set
            {
                // Returning on an unchanged value keeps repeated enables from scheduling more than
                // one freeze.
                if (contentFitter.enabled == value)
                    return;
                contentFitter.enabled = value;
                if (contentFitter.enabled)
                {
                    // One second later the fitter is switched off and its last size is kept.
                    Game.Coroutines.StartWaitForSeconds(SaveAndDisableContentFitter, 1f);
                }
            }
        }

        void Awake()
        {
            pointer = new FakeCanvasPointer(raycaster);
        }

        /// <summary>
        /// Count of recipes at the last Show; only a change in this count triggers a rebuild.
        /// </summary>
        private int CurrentRecipes;
        private void Update()
        {
            pointer.Update(Input.mousePosition);

            //gracz może przefiltrować mniej dań i musi zostać aktualizacja listy wyboru zamówień
            if (CurrentRecipes != LanleTix.TemporalSingleton<RecipesManager>.Me.currentRecipes.Count) Show();
        }

        private void OnDisable()
        {
            pointer?.OnDisable();
        }

        public void Show()
        {
            Clear();

            gameObject.SetActive(true);
            foreach(Recipe r in LanleTix.TemporalSingleton<RecipesManager>.Me.currentRecipes)
            {
                Recipe rr = r;
                TabletGUIRecipeChoiceButton b = Instantiate(buttonTemplate, gridParent);
                b.SetData(rr);
                // Each button's action is bound to its own recipe copy.
                b.Action = () => Assign(rr);
                spawnedButtons.Add(b);
            }
            
            ContentFitterActive = true;

            CurrentRecipes = LanleTix.TemporalSingleton<RecipesManager>.Me.currentRecipes.Count;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            Clear();
        }

        private void Clear()
        {
            foreach (TabletGUIRecipeChoiceButton b in spawnedButtons) Destroy(b.gameObject);
            spawnedButtons.Clear();
        }

        public void Assign(Recipe selectedRecipe)
        {
            // Same guard as TabletGUI.ShowRecipeChoice: with no container, the tablet and the
            // checkout are exited.
            if (CheckoutStand.Me.currentContainer == null)
            {
                CheckoutStand.Me.Tablet.Exit();
                CheckoutStand.Me.ExitCheckout(false);
                return;
            }

            // A null recipe is ignored; otherwise the list hides itself before TabletGUI handles
            // the pick.
            if (selectedRecipe != null)
            {
                gameObject.SetActive(false);
                parent.ChooseRecipe(selectedRecipe);
            }
        }

        private void SaveAndDisableContentFitter()
        {
            // The size is read while the fitter is still on and written back after disabling it,
            // so the layout keeps the fitted size.
            Vector2 size = contentFitter.transform.GetComponent<RectTransform>().sizeDelta;
            ContentFitterActive = false;
            contentFitter.transform.GetComponent<RectTransform>().sizeDelta = size;
        }
    }
}
