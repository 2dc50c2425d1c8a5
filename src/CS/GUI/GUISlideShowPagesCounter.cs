/*
 * Builds a row of page indicators. Init replaces any previous icons with one unselected and one
 * selected icon per page, numbered from 1 and initially hidden. Show then enables the selected
 * icon for the given page and the unselected icons for all the others.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI
{
    public class GUISlideShowPagesCounter : MonoBehaviour
    {
        [SerializeField] GameObject unselectedIcon;
        [SerializeField] GameObject selectedIcon;
        [SerializeField] RectTransform contentParent;

        List<GameObject> unselectedPages = new List<GameObject>();
        List<GameObject> selectedPages = new List<GameObject>();
        int pageCount;

        public void Init(int pageCount)
        {
            // Clearing first lets Init be called again with a different count without leaving old
            // icons behind.
            Clear();

            this.pageCount = pageCount;

            for (int i = 1; i <= pageCount; i++)
            {
                unselectedPages.Add(InstantiatePage(unselectedIcon, i));
                selectedPages.Add(InstantiatePage(selectedIcon, i));
            }
        }

        public void Show(int pageNumber)
        {
            for (int i = 0; i < pageCount; i++)
            {
                // pageNumber is 1-based: with three pages, Show(2) enables unselected icons 1 and
                // 3 and selected icon 2. A number outside 1..pageCount leaves every page
                // unselected.
                unselectedPages[i].SetActive(pageNumber != i + 1);
                selectedPages[i].SetActive(pageNumber == i + 1);
            }
        }

        void Clear()
        {
            foreach (var p in unselectedPages)
            {
                Destroy(p.gameObject);
            }

            foreach (var p in selectedPages)
            {
                Destroy(p.gameObject);
            }

            unselectedPages.Clear();
            selectedPages.Clear();
        }

        GameObject InstantiatePage(GameObject prefab, int number)
        {
            var instance = Instantiate(prefab, contentParent);
            instance.GetComponentInChildren<Text>().text = number.ToString();
            instance.gameObject.SetActive(false);
            return instance;
        }
    }
}
