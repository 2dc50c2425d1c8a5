/*
 * Provides an inspector-configured fold toggle for hover content: it shows or hides
 * foldedGameObject and flips the arrow vertically. Both fields are required; ChangeFold and
 * Refresh do nothing when either is missing. Refresh raises Refreshing before applying the state
 * and makes the phone scrollable only while unfolded. The content starts folded.
 */
namespace CS.GUI
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    [Serializable]
    public class HoverFold
    {
        public event Action Refreshing;

        [SerializeField]
        private GameObject foldedGameObject;
        [SerializeField]
        private Image arrow;

        public GameObject FoldedGameObject => foldedGameObject;

        public bool Fold { get; set; } = true;

        public void ChangeFold()
        {
            if (foldedGameObject == null || arrow == null)
            {
                return;
            }

            Fold = !Fold;
            Refresh();
        }

        public void Refresh()
        {
            if (foldedGameObject == null || arrow == null)
            {
                return;
            }

            Refreshing?.Invoke();

            Game.Input.PhoneScrollable = !Fold;
            foldedGameObject.SetActive(!Fold);
            // The arrow's y scale is -1 while folded and 1 while unfolded.
            arrow.transform.localScale = new Vector3(1f, Fold ? -1 : 1, 1f);
        }
    }
}
