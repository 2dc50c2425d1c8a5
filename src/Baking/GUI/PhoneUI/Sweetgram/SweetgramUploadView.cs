/*
 * Sweetgram view for confirming a photo-of-the-day upload. UpdateData stores the picture data and
 * shows its sprite and hashtags. The upload button sets that picture as the photo of the day,
 * hides this view and reopens the phone on the Sweetgram photos view. The view subscribes to the
 * phone's window-closed event while shown and hides itself when that window closes.
 */
using Baking.PhotoOfTheDay;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;
using static Baking.PhotoOfTheDay.PhotoOfTheDayDataComponent;

namespace Baking.GUI.PhoneUI.Sweetgram
{
    public class SweetgramUploadView : SweetgramAppView
    {
        #region Serialized Fields

        [SerializeField]
        private Image photo;
        [SerializeField]
        private Button uploadButton;

        [SerializeField]
        private FormattedHashTagsArea hashtags;

        #endregion

        #region Properties and Fields

        public PhotoOfTheDayPictureData Data
        {
            get;
            private set;
        }

        #endregion

        #region Protected Methods

        protected override void OnShowView()
        {
            base.OnShowView();
            // Paired with the unsubscribe in OnHideView.
            PhoneController.Me.WindowClosed += OnCloseWindow;
            // Clearing first keeps repeated shows from stacking upload listeners.
            uploadButton.onClick.RemoveAllListeners();
            uploadButton.onClick.AddListener(UploadPhotoAction);
        }

        #endregion

        #region Public Methods

        public void UpdateData(PhotoOfTheDayPictureData data)
        {
            Data = data;
            // Null data is still stored, but the displayed photo and tags are left as they were.
            if (data == null)
            {
                return;
            }
            if (photo != null)
            {
            photo.sprite = PhotoOfTheDayManager.Me.PhotoOfTheDayDataComponent.GetSpriteByReference(data.ReferenceToPicture);
            }
            if (hashtags != null)
            {
                // The tags are copied into a new list before being passed on.
                hashtags.CreateTags(new List<string>(data.Hashtags), null, true);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Sets the photo of the day, hides this view, forces the phone visible, opens the photos
        /// view, then sets the kitchen cursor.
        /// </summary>
        private void UploadPhotoAction()
        {
            PhotoOfTheDayManager.Me.PhotoOfTheDayDataComponent.SetPhotoOfTheDay(Data.ReferenceToPicture);
            Hide(false);
            PhoneController.Me.ForceShowPhone();
            PhoneController.Me.ForceOpenApp<SweetgramApp, SweetgramPhotosView>();
            Game.KitchenServices.KitchenInput.SetCursor(false, true);
        }

        protected override void OnHideView()
        {
            base.OnHideView();
            PhoneController.Me.WindowClosed -= OnCloseWindow;
        }

        private void OnCloseWindow()
        {
            Hide(false);
        }

        #endregion
    }
}
