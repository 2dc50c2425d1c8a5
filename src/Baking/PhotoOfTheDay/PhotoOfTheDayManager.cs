/*
 * Drives photo mode. On entry it snapshots the unstacked cakes with their combined renderer
 * bounds. Every few frames it picks the cake that looks largest inside the photo frame, outlines
 * it and exposes it as CurrentSelectedCake. On exit it clears the outlines and the snapshot and
 * restores the outline fill. It also listens for the day-ending event, then pays out the photo of
 * the day's reactions and perk points from PhotoOfTheDayDataComponent's result, keeping that
 * result in CurrentPhotoOfTheDayCakeData.
 */
using CS.GUI;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;
using LanleTix;

namespace Baking.PhotoOfTheDay
{
    public class PhotoOfTheDayManager : TemporalSingleton<PhotoOfTheDayManager>
    {
        public const string CAKES_COOKIES_SCREENS_PREFIX = "cakescookies.";
        private const float DEFAULT_OUTLINE_EFFECT_FILL_AMOUNT_VALUE = 0.00f;

        /// <summary>
        /// Added to the scaled photo size to shrink the area in which a cake's center must fall. It
        /// is scaled by screen height, like the photo size.
        /// </summary>
        [SerializeField]
        private Vector2 photoAreaSizeOffset = new Vector2(-40f, -40f);
        [SerializeField]
        private float outlineEffectFillAmount = 0.25f;
        /// <summary>
        /// Update runs the cake search only on frames whose number is a multiple of this value, so
        /// 4 means one frame in four.
        /// </summary>
        [SerializeField, Range(1, 10)]
        private int frequencyOfAnalyzeImage = 4;

        /// <summary>
        /// Snapshot built by CreateCakesInstances on entering photo mode and emptied on exit; only
        /// these cakes can be highlighted.
        /// </summary>
        private List<CakeData> Cakes { get; set; } = new List<CakeData>();
        public PhotoOfTheDayHelperProcessComponent PhotoOfTheDayHelperProcessComponent { get; private set; }
        public PhotoOfTheDayDataComponent PhotoOfTheDayDataComponent { get; private set; }
        public Cake CurrentSelectedCake => SelectedInstancedObject?.Cake;
        private CakeData SelectedInstancedObject { get; set; }

        /// <summary>
        /// Set at day end; the whole value is null when there was no photo of the day or its cake
        /// was not found.
        /// </summary>
        public Tuple<Dictionary<SocialReactionType, int>, int, int> CurrentPhotoOfTheDayCakeData { get; private set; }

        protected override void Init()
        {
            base.Init();
            // DayFlow may not exist yet, so subscription waits until it does, and the check is
            // repeated inside the callback before subscribing.
            Game.Coroutines.StartWaitForPredicate(() => Game.CurrentBakingGameService?.DayFlow != null, () => {
                if (Game.CurrentBakingGameService?.DayFlow != null) Game.CurrentBakingGameService.DayFlow.StartDayEndingProcess += OnStartDayEndingProcess;
            }, 0f);
            PhotoOfTheDayHelperProcessComponent = GetComponent<PhotoOfTheDayHelperProcessComponent>();
            PhotoOfTheDayDataComponent = GetComponent<PhotoOfTheDayDataComponent>();
        }

        private void Update()
        {
            if (Time.frameCount % frequencyOfAnalyzeImage != 0) return;

            // Outside photo mode or while the baking tutorial is shown, nothing is searched and
            // the current outline stays as it was.
            if (!GUIKitchen.Me.photoMode.Active || Game.UIFacade.IsShowingBakingInGameTutorial) return;

            HighlightCake(FindMostExposedCake());
        }

        protected override void OnSingletonDestroy()
        {
            base.OnSingletonDestroy();
            if (Game.CurrentBakingGameService?.DayFlow != null) Game.CurrentBakingGameService.DayFlow.StartDayEndingProcess -= OnStartDayEndingProcess;
        }

        /// <summary>
        /// The snapshot is rebuilt before outlines are hidden, so any cake outlined before entering
        /// loses its outline.
        /// </summary>
        public void OnPhotoModeEnter()
        {
            CreateCakesInstances();
            HideOutlineOnAllCakes();
            SetCustomOutline();
        }

