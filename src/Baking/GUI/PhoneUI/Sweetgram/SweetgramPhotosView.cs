/*
 * Lists today's photos in the social app and lets the player pick a photo of the day or take a new
 * one. On show it spawns one element per picture of the current day, skipping pictures already
 * shown; on hide it unsubscribes and destroys every element. Choosing a photo in any element makes
 * all elements refresh their checkmarks.
 */
using System.Collections.Generic;
using System.Linq;
using Baking.PhotoOfTheDay;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace Baking.GUI.PhoneUI.Sweetgram
{
    public class SweetgramPhotosView : SweetgramAppView
    {
        [SerializeField]
        SweetgramPhotoElement sweetgramPhotoPrefab;
        [SerializeField]
        RectTransform photosParent;
        [SerializeField]
        UnityEngine.UI.Button newPhotoButton;
        [SerializeField]
        SweetgramUploadView photoUpload;

        private List<SweetgramPhotoElement> spawnedElements = new List<SweetgramPhotoElement>();

        protected override void InitView()
        {
            base.InitView();
            // Clearing before adding keeps a single listener if InitView runs again.
            newPhotoButton.onClick.RemoveAllListeners();
            newPhotoButton.onClick.AddListener(TakeNewPhotoAction);
            if (Singleton<GameManager>.Me.GameState == GameState.Baking)
            {
                LeftArrowButton?.onClick.RemoveAllListeners();
                // In plain baking state the left arrow goes back to the ranking view, passing
                // false to Show.
                LeftArrowButton?.onClick.AddListener(() => PhoneController.Me.GetView<SweetgramRankingView>().Show(false));
            }
        }

        protected override void OnShowView()
        {
            base.OnShowView();
            CreateSweetgramElements();
        }

        private void CreateSweetgramElements()
        {
            // Keeps only the collection entries whose day number equals the current baking day.
            List<PhotoOfTheDayDataComponent.PhotoOfTheDayPictureData> data =
                LanleTix.TemporalSingleton<PhotoOfTheDayManager>.Me.PhotoOfTheDayDataComponent.DataCollection
                    .Where(value => value.DayNumber == Game.CurrentBakingGameService.BakingTime.CurrentDay).ToList();

            for (int i = 0; i < data.Count; i++)
            {
                // Skips a picture that already has an element with the same picture reference, so
                // a second show without a hide spawns no duplicates.
                if (spawnedElements.Any(value => value.Data.ReferenceToPicture == data[i].ReferenceToPicture))
                {
                    continue;
                }

                SweetgramPhotoElement photoElement = Instantiate(sweetgramPhotoPrefab, photosParent);
                spawnedElements.Add(photoElement);

                // Subscribed before SetData; OnHideView removes the handler again before
                // destroying the element.
                photoElement.OnClickButtonChoose += PhotoOnClickButtonChoose;
                photoElement.SetData(data[i]);
            }
        }

        private void PhotoOnClickButtonChoose()
        {
            // Refreshes every element so the checkmark follows the newly chosen photo.
            foreach (SweetgramPhotoElement sweetgramPhoto in spawnedElements)
            {
                sweetgramPhoto.SetPhotoOfTheDayButtonState();
            }
        }

        protected override void OnHideView()
        {
            base.OnHideView();
            for (int i = spawnedElements.Count - 1; i >= 0; i--)
            {
                spawnedElements[i].OnClickButtonChoose -= PhotoOnClickButtonChoose;
                Destroy(spawnedElements[i].gameObject);
            }
            // Clearing after the loop means the next show rebuilds all elements from scratch.
            spawnedElements.Clear();
        }

        public void TakeNewPhotoAction()
        {
            // Hides the phone before opening the kitchen photo camera.
            PhoneController.Me.ToggleVisible(false);
            Game.KitchenServices.KitchenInput.PhotoCamera.OpenCamera();
        }
    }
}
