/*
 * Holds one photo slot of the end-game window; Order sets its place when the window sorts its
 * slots, and Set swaps the sprite shown.
 */
using UnityEngine;
using Image = UnityEngine.UI.Image;


namespace Baking.GUI.EndGame
{
    public class EndGameViewPhotoOfTheDayElement : MonoBehaviour
    {
        [SerializeField] private Image photo;
        [SerializeField] private int order;
        
        public int Order
        {
            get => order;
            set => order = value;
        }

        public void Set(Sprite sprite)
        {
            // A slot with no Image assigned ignores the sprite.
            if (photo != null)
            {
                photo.sprite = sprite;
            }
        }
    }
}
