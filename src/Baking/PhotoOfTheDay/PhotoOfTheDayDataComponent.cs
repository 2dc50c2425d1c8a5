/*
 * Keeps the list of photo entries the player has posted and picks one of today's entries as the
 * photo of the day. At day end it turns that entry into reaction counts and points by finding its
 * cake and asking PhotoOfTheDayHelperProcessComponent for reactions. The component registers with
 * the save manager in Start. SaveYourself copies the list into PhotoOfTheDayDataSave. AfterLoad
 * hands the loaded list back to the manager's component and reloads each picture, because textures
 * are excluded from JSON. Every "today" check compares an entry's DayNumber with the baking game's
 * current day.
 */
using System;
using System.Collections.Generic;
using Baking;
using Newtonsoft.Json;
using UnityEngine;
using LanleTix;

namespace Baking.PhotoOfTheDay
{
    public class PhotoOfTheDayDataComponent : MonoBehaviour, ISaveable
    {
        public int SavePriority => 5;

        [SerializeField]
        private List<PhotoOfTheDayPictureData> dataCollection;
        public List<PhotoOfTheDayPictureData> DataCollection
        {
            get { return dataCollection; }
            set { dataCollection = value; }
        }

        /// <summary>
        /// Returns the first flagged entry that belongs to the current day, so an entry flagged on
        /// an earlier day no longer counts.
        /// </summary>
        public PhotoOfTheDayPictureData CurrentPhotoOfTheDayData => DataCollection.Find(value => value.IsPhotoOfTheDay && IsDayCorrect(value.DayNumber));

        /// <summary>
        /// Same lookup as CurrentPhotoOfTheDayData, converted to a sprite. It is null when no entry
        /// matches or the entry has no Picture loaded.
        /// </summary>
        public Sprite CurrentPhotoOfTheDay => DataCollection.Find(value => value.IsPhotoOfTheDay && IsDayCorrect(value.DayNumber))?.Picture?.ToSprite() ?? null;

        public bool SaveInDefaultSave => true;

        /// <summary>
        /// Prefers the texture already held by the matching entry. When the entry has none, as
        /// right after load since Picture is not serialized, it falls back to loading the saved
        /// picture by the entry's reference.
        /// </summary>
        public Texture2D GetPictureByReference(string reference)
        {
            PhotoOfTheDayPictureData data = DataCollection.Find(value => value.ReferenceToPicture == reference);
            return data?.Picture ?? (Game.SaveLoadManager.LoadSavesPic(data?.ReferenceToPicture) ?? null);
        }

        /// <summary>
        /// Unlike GetPictureByReference, this has no fallback to the save manager, so it returns
        /// null for an entry whose Picture is not loaded.
        /// </summary>
        public Sprite GetSpriteByReference(string reference)
        {
            PhotoOfTheDayPictureData data = DataCollection.Find(value => value.ReferenceToPicture == reference);
            return data?.Picture?.ToSprite() ?? null;
        }

        public void Add(PhotoOfTheDayPictureData photoOfTheDayPictureData)
        {
            DataCollection.Add(photoOfTheDayPictureData);
        }

        /// <summary>
        /// Only an entry with this reference that is dated today can be chosen. If none matches,
        /// the current flag is left as it is, and the published notification is still sent.
        /// </summary>
        public void SetPhotoOfTheDay(string reference)
        {
            PhotoOfTheDayPictureData currentData = DataCollection.Find(value => value.ReferenceToPicture == reference && IsDayCorrect(value.DayNumber));
            if (currentData != null) {
                // The old pick is cleared first; otherwise Find could keep returning the old entry
                // if it sits earlier in the list.
                if (CurrentPhotoOfTheDayData != null) {
                    CurrentPhotoOfTheDayData.IsPhotoOfTheDay = false;
                }
                currentData.IsPhotoOfTheDay = true;
            }

            Game.Services.GetService<BakingService>()?.OthersEvents?.NotifyPhotoOfTheDayPublished();
        }

        /// <summary>
        /// Item1 holds reaction counts per type, Item2 the total reaction points and Item3 the perk
        /// points. Returns null when no photo of the day is set for today or its cake is not among
        /// the kitchen objects. The counts can include a random modifier, so repeated calls may
        /// differ, and the manager stores the result it gets.
        /// </summary>
        public Tuple<Dictionary<SocialReactionType, int>, int, int> GetPhotoOfTheDayResultData()
        {
            if (CurrentPhotoOfTheDayData == null) return null;

            Cake photoOfTheDayCake =
                Game.KitchenServices
                    ?.ObjectContainer
                    ?.GetObjects<Cake>(false)
                    ?.Find(value => value.GlobalId == CurrentPhotoOfTheDayData.PhotoOfTheDayCakeId);

            if (photoOfTheDayCake == null) return null;

            Dictionary<SocialReactionType, int> reactionsAmount = TemporalSingleton<PhotoOfTheDayManager>.Me.PhotoOfTheDayHelperProcessComponent.GetReactionsAmount(photoOfTheDayCake);

            // Each reaction adds its configured points once per count, so 3 Likes worth 2 points
            // each add 6.
            int points = 0;
            foreach (KeyValuePair<SocialReactionType, int> keyValuePair in reactionsAmount)
            {
                for (int i = 0; i < keyValuePair.Value; i++)
                {
                    points += Game.Configurations.Baking.SocialReactions.GetReactionPoints(keyValuePair.Key);
                }
            }

            int perkPoints = TemporalSingleton<PhotoOfTheDayManager>.Me.PhotoOfTheDayHelperProcessComponent.GetPerkPointsAmonut();

            // The counts are copied into a new dictionary before being returned.
            return new Tuple<Dictionary<SocialReactionType, int>, int, int>(new Dictionary<SocialReactionType, int>(reactionsAmount), points, perkPoints);
        }

