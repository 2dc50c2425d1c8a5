/*
 * Base for the hover tabs: showing and hiding just toggle the tab's GameObject, and Show is
 * protected so subclasses activate themselves before filling content.
 */
using UnityEngine;

namespace Baking.GUI.Hovers
{
    public class ProductHoverTab : MonoBehaviour
    {
        protected void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
