/*
 * A held filling tool that carries filling of one product up to a maximum capacity, fills cakes
 * from it, and uses DOTween to animate a trigger and piston between configured setup transforms.
 * AddFilling raises the amount and sets the product. FillCake stamps the product on a cake,
 * subtracts the cake's filling value and raises a cake event. EmptyContent plays the empty
 * animation, reports the poured amount and resets to empty with product -1. Snapping places the
 * tool so its needle lands on a given world point, and Awake registers the tool for saving.
 */
using CS.GUI;
using DG.Tweening;
using UnityEngine;

namespace Baking
{
    public class FillingDecorationTool : MovableTool, IDecorationTool
    {
        [HeaderAttribute("Filling Decoration Toool")]
        [SerializeField]
        private Transform helperTransform;

        [SerializeField]
        private Transform needleSnapPosition;

        [SerializeField]
        private GameObject triggerGameObject;
        [SerializeField]
        private Transform triggerFillBeginSetup;
        [SerializeField]
        private Transform triggerFillEndSetup;

        [SerializeField]
        private GameObject pistonGameObject;
        [SerializeField]
        private Transform pistonFilledSetup;
        [SerializeField]
        private Transform pistonEmptySetup;
        [SerializeField]
        private GameObject puringGUISpawnSpot;

        [SerializeField]
        private float maxCapacity;
        public float MaxCapacity
        {
            get => this.maxCapacity;
        }

        public float CurrentCapacity { get; set; }

        /// <summary>
        /// Example: with a maximum of 100 and 30 held, 70 is left.
        /// </summary>
        public float LeftCapacity { get => this.MaxCapacity - this.CurrentCapacity; }

        public bool IsEmpty => this.CurrentCapacity <= 0f;

        /// <summary>
        /// -1 means no product; EmptyContent sets it back to -1.
        /// </summary>
        public int ProductID { get; set; } = -1;

        /// <summary>
        /// The target starts from the piston's present local position, not a fixed base, and logs a
        /// warning with the emptied fraction on every read.
        /// </summary>
        public Vector3 CurrentPistonPosition
        {
            get
            {
                var currentPistonLocalPosition = this.pistonGameObject.transform.localPosition;
                Debug.LogWarning($"Current percent: {this.CurrentCapacityPercent}");

                float summaryHeight = this.pistonFilledSetup.localPosition.y - this.pistonEmptySetup.localPosition.y;
                float currentHeight = summaryHeight * this.CurrentCapacityPercent;

                // Example: filled y 0, empty y 0.2 and 25 of 100 held give a height of -0.2 and an
                // offset of -0.15, so y rises by 0.15 toward the empty setup, then is clamped
                // between the two setups.
                currentPistonLocalPosition.y -= currentHeight;
                currentPistonLocalPosition.y = Mathf.Clamp(currentPistonLocalPosition.y, 
                    this.pistonFilledSetup.localPosition.y, 
                    this.pistonEmptySetup.localPosition.y);
                return currentPistonLocalPosition;
            }
        }

        public Vector3 CurrentPistonFillPosition
        {
            // Lerps from the empty setup (t=0) to the filled setup (t=1) by the fraction full; 25
            // of 100 lands a quarter of the way. Vector3.Lerp clamps t to 0–1.
            get => Vector3.Lerp(this.pistonEmptySetup.localPosition, this.pistonFilledSetup.localPosition, this.CurrentPercentCapacity);
        }

        public Quaternion CurrentPistionFillRotation
        {
            // Quaternion.Lerp also clamps t, so the rotation stays between the two setup
            // rotations.
            get => Quaternion.Lerp(this.pistonEmptySetup.localRotation, this.pistonFilledSetup.localRotation, this.CurrentPercentCapacity);
        }

        public float CurrentPercentCapacity
        {
            // The fraction full, 0 when empty and 1 at capacity.
            get => this.CurrentCapacity / this.MaxCapacity;
        }

        public float CurrentCapacityPercent
        {
            // The fraction emptied; the ×100 and /100 cancel. Example: 25 of 100 gives 1 − 0.25 =
            // 0.75.
            get => 1f - ((this.CurrentCapacity * 100f / maxCapacity) / 100f);
        }

        public DecorationPhase AssignDecorationPhase => DecorationPhase.Filling;

        private const float fillDuration = 1f;

        public override void Awake()
        {
            base.Awake();
            Game.SaveLoadManager.RegisterToSave(this);
        }

