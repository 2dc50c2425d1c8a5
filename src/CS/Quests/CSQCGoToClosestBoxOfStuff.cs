/*
 * Extends the go-to condition so its target follows the nearest box of stuff. After base.Apply, a
 * coroutine picks the box closest to the player each frame and moves both this object and
 * CSQCGoTo.hp to it. The loop has no exit condition, so it stops only when the component's
 * coroutines stop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CS.Quests
{
    public class CSQCGoToClosestBoxOfStuff : CSQCGoTo
    {
        [SerializeField]
        private float targetUpdateSecondsInterval = 0.1f;

        public override void Apply()
        {
            base.Apply();

            StartCoroutine(TargetUpdateCoroutine());
        }

        private IEnumerator TargetUpdateCoroutine()
        {
            while (true)
            {
                BoxOfStuff boxOfStuff = GetClosestBoxOfStuff();
                if (boxOfStuff != null)
                {
                    transform.position = boxOfStuff.transform.position;
                    CSQCGoTo.hp.transform.position = boxOfStuff.transform.position;
                }

                // Yielding null resumes on the next frame, so the target is refreshed every frame.
                yield return null;
            }
        }

        private BoxOfStuff GetClosestBoxOfStuff()
        {
            // A missing service chain yields an empty list; null is then returned and both
            // positions stay where they were.
            List<BoxOfStuff> boxesOfStuff = Game.KitchenServices?.ObjectContainer?.GetObjects<BoxOfStuff>(false) ?? new List<BoxOfStuff>();

            BoxOfStuff result = null;
            float distance = float.MaxValue;

            foreach (var boxOfStuff in boxesOfStuff)
            {
                float currentDistance = Vector3.Distance(Player.Me.transform.position, boxOfStuff.transform.position);
                if (result == null || currentDistance < distance)
                {
                    result = boxOfStuff;
                    distance = currentDistance;
                }
            }

            return result;
        }
    }
}
