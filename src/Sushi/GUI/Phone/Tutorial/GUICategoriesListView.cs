/*
 * Binds the generic content panel to the tutorial app's two lists: one spawns category buttons
 * from category data, the other tutorial blocks from block data, each handing the data element to
 * its UI element.
 */
using CS.GUI;
using UnityEngine;

namespace Sushi.GUI.Phone.Tutorial
{
    [System.Serializable]
    public class CategoriesListPanel : UIContentPanel<GUIListView, GUICategoryButton, CategoryButtonData>
    {
        protected override void SetData(GUICategoryButton uiElement, CategoryButtonData dataElement)
        {
            uiElement.SetData(dataElement);
        }
    }

    [System.Serializable]
    public class TutorialsListPanel : UIContentPanel<GUIListView, GUITutorialBlock, TutorialBlockData>
    {
        protected override void SetData(GUITutorialBlock uiElement, TutorialBlockData dataElement)
        {
            uiElement.SetData(dataElement);
        }
    }
}
