/*
 * Scene component that stays registered with the kitchen object container for its lifetime and
 * raises Clicked or Hovered with its serialized tutorial type. Registration is skipped when
 * kitchen services or the container are absent.
 */
using System;
using UnityEngine;

namespace Sushi
{
    public class InputListener : MonoBehaviour
    {
        public event Action<TutorialTypes> Clicked;
        public event Action<TutorialTypes> Hovered;
        [SerializeField]
        private TutorialTypes tutorialType;

        private void Awake()
        {
            Game.KitchenServices?.ObjectContainer?.RegisterObject(this);
        }

        private void OnDestroy()
        {
            Game.KitchenServices?.ObjectContainer?.UnRegisterObject<InputListener>(this);
        }
    
        public void RaiseClicked()
        {
            Clicked?.Invoke(tutorialType);
        }

        public void RaiseHovered()
        {
            Hovered?.Invoke(tutorialType);
        }
    }
}