        /// <summary>
        /// Outlines are hidden before the snapshot is cleared, because HideOutlineOnAllCakes only
        /// reaches cakes still in it.
        /// </summary>
        public void OnPhotoModeExit()
        {
            HideOutlineOnAllCakes();
            ClearCakesInstances();
            SetDefaultOutline();
        }

        /// <summary>
        /// Grants each reaction count with the Photos source and adds Item3 as perk points; Item2,
        /// the reaction points, is not applied here.
        /// </summary>
        private void OnStartDayEndingProcess() {
            CurrentPhotoOfTheDayCakeData = PhotoOfTheDayDataComponent.GetPhotoOfTheDayResultData();
            if (CurrentPhotoOfTheDayCakeData == null) return;

            foreach (KeyValuePair<SocialReactionType, int> keyValuePair in CurrentPhotoOfTheDayCakeData.Item1)
            {
                Game.Services.GetService<BakingService>().PlayerStats.GainReaction(keyValuePair.Key, SocialReactionSource.Photos, keyValuePair.Value);
            }

            Game.Services.GetService<BakingService>().PlayerStats.ChangePerkPoints(CurrentPhotoOfTheDayCakeData.Item3);
        }

        /// <summary>
        /// Skips cakes stacked on another cake. When there is no object container it returns
        /// without clearing the previous snapshot.
        /// </summary>
        private void CreateCakesInstances()
        {
            if (Game.KitchenServices?.ObjectContainer == null)
                return;

            List<Cake> cakes = Game.KitchenServices.ObjectContainer.GetObjects<Cake>(false);

            ClearCakesInstances();

            foreach (Cake cake in cakes)
            {
                if (cake.StackingComponent.CakeIsStackedOn)
                    continue;

                Cakes.Add(new CakeData(cake));
            }
        }

        private void ClearCakesInstances()
        {
            Cakes.Clear();
        }

        /// <summary>
        /// Among cakes in front of the camera whose bounds center projects inside the photo
        /// rectangle, picks the one whose projected bounding rectangle has the largest area.
        /// Starting at -1 lets even a zero-area cake win. On equal areas the earlier cake stays
        /// selected. Returns null when no cake qualifies.
        /// </summary>
        private CakeData FindMostExposedCake()
        {
            CakeData targetCake = null;
            float maxExposurePercent = -1f;
            Rect photoRect = GetPhotoRect();
            Camera fpsCamera = FpsCamera.Me.normalCamera;

            foreach (var cake in Cakes)
            {
                Vector3 fromFPSCameraToTargetPosition = cake.Bounds.center - fpsCamera.transform.position;
                // A negative dot product means the center is behind the camera, where
                // WorldToScreenPoint still returns x and y values.
                bool IsCakeVisible = Vector3.Dot(fpsCamera.transform.forward, fromFPSCameraToTargetPosition) >= 0;
                if (!IsCakeVisible)
                    continue;

                var screenCenter = (Vector2)fpsCamera.WorldToScreenPoint(cake.Bounds.center);

                bool IsCakeCenterOnPhoto = photoRect.Contains(screenCenter);
                if (!IsCakeCenterOnPhoto)
                    continue;

                Rect cakeRect = GetScreenRect(cake.Bounds, fpsCamera);
                float cakeAreaOnScreen = cakeRect.height * cakeRect.width;

                if (cakeAreaOnScreen > maxExposurePercent)
                {
                    maxExposurePercent = cakeAreaOnScreen;
                    targetCake = cake;
                }
            }

            return targetCake;
        }

        /// <summary>
        /// The photo size is treated as a 1080-pixel-high layout and scaled by screen height. On a
        /// 1920x1080 screen with a photo size of 1000x800, the corner is ((1920-1000)/2,
        /// (1080-800)/2) = (460, 140), and with the default offset the size is 960x760. The offset
        /// shrinks width and height, while the corner comes from the unshrunk size.
        /// </summary>
        private Rect GetPhotoRect()
        {
            var photoSize = (Vector2)GUIKitchen.Me.photoMode.PhotoSize;
            float screenScale = Screen.height / 1080.0f;
            photoSize *= screenScale;

            Vector2 positionBottomLeft = new Vector2(Screen.width - photoSize.x, Screen.height - photoSize.y) / 2;
            Vector2 size = photoSize + photoAreaSizeOffset * screenScale;

            return new Rect(positionBottomLeft, size);
        }

