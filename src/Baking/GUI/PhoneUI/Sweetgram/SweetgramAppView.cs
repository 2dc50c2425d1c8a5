/*
 * Base view for the social app's screens: exposes the left and right arrow buttons for subclasses
 * to wire up, and on init finds the owning SweetgramApp among its parents.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Baking.GUI.PhoneUI.Sweetgram
{
    public class SweetgramAppView : MobileAppView
    {
        [SerializeField]
        private Button leftArrowButton;
        [SerializeField]
        private Button rightArrowButton;

        public Button LeftArrowButton => leftArrowButton;
        public Button RightArrowButton => rightArrowButton;
        public SweetgramApp ParentApp { get; set; }

        protected override void InitView()
        {
            base.InitView();
            // Searches this object and its parents, so the view must sit under the app's hierarchy
            // for ParentApp to be set.
            ParentApp = GetComponentInParent<SweetgramApp>();
        }
    }
}
