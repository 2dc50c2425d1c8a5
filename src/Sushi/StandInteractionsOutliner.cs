/*
 * Keeps a set of clickables outlined for as long as a caller refreshes it every frame. The caller
 * fills objectsToOutline and calls UpdateOutlinedObjects, which turns on new outlines and turns
 * off dropped ones. It then swaps the two lists, so the new set becomes the outlined set and the
 * other buffer is reused empty. If no update came in the last frame, ExpireIfOutdated turns all
 * outlines off.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Sushi
{
    public class StandInteractionsOutliner
    {
        public List<Clickable> objectsToOutline = new List<Clickable>();
        private int lastHighlightUpdateFrame;
        private List<Clickable> outlinedObjects = new List<Clickable>();

        public void ExpireIfOutdated()
        {
            // Updated at frame 100, the outlines stay through frame 101 and expire at frame 102.
            if (Time.frameCount > lastHighlightUpdateFrame + 1 && outlinedObjects.Count > 0)
            {
                Expire();
            }
        }

        public void Expire()
        {
            DisableOutline();
        }

        public void UpdateOutlinedObjects()
        {
            lastHighlightUpdateFrame = Time.frameCount;
            foreach (Clickable clickable in objectsToOutline)
            {
                if (!clickable.IsOutlined())
                {
                    clickable.ShowTutorialOutline(true);
                }
            }

            foreach (Clickable outlinedClickable in outlinedObjects)
            {
                if (!objectsToOutline.Contains(outlinedClickable))
                {
                    outlinedClickable.ShowTutorialOutline(false);
                }
            }

            (objectsToOutline, outlinedObjects) = (outlinedObjects, objectsToOutline);
            objectsToOutline.Clear();
        }


        private void DisableOutline()
        {
            foreach (Clickable outlinedClickable in outlinedObjects)
            {
                outlinedClickable.ShowTutorialOutline(false);
            }

            outlinedObjects.Clear();
        }
    }
}
