/*
 * Drives the phone's photo mode for cake photos and the dialog that saves one. MobilePhotoMode
 * hides the phone, lets the player aim and zoom, and takes a screenshot on click only while the
 * photo-of-the-day manager has a cake selected; the screenshot callbacks toggle the overlay and
 * restore outlines. MobilePhotomodeScreenshotDialog then saves the image on click, records it with
 * the selected cake's hashtags, id and day, closes the camera and opens the Sweetgram upload view
 * with that record.
 */
using System.Collections.Generic;
using Baking.PhotoOfTheDay;
using CS.GUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LanleTix;
using static Baking.PhotoOfTheDay.PhotoOfTheDayDataComponent;

namespace Baking.GUI.PhoneUI
{
    public class MobilePhotoMode : GUIPhotoModeBase
    {
        [SerializeField]
        Slider cameraZoom;
        [SerializeField]
        Canvas hideBeforeScreenshot;
        [SerializeField]
        RectTransform hideAfterScreenshot;
		[SerializeField]
        int squarePhotoSize;
        [SerializeField]
        private GameObject cameraOverlayInfoPopup;

        public override bool RequireCursor => false;
        public override Vector2Int PhotoSize => new Vector2Int(squarePhotoSize, squarePhotoSize);
        /// <summary>
        /// Cleared on each entry and set on capture; Hide uses it to report closing without a
        /// photo.
        /// </summary>
        private bool PhotoTaken { get; set; }
        private GameObject CameraOverlayInfoPopup => cameraOverlayInfoPopup;

        public override void Show()
        {
            PhotoTaken = false;
            PhoneController.Me.ToggleVisible(false);
            TemporalSingleton<PhotoOfTheDayManager>.Me.OnPhotoModeEnter();
            base.Show();
            hideAfterScreenshot.gameObject.SetActive(true);

            // Mouse users get a system cursor; gamepad users do not.
            if (!Game.Input.JoystickControl)
            {
                Game.KitchenServices.KitchenInput.SetCursor(true);
            }

            Game.KitchenServices.KitchenInput.PhotoCamera.CanMove = true;
            GUIKitchen.Me.DecorationPhasesController.ForceHide();
            Game.Services.GetService<BakingService>()?.OthersEvents?.NotifyPhotomodeOpened();
        }

        public override void Hide()
        {
            base.Hide();

            // The cursor and phone are restored here only when photo mode was not opened through
            // the key shortcut.
            if (!Game.KitchenServices.KitchenInput.PhotoCamera.OpenByKeyShortcut)
            {
                if (!Game.Input.JoystickControl)
                {
                    Game.KitchenServices.KitchenInput.SetCursor(false, true);
                }
                PhoneController.Me.ToggleVisible(true);
            }

            // The no-photo event is raised before the general closed event.
            if (!PhotoTaken)
            {
                Game.Services.GetService<BakingService>()?.OthersEvents?.NotifyPhotomodeClosedWithoutTakingPhoto();
            }
            Game.Services.GetService<BakingService>()?.OthersEvents?.NotifyPhotomodeClosed();
            TemporalSingleton<PhotoOfTheDayManager>.Me.OnPhotoModeExit();
            PhoneController.Me.ToggleVisible(true);
        }