        /// <summary>
        /// The hover window shows the current amount held.
        /// </summary>
        protected override void sendInfoToHoverWindow() =>
            GUIKitchen.Me.hoverWindow.Show(this, this.CurrentCapacity);

        public Vector3 GetPositionForSnapping(Vector3 snapWorldPosition, Quaternion rotation)
        {
            // Rotating the helper to the target rotation lets TransformVector turn the needle's
            // local offset into a world offset (with the helper's scale). Subtracting that offset
            // from the snap point gives the tool position that puts the needle on the point.
            this.helperTransform.transform.rotation = rotation;
            return snapWorldPosition - this.helperTransform.TransformVector(this.needleSnapPosition.localPosition);
        }

        public void PlayFillAnimation(float time)
        {
            this.triggerGameObject.transform.DOLocalMove(this.triggerFillEndSetup.localPosition, time);
            this.triggerGameObject.transform.DOLocalRotate(this.triggerFillEndSetup.localRotation.eulerAngles, time);
            // CurrentPistonPosition is evaluated once, when the tween is created, relative to
            // where the piston is then.
            this.pistonGameObject.transform.DOLocalMove(this.CurrentPistonPosition, time);
            this.pistonGameObject.transform.DOLocalRotate(this.CurrentPistionFillRotation.eulerAngles, time);
        }

        public void PlayCareOutAnimation(float time)
        {
            this.triggerGameObject.transform.DOLocalMove(this.triggerFillEndSetup.localPosition, time);
            this.triggerGameObject.transform.DOLocalRotate(this.triggerFillEndSetup.localRotation.eulerAngles, time);
            // Unlike the fill animation, the piston goes all the way to the empty setup.
            this.pistonGameObject.transform.DOLocalMove(this.pistonEmptySetup.localPosition, time);
            this.pistonGameObject.transform.DOLocalRotate(this.pistonEmptySetup.localRotation.eulerAngles, time);
        }

        public void PlayBackToNormalAnimation(float time)
        {
            // The trigger returns to its begin setup and the piston to its filled setup.
            this.BackTrigerToNormal(time);
            this.pistonGameObject.transform.DOLocalMove(this.pistonFilledSetup.localPosition, time);
            this.pistonGameObject.transform.DOLocalRotate(this.pistonFilledSetup.localRotation.eulerAngles, time);
        }

        public void BackTrigerToNormal(float time)
        {
            this.triggerGameObject.transform.DOLocalMove(this.triggerFillBeginSetup.localPosition, time);
            this.triggerGameObject.transform.DOLocalRotate(this.triggerFillBeginSetup.localRotation.eulerAngles, time);
        }

        public void PlayFillToolAnimation(float time)
        {
            // Moves to the absolute lerped fill position instead of the relative offset used by
            // PlayFillAnimation.
            this.pistonGameObject.transform.DOLocalMove(this.CurrentPistonFillPosition, time);
            this.pistonGameObject.transform.DOLocalRotate(this.CurrentPistionFillRotation.eulerAngles, time);
        }

        public void FillCake(Cake cake)
        {

            // Replaces the cake's filling product with the tool's product, whatever the cake had
            // before.
            cake.FillingProductID = ProductID;
            CurrentCapacity -= cake.FillingValue;

            Game.Services.GetService<BakingService>().CakeEvents.NotifyCakeFillingChanged(cake);
        }

        public void AddFilling(float value, FillingContainerComponent configData)
        {
            this.CurrentCapacity += value;
            // The product is replaced by the last container's product, so after mixing only the
            // latest ID is kept.
            this.ProductID = configData.ProductID;
        }

        public void ShowPouringWindow(float quantity, bool outOfContainer)
        {
            // Reports only when the pouring GUI exists.
            if (GUIKitchen.Me.pouring)
                GUIKitchen.Me.pouring.ReportDelta(quantity, this.puringGUISpawnSpot, true, outOfContainer);
        }

        public void EmptyContent()
        {
            this.PlayCareOutAnimation(1f);
            // Must run before the next line zeroes the amount, because it reports the amount being
            // poured out.
            this.ShowPouringWindow(this.CurrentCapacity, true);
            this.CurrentCapacity = 0;
            this.ProductID = -1;
        }

        public override MovableSave SaveMovable()
        {
            return new FillingDecorationToolSave().Set(this);
        }
    }
}
