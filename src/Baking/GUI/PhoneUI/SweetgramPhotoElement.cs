/*
 * One photo tile in the social app's photo list. SetData stores the picture data, loads its sprite
 * and sets the photo-of-the-day checkmark; clicking the photo opens the upload view for it, and
 * clicking choose makes it the photo of the day and raises OnClickButtonChoose so the owning list
 * can refresh all checkmarks.
 */
using Baking.GUI.PhoneUI.Sweetgram;
using System;
using Baking.PhotoOfTheDay;
using UnityEngine;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;
using Image = UnityEngine.UI.Image;

namespace Baking.GUI.PhoneUI
{
    public class SweetgramPhotoElement : MonoBehaviour
    {
        [SerializeField]
        private Image photo;
        [SerializeField]
        private Button choose;
        [SerializeField]
        private GameObject checkmark;
        [SerializeField]
        private Button photoButton;

        public event Action OnClickButtonChoose;

        public PhotoOfTheDayDataComponent.PhotoOfTheDayPictureData Data { get; private set; }

        private void Start()
        {
            // Null-conditional, so a tile without a choose or photo button simply gets no handler
            // for it.
            choose?.onClick.AddListener(OnClickChooseButton);
            photoButton?.onClick.AddListener(OnClickPhotoButton);
        }

        private void OnClickPhotoButton()
        {
            SweetgramUploadView view = PhoneController.Me.GetView<SweetgramUploadView>();
            // Hands this tile's data to the upload view before showing it, then sets the kitchen
            // cursor.
            view?.UpdateData(Data);
            view?.Show();
            Game.KitchenServices.KitchenInput.SetCursor(false, true);
        }

        private void OnClickChooseButton()
        {
            // The manager is updated before the event is raised, so listeners run after the choice
            // is recorded.
            LanleTix.TemporalSingleton<PhotoOfTheDayManager>.Me.PhotoOfTheDayDataComponent.SetPhotoOfTheDay(Data.ReferenceToPicture);
            OnClickButtonChoose?.Invoke();
        }

        public void SetData(PhotoOfTheDayDataComponent.PhotoOfTheDayPictureData data)
        {
            Data = data;
            // Data may be null here; SetPhotoOfTheDayButtonState below treats a null Data as not
            // the photo of the day.
            photo.sprite = LanleTix.TemporalSingleton<PhotoOfTheDayManager>.Me.
                PhotoOfTheDayDataComponent.GetSpriteByReference(data?.ReferenceToPicture);

            SetPhotoOfTheDayButtonState();
        }

        public void SetPhotoOfTheDayButtonState()
        {
            // The checkmark is shown only when data is set and flagged as the photo of the day.
            checkmark?.SetActive(Data != null && Data.IsPhotoOfTheDay);
        }

        private void OnDestroy()
        {
            choose?.onClick.RemoveAllListeners();
        }
    }
}