        /// <summary>
        /// A null target removes the previous selection's outline and clears the selection.
        /// Otherwise every other snapshot cake loses its outline and the target gains one.
        /// </summary>
        private void HighlightCake(CakeData toHighlight)
        {
            // No cake found
            if (toHighlight == null)
            {
                SelectedInstancedObject?.HideOutline();
                SelectedInstancedObject = null;
                return;
            }

            // Highlight new cake and annuls previous cake
            SelectedInstancedObject = toHighlight;

            foreach (CakeData cake in Cakes)
            {
                if (cake != SelectedInstancedObject)
                    cake.HideOutline();
            }

            SelectedInstancedObject?.ShowOutline();
        }

        public void HideOutlineOnAllCakes() => Cakes.ForEach(value => value.HideOutline());

        public void SetCustomOutline()
        {
            FpsCamera.Me.OutlineEffect.fillAmount = outlineEffectFillAmount;
        }

        private void SetDefaultOutline()
        {
            FpsCamera.Me.OutlineEffect.fillAmount = DEFAULT_OUTLINE_EFFECT_FILL_AMOUNT_VALUE;
        }

        /// <summary>
        /// Projects all eight corners of the world bounds to the screen and keeps their minimum and
        /// maximum, giving the axis-aligned screen rectangle that encloses the box.
        /// </summary>
        private static Rect GetScreenRect(Bounds bounds, Camera camera)
        {
            Vector3 center = bounds.center;
            Vector3 extents = bounds.extents;

            var min = (Vector2)camera.WorldToScreenPoint(new Vector3(center.x - extents.x, center.y - extents.y, center.z - extents.z));
            var max = min;

            UpdateMinMax((Vector2)camera.WorldToScreenPoint(new Vector3(center.x + extents.x, center.y - extents.y, center.z - extents.z)), ref min, ref max);
            UpdateMinMax((Vector2)camera.WorldToScreenPoint(new Vector3(center.x - extents.x, center.y - extents.y, center.z + extents.z)), ref min, ref max);
            UpdateMinMax((Vector2)camera.WorldToScreenPoint(new Vector3(center.x + extents.x, center.y - extents.y, center.z + extents.z)), ref min, ref max);
            UpdateMinMax((Vector2)camera.WorldToScreenPoint(new Vector3(center.x - extents.x, center.y + extents.y, center.z - extents.z)), ref min, ref max);
            UpdateMinMax((Vector2)camera.WorldToScreenPoint(new Vector3(center.x + extents.x, center.y + extents.y, center.z - extents.z)), ref min, ref max);
            UpdateMinMax((Vector2)camera.WorldToScreenPoint(new Vector3(center.x - extents.x, center.y + extents.y, center.z + extents.z)), ref min, ref max);
            UpdateMinMax((Vector2)camera.WorldToScreenPoint(new Vector3(center.x + extents.x, center.y + extents.y, center.z + extents.z)), ref min, ref max);

            return new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
        }

        private static void UpdateMinMax(Vector2 point, ref Vector2 min, ref Vector2 max)
        {
            min = new Vector2((min.x >= point.x) ? point.x : min.x, (min.y >= point.y) ? point.y : min.y);
            max = new Vector2((max.x <= point.x) ? point.x : max.x, (max.y <= point.y) ? point.y : max.y);
        }

        private class CakeData
        {
            public Cake Cake { get; }

            private Renderer[] Renderers { get; }

            public Bounds Bounds { get; }

            /// <summary>
            /// Bounds are merged from all child MeshRenderers once, at construction, so they
            /// describe the cake where it stood when photo mode was entered. A cake with no
            /// MeshRenderer gets default bounds, a zero-size box at the origin.
            /// </summary>
            public CakeData(Cake cake)
            {
                Cake = cake;
                Renderers = cake.GetComponentsInChildren<MeshRenderer>();

                if (Renderers.Length == 0)
                {
                    Bounds = default;
                    return;
                }

                Bounds bounds = Renderers[0].bounds;
                for (int i = 1; i < Renderers.Length; ++i)
                    bounds.Encapsulate(Renderers[i].bounds);
                Bounds = bounds;
            }

            public void HideOutline()
            {
                // The state checks avoid repeating HideOutline or ShowCustomOutline, since
                // HighlightCake issues these calls on every analysed frame.
                if (Cake.IsOutlined())
                    Cake.HideOutline();
            }

            public void ShowOutline()
            {
                if (!Cake.IsOutlined())
                    Cake.ShowCustomOutline(true, 2);
            }
        }
    }
}