        protected override void Update()
        {
            // No input is handled while inactive, while a screenshot awaits a decision, or during
            // the in-game tutorial.
            if (!Active || Singleton<PhotoModeEffects>.Me.WaitingForScreenshotAction || Game.UIFacade.IsShowingBakingInGameTutorial)
            {
                return;
            }

            // Handle SqurePhotoPrompt TMP show/hide
            if (TemporalSingleton<PhotoOfTheDayManager>.Me.CurrentSelectedCake == null && !CameraOverlayInfoPopup.activeSelf)
            {
                CameraOverlayInfoPopup.SetActive(true);
            }
            else if (TemporalSingleton<PhotoOfTheDayManager>.Me.CurrentSelectedCake != null && CameraOverlayInfoPopup.activeSelf)
            {
                CameraOverlayInfoPopup.SetActive(false);
            }
            // Simple snippet to handle screenshot creation
            if (TemporalSingleton<PhotoOfTheDayManager>.Me.CurrentSelectedCake != null && Game.Input.LeftClick.GetButtonDown())
            {
                // Outlines and the tutorial canvas are hidden before capture, and the canvas is
                // re-enabled at end of frame so it is missing from the shot.
                TemporalSingleton<PhotoOfTheDayManager>.Me.HideOutlineOnAllCakes();
                SetTutorialCanvasVisibility(false);
                Singleton<PhotoModeEffects>.Me.MakeScreenshot();
                PhotoTaken = true;
                Game.Coroutines.StartWaitForEndOfFrame(() => {
                    SetTutorialCanvasVisibility(true);
                });
            }

            // Scroll input is added to the slider, which clamps the value to its own range.
            cameraZoom.value += Game.Input.Scroll.GetAxis();

        }

        private void SetTutorialCanvasVisibility(bool desiredValue)
        {
            hideBeforeScreenshot.enabled = desiredValue;
        }

        public override void OnScreenshotTaken(Texture2D tex)
        {
            base.OnScreenshotTaken(tex);
            // Hides the overlay while the captured image is shown; cancelling shows it again.
            hideAfterScreenshot.gameObject.SetActive(false);
            TemporalSingleton<PhotoOfTheDayManager>.Me.SetCustomOutline();
        }

        public override void CancelScreenshotAction()
        {
            base.CancelScreenshotAction();
            hideAfterScreenshot.gameObject.SetActive(true);
            TemporalSingleton<PhotoOfTheDayManager>.Me.SetCustomOutline();
        }
    }

    public class MobilePhotomodeScreenshotDialog : GUIPhotomodeScreenshotDialogBase
    {
        protected override void Update()
        {
            base.Update();
            if (Game.Input.LeftClick.GetButtonDown())
            {
                Save();
            }
            if (Game.Input.RightClick.GetButtonDown())
            {
                Hide();
            }
        }

        public override void Save()
        {
            string galleryNamePrefix = "cakescookies.";

            var currentSelectedCake = TemporalSingleton<PhotoOfTheDayManager>.Me.CurrentSelectedCake;
            if (currentSelectedCake == null)
            {
                // Nothing is saved without a selected cake, and the dialog stays open.
                return;
            }
            // Only the keys of the cake's top hashtags are kept.
            var hashtags = new List<string>(currentSelectedCake.GetTopHashtags().Keys);
            lastSavedFilePath = PhotoModeEffects.SaveScreenshot(texture, galleryNamePrefix);
            // ReferenceToPicture drops the last four characters, so a path ending in "photo.png"
            // becomes "photo"; it expects a dot and a three-letter extension.
            var pictureData = new PhotoOfTheDayPictureData
            {
                ReferenceToPicture = lastSavedFilePath.Substring(0, lastSavedFilePath.Length - 4), // just remove file extension
                Hashtags = new List<string>(hashtags),
                Picture = texture,
                IsPhotoOfTheDay = false,
                PhotoOfTheDayCakeId = currentSelectedCake.GlobalId,
                DayNumber = Game.CurrentBakingGameService.BakingTime.CurrentDay
            };
            TemporalSingleton<PhotoOfTheDayManager>.Me.PhotoOfTheDayDataComponent.Add(pictureData);
            // After the dialog and camera close, the phone is shown and the upload app opened
            // before its view is handed the record.
            Hide();
            Game.KitchenServices.KitchenInput.PhotoCamera.CloseCamera();
            PhoneController.Me.ForceShowPhone();
            PhoneController.Me.ForceOpenApp<Sweetgram.SweetgramApp, Sweetgram.SweetgramUploadView>();
            PhoneController.Me.GetView<Sweetgram.SweetgramUploadView>().UpdateData(pictureData);
            Game.KitchenServices.KitchenInput.SetCursor(false, true);
        }
    }
}
