/*
 * Extends the base timer so that each add or subtract press for minutes or seconds also flashes
 * the matching arrow image. The flash shows the pressed sprite, waits swapDuration seconds of
 * unscaled real time, then restores the base sprite.
 */
using System.Collections;
using CS.GUI;
using UnityEngine;
using UnityEngine.UI;

namespace Shelter
{
    public class GUIShelterTimer : GUITimer
    {
        [SerializeField] private Image addMinuteImage;
        [SerializeField] private Image subtractMinuteImage;
        [SerializeField] private Image addSecondImage;
        [SerializeField] private Image subtractSecondImage;
        
        [SerializeField] private Sprite baseArrowSprite;
        [SerializeField] private Sprite pressedArrowSprite;

        /// <summary>
        /// Measured in real time, so the flash still ends while game time is paused or scaled.
        /// </summary>
        [SerializeField] private float swapDuration;
        
        public override void AddMinutesAction()
        {
            base.AddMinutesAction();
            
            AddedMinutes();
        }

        public override void SubstractMinutesAction()
        {
            base.SubstractMinutesAction();
            
            SubtractedMinutes();
        }

        public override void AddSecondsAction()
        {
            base.AddSecondsAction();
            
            AddedSeconds();
        }

        public override void SubstractSecondsAction()
        {
            base.SubstractSecondsAction();
            
            SubtractedSeconds();
        }
        
        public void AddedSeconds()
        {
            // Stops every flash running on this component first. An interrupted flash on another
            // arrow is not reset here.
            StopAllCoroutines();
            StartCoroutine(HandleSpriteSwap(addSecondImage));
        }
        
        public void AddedMinutes()
        {
            StopAllCoroutines();
            StartCoroutine(HandleSpriteSwap(addMinuteImage));
        }

        public void SubtractedSeconds()
        {
            StopAllCoroutines();
            StartCoroutine(HandleSpriteSwap(subtractSecondImage));
        }

        public void SubtractedMinutes()
        {
            StopAllCoroutines();
            StartCoroutine(HandleSpriteSwap(subtractMinuteImage));
        }

        /// <summary>
        /// The base sprite comes back only if the coroutine runs to the end without being stopped.
        /// </summary>
        private IEnumerator HandleSpriteSwap(Image targetImage)
        {
            targetImage.sprite = pressedArrowSprite;
            
            yield return new WaitForSecondsRealtime(swapDuration);
            
            targetImage.sprite = baseArrowSprite;
        }
    }
}
