using UnityEngine;
using UnityEngine.UI;

namespace Baking
{
    /// <summary>
    /// Icon that willl fly from start point to end point while fading.
    /// </summary>
    public class IconMarker : EGUIMarker
    {
        [SerializeField] private Image image;
        [SerializeField] private float animTime = 1f;
        [SerializeField] private Vector3 movePivot = new Vector3(0, 0.1f, 0);
        private float timer;
        private Color startColor;

        /// <summary>
        /// The starting colour is captured once, so the fade always runs from the colour set up in
        /// the prefab.
        /// </summary>
        private void Start()
        {
            startColor = image.color;
        }

        /// <summary>
        /// Sets informations for animation.
        /// </summary>
        /// <param name="sprite">Sprite to display.</param>
        public void SetData(Sprite sprite)
        {
            image.sprite = sprite;
            gameObject.SetActive(true);
        }

        protected override void Update()
        {
            base.Update();
            timer += Time.deltaTime;
            // Fades to transparent black; at timer / animTime of 1 or more the colour is fully
            // clear.
            image.color = Color.Lerp(startColor, new Color(0, 0, 0, 0), timer / animTime);
            // The step grows with the elapsed timer, so the icon speeds up as it rises instead of
            // moving at a constant rate.
            transform.Translate(movePivot * timer);

            // Destroy game object
            if (timer > animTime)
            {
                Destroy(gameObject);
            }
        }
    }
}
