/*
 * A category button in the tutorial list that keeps its category data, shows the category's
 * localized name, and on click passes itself to the callback carried in that data. A click does
 * not change selection. Selection is set from outside through SetSelected, which swaps the button
 * preset and the font and then reloads the text.
 */
using System;
using System.Collections.Generic;
using CS.GUI;
using Sushi.Tutorial;
using UnityEngine;
using UnityEngine.UI;

namespace Sushi.GUI.Phone.Tutorial
{
    [AddComponentMenu("Sushi Tutorial App Category Button")]
    public class GUICategoryButton : MonoBehaviour
    {
        public int Id => Data.CategoryId;
        public CategoryButtonData Data { get; private set; }
        public bool IsSelected { get; private set; }

        [SerializeField] private ExtendableButton button;
        [SerializeField] private AutoLocalizedTextMeshProUGUI text;
        [SerializeField] private FontType normalFont;
        [SerializeField] private FontType selectedFont;
        
        private void Awake()
        {
            button.onClick.AddListener(OnClicked);
        }

        public void OnClicked()
        {
            // Data is a struct, so before SetData the callback is null and a click does nothing.
            Data.OnCategoryButtonClicked?.Invoke(this);
        }

        public void SetData(CategoryButtonData dataElement)
        {
            Data = dataElement;
            // The text receives a localization id from the category id, not a finished string.
            text.text = TutorialCategory.GetLocId(Data.CategoryId);
        }

        public void SetSelected(bool value)
        {
            IsSelected = value;
            // Preset 1 is the selected look and 0 the normal one. The second argument is true only
            // while the button is inactive in the hierarchy.
            button.SetPreset(value ? 1 : 0, !gameObject.activeInHierarchy);
            text.GlobalFontType = value ? selectedFont : normalFont;
            text.Reload();
        }
    }
    
    /// <summary>
    /// One instance per category, built by GUIListView. All instances share the same click
    /// callback, and TutorialGridsController reads Tutorials from it to create blocks.
    /// </summary>
    public struct CategoryButtonData
    {
        public int CategoryId { get; }
        public IReadOnlyList<TutorialConfiguration> Tutorials { get; }
        public Action<GUICategoryButton> OnCategoryButtonClicked { get; }

        public CategoryButtonData(int categoryId, IReadOnlyList<TutorialConfiguration> tutorials, Action<GUICategoryButton> onCategoryButtonClicked)
        {
            CategoryId = categoryId;
            Tutorials = tutorials;
            OnCategoryButtonClicked = onCategoryButtonClicked;
        }
    }
}
