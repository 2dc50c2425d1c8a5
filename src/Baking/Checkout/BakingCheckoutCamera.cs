/*
 * Runs the screen transition onto a checkout stand and back to the player. FadeIn fades to black,
 * locks the view on the stand's camera point, applies a depth-of-field blur and then fades back
 * in. Unlock fades to black, hands control back to the player, undoes the blur and then fades back
 * in unless told to stay black. SetupCameraBlur stores the camera's current depth-of-field values
 * in dofBackup, or notes that it had to add the component. RevertCameraBlur depends on that, so it
 * expects SetupCameraBlur to have run first. DuringLock stays true from the start of either
 * transition until its final callback.
 */
using System;
using CS.GUI;
using UnityEngine;
using UnityStandardAssets.CinematicEffects;

namespace Baking.Checkout
{
    class BakingCheckoutCamera : MonoBehaviour
    {
        [SerializeField]
        private float focusPlane = 0.415f;
        [SerializeField]
        private float fStops = 17f;
        [SerializeField]
        private float focusRange;
        [SerializeField]
        private float maxBlur = 15f;
        /// <summary>
        /// Duration used for both the fade to black and the fade back in.
        /// </summary>
        [SerializeField]
        private float fadeTime = 0.85f;

        /// <summary>
        /// Set when SetupCameraBlur had to add the component, so the revert destroys it instead of
        /// restoring values.
        /// </summary>
        private bool removeDofAtRevert;
        
        public bool DuringLock { get; private set; }

        private void SetupCameraBlur()
        {
            DepthOfField depthOfField = FpsCamera.Me.gameObject.GetComponent<DepthOfField>();
            if (depthOfField == null)
            {
                removeDofAtRevert = true;
                depthOfField = FpsCamera.Me.gameObject.AddComponent<DepthOfField>();
            }

            // The snapshot is taken before any value is overwritten so that RevertCameraBlur can
            // restore the camera's own settings.
            dofBackup = new DofBackup(depthOfField);
            
            depthOfField.enabled = true;
            depthOfField.focusPlane = focusPlane;
            depthOfField.fStops = fStops;
            depthOfField.focusRange = focusRange;

            // The blur radius comes from maxBlur, which DofBackup also stores under that name.
            depthOfField.Radious = maxBlur;
        }


        private DofBackup dofBackup;


        /// <summary>
        /// Holds the six depth-of-field values the camera had before the blur. It includes
        /// focusTransform, which SetupCameraBlur does not change but which is still restored.
        /// </summary>
        public class DofBackup
        {
            public bool enabled;
            public float focusPlane;
            public float fStops;
            public float focusRange;
            public float maxBlur;
            public Transform focusTransform;

            public DofBackup(DepthOfField depth)
            {
                focusPlane = depth.focusPlane;
                fStops = depth.fStops;
                focusRange = depth.focusRange;
                focusTransform = depth.focusTransform;
                maxBlur = depth.Radious;
                enabled = depth.enabled;
            }

            public void RetriveValues(DepthOfField depth)
            {
                depth.focusPlane = focusPlane;
                depth.fStops = fStops;
                depth.focusRange = focusRange;
                depth.enabled = enabled;
                depth.focusTransform = focusTransform;
                depth.Radious = maxBlur;
            }

        }
        private void RevertCameraBlur()
        {
            DepthOfField depthOfField = FpsCamera.Me.gameObject.GetComponent<DepthOfField>();
            if (removeDofAtRevert)
            {
                Destroy(depthOfField);
            }
            else
            {
                
                dofBackup.RetriveValues(depthOfField);
            }
        }


        public void FadeIn(Stand standToLockOn, Action onEnd = null)
        {
            DuringLock = true;
            
            // The stand lock and the blur happen while the screen is black, which hides the camera
            // jump.
            GUIKitchen.Me.FadeController.FadeIn(delegate ()
            {
                standToLockOn.Lock(standToLockOn.CameraPoint, delegate ()
                {
                    SetupCameraBlur();

                    GUIKitchen.Me.FadeController.FadeOut(fadeTime, delegate()
                    {
                        DuringLock = false;
                        onEnd?.Invoke();
                    });
                }, 0.7f);
            }, fadeTime, false, null, 1f);
        }
        
        public void Unlock(bool stayBlack = false, Action onEnd = null)
        {
            DuringLock = true;
            
            GUIKitchen.Me.FadeController.FadeIn(delegate ()
            {
                Player.Me.Lock(delegate
                {
                    RevertCameraBlur();

                    // With stayBlack the fade back in is skipped, so onEnd runs while the screen
                    // is still black.
                    if (!stayBlack)
                    {
                        GUIKitchen.Me.FadeController.FadeOut(fadeTime, delegate ()
                        {
                            DuringLock = false;
                            onEnd?.Invoke();
                        });
                    }
                    else
                    {
                        DuringLock = false;
                        onEnd?.Invoke();
                    }
                }, 0.7f);
            }, fadeTime, false, null, 1f);
        }
    }
}
