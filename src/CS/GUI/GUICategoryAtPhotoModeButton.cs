/*
 * Photo mode category button: a click asks its GUIPhotoMode to show category PickedID, and
 * SetSelected tints its label and/or image.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace CS.GUI
{
    [RequireComponent(typeof(Button))]
    public class GUICategoryAtPhotoModeButton : MonoBehaviour
    {
        [SerializeField] private Image image;
        public int PickedID;
        public Color highlightedColor = new Color(0.8f,0.8f,0.8f,1);
        private Button button;
        public GUIPhotoMode photoMode;
        private Text text;
        void Awake()
        {
            button = GetComponent<Button> ();
            button.onClick.AddListener (() =>
            {
                photoMode.ShowCategory(PickedID);
            });

            text = GetComponentInChildren<Text>();
            // Only when there is no Text child and no assigned image does it fall back to the
            // first Image in children, which can be the button's own.
            if(text == null && image == null)
            {
                image = GetComponentInChildren<Image>();
            }
        }

        public void SetSelected(bool selected) 
        {
            if(image)
                image.color = selected ? highlightedColor : Color.white;
            if(text)
                text.color = selected ? highlightedColor : Color.white;
        }
    }
}