        private bool IsDayCorrect(int dayNumber) => Game.CurrentBakingGameService.BakingTime.CurrentDay == dayNumber;

        protected virtual void Start()
        {
            Game.SaveLoadManager.RegisterToSave(this);
        }

        protected virtual void OnDestroy()
        {
            Game.SaveLoadManager.UnregisterFromSave(this);
        }

        public ISavePack SaveYourself()
        {
            var result = new PhotoOfTheDayDataSave();
            result.Set(DataCollection);
            return result;
        }

        [Serializable]
        public class PhotoOfTheDayDataSave : ISavePack
        {
            public List<PhotoOfTheDayPictureData> DataCollection = new List<PhotoOfTheDayPictureData>();

            /// <summary>
            /// Stores a copy of each entry, so later changes to the live entries do not alter this
            /// pack; the Picture texture itself is shared, not copied.
            /// </summary>
            public void Set(List<PhotoOfTheDayPictureData> dataCollection)
            {
                foreach (PhotoOfTheDayPictureData data in dataCollection)
                {
                    DataCollection.Add(new PhotoOfTheDayPictureData(data));
                }
            }

            /// <summary>
            /// Order matters here. The collection is handed to the manager's component first, so
            /// GetPictureByReference finds each entry there, sees its Picture empty after load, and
            /// loads the saved picture by reference.
            /// </summary>
            public void AfterLoad()
            {
                TemporalSingleton<PhotoOfTheDayManager>.Me.PhotoOfTheDayDataComponent.DataCollection = DataCollection;
                foreach (PhotoOfTheDayPictureData data in DataCollection)
                {
                    data.Picture = TemporalSingleton<PhotoOfTheDayManager>.Me.PhotoOfTheDayDataComponent.GetPictureByReference(data.ReferenceToPicture);
                }
            }

            public void BeforeSave()
            { }

            /// <summary>
            /// Has no binary payload and returns false; the out values are assigned only because C#
            /// requires it.
            /// </summary>
            public bool BinaryData(out int id, out byte[] data)
            {
                data = null;
                id = int.MinValue;
                return false;
            }

            public void DeserializeBinary(Dictionary<int, byte[]> data)
            { }
        }

        [Serializable]
        public class PhotoOfTheDayPictureData
        {
            [SerializeField]
            [JsonProperty]
            private string referenceToPicture;
            [JsonIgnore]
            public string ReferenceToPicture
            {
                get { return referenceToPicture; }
                set { referenceToPicture = value; }
            }

            [SerializeField]
            [JsonProperty]
            private List<string> hashtags;
            [JsonIgnore]
            public List<string> Hashtags
            {
                get { return hashtags; }
                set { hashtags = value; }
            }

            /// <summary>
            /// Excluded from JSON and restored in AfterLoad from ReferenceToPicture.
            /// </summary>
            [SerializeField]
            [JsonIgnore]
            private Texture2D picture;
            [JsonIgnore]
            public Texture2D Picture
            {
                get { return picture; }
                set { picture = value; }
            }

            [SerializeField]
            [JsonProperty]
            private bool isPhotoOfTheDay;
            [JsonIgnore]
            public bool IsPhotoOfTheDay
            {
                get { return isPhotoOfTheDay; }
                set { isPhotoOfTheDay = value; }
            }

            [SerializeField]
            [JsonProperty]
            private int photoOfTheDayCakeId;
            [JsonIgnore]
            public int PhotoOfTheDayCakeId { 
                get { return photoOfTheDayCakeId; }
                set { photoOfTheDayCakeId = value; }
            }

            [SerializeField]
            [JsonProperty]
            private int dayNumber;
            /// <summary>
            /// Compared with the current baking day to decide whether this entry counts as today's.
            /// </summary>
            [JsonIgnore]
            public int DayNumber {
                get { return dayNumber; }
                set { dayNumber = value; }
            }

            public PhotoOfTheDayPictureData()
            { }

            /// <summary>
            /// Copies one entry for saving. Hashtags gets its own list, so the source's Hashtags
            /// must not be null, while Picture keeps the same texture reference.
            /// </summary>
            public PhotoOfTheDayPictureData(PhotoOfTheDayPictureData data)
            {
                ReferenceToPicture = data.ReferenceToPicture;
                Hashtags = new List<string>(data.Hashtags);
                Picture = data.Picture;
                IsPhotoOfTheDay = data.IsPhotoOfTheDay;
                PhotoOfTheDayCakeId = data.PhotoOfTheDayCakeId;
                DayNumber = data.DayNumber;
            }
        }
    }
}
