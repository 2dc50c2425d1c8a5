/*
 * One card of the superhot recipe grid. It shows the recipe's picture, name key and three scores,
 * plus a loading icon while scores are fetched and a highlight frame. Pointer enter and UI
 * selection both highlight the card and call the onSelected callback given to Init; pointer exit
 * and deselection remove the highlight. The play button hides the superhot window and starts
 * superhot mode with this card's recipe.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using CS;

namespace CS.GUI
{
    public class GUISuperhotElement : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        [SerializeField] private GameObject loadingDataIcon;
        [SerializeField] private Image backgroundImage;
        [SerializeField] private Image imgRecipe;
        [SerializeField] private AutoLocalizedText txtRecipeName;
        [SerializeField] private AutoLocalizedText txtGlobalScore;
        [SerializeField] private AutoLocalizedText txtLocalScore;
        [SerializeField] private AutoLocalizedText txtPersonalScore;
        [SerializeField] private Selectable selectable;
        public Button btnPlay;
        public Button btnNativeLeaderboards;
        [SerializeField] private GameObject highlightFrame;

        public Recipe Recipe { get; private set; }
        public bool IsSelected { get; private set; }

        private int globalScore;
        private int localScore;
        private int personalScore;

        private Action onSelected;

        public void Init(Recipe r, int globalScore, int localScore, int personalScore, Action onSelected = null, Action onNativeClicked = null)
        {
            // Without a native-leaderboard callback the button is hidden; otherwise a click first
            // clears the UI selection, then runs the callback.
            if (onNativeClicked == null)
            {
                btnNativeLeaderboards.gameObject.SetActive(false);
            }
            else
            {
                btnNativeLeaderboards.onClick.AddListener(() => {
                    EventSystem.current.SetSelectedGameObject(null);
                    onNativeClicked();
                });
            }

            Recipe = r;
            SetFetchedData(globalScore, localScore, personalScore, true);
            this.onSelected = onSelected;
            SetData();
        }

        public void SetBackground(Sprite backgroundSprite)
        {
            backgroundImage.sprite = backgroundSprite;
        }

        public void SetFetchedData(RecipeLeaderboardData data)
        {
            SetFetchedData(data.topGlobalScore, data.topLocalScore, data.userScore);
        }

        public void SetFetchInProcess(bool value = true)
        {
            loadingDataIcon.SetActive(value);
        }

        public void SetFetchedData(int globalScore, int localScore, int personalScore, bool isInit = false)
        {
            // Only a fetched result hides the loading icon; the call from Init leaves the icon as
            // it is.
            if (!isInit)
            {
                loadingDataIcon.SetActive(false);
            }
            this.globalScore = globalScore;
            this.localScore = localScore;
            this.personalScore = personalScore;
            RefreshTexts();
        }

        private void RefreshTexts()
        {
            // A score of 0 is shown as a dash, as are the zeros every card starts with.
            txtGlobalScore.text = globalScore != 0 ? globalScore.ToString() : "-";
            txtLocalScore.text = localScore != 0 ? localScore.ToString() : "-";
            txtPersonalScore.text = personalScore != 0 ? personalScore.ToString() : "-";
        }

        public void Highlight(bool highlight = true)
        {
            // onSelected runs only when highlighting, and that is how GUISuperhot learns its
            // SelectedElement; removing the highlight leaves SelectedElement unchanged.
            if (highlight)
            {
                onSelected?.Invoke();
            }

            highlightFrame.SetActive(highlight);
            IsSelected = highlight;
        }

        private void SetData()
        {
            imgRecipe.sprite = Recipe.image;
            // The name text receives a localization key built from the recipe ID.
            txtRecipeName.text = "recipe_" + Recipe.ID;
            RefreshTexts();
            // Old play listeners are removed first, so calling Init again still leaves a single
            // Play listener.
            btnPlay.onClick.RemoveAllListeners();
            btnPlay.onClick.AddListener(Play);
        }

        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
            Highlight();
        }

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            Highlight(false);
        }

        private void Play()
        {
            GUIMenu.Me.GameModesUI.SuperhotUI.Hide();
            string levelName = "SuperhotKitchen";
            GameManager.Me.StartSuperhotMode(levelName, Recipe, true);
        }

        public void OnSelect(BaseEventData eventData)
        {
            Highlight();
        }

        public void OnDeselect(BaseEventData eventData)
        {
            Highlight(false);
        }
    }
}
