/*
 * A held tool that carries portions of one cake covering, such as frosting or icing, between
 * providers and cake covering holders. While it is held and no GUI window is open, Update tries
 * three actions in order each frame: take covering from the hovered provider, take covering back
 * from the hovered holder, or apply covering to the hovered holder. The first action that succeeds
 * ends the frame. The portion count stays between 0 and maximumPortionCount, and each change
 * notifies BakingService and refreshes the visuals. Applying is delayed by a coroutine, and
 * WaitingForSetupCovering blocks further apply and remove actions until the animation delay has
 * passed.
 */
using System.Collections;
using UnityEngine;

namespace Baking
{
    public class CakeCoveringDecorationTool : MovableTool, ICakeCoveringTool, IDecorationTool
    {
        /// <summary>
        /// Always Frosting, whatever covering type the tool is carrying.
        /// </summary>
        public DecorationPhase AssignDecorationPhase
        {
            get
            {
                return DecorationPhase.Frosting;
            }
        }

        public CakeCoveringDefinitionInstance CurrentCoveringDefinitionInstance { get; private set; }

        public int CurrentPortionCount { get; private set; }

        public bool IsFull
        {
            get
            {
                return this.CurrentPortionCount == this.maximumPortionCount;
            }
        }

        public bool IsEmpty
        {
            get
            {
                return this.CurrentPortionCount == 0;
            }
        }

        /// <summary>
        /// Both hover properties read the same last-hovered object. Each is null when that object
        /// does not implement the interface.
        /// </summary>
        private ICakeCoveringProvider CurrentCakeCoveringProvider
        {
            get
            {
                return Game.KitchenServices.KitchenInput.LastHovered as ICakeCoveringProvider;
            }
        }

        private ICakeCoveringHolder CurrentCakeCoveringHolder
        {
            get
            {
                return Game.KitchenServices.KitchenInput.LastHovered as ICakeCoveringHolder;
            }
        }

        private ICakeCoveringHolder LastCakeHolderOnClick { get; set; }

        private bool WaitingForSetupCovering { get; set; }

        private bool IsHeldByPlayer
        {
            get
            {
                return Player.Me.ActiveTool == this;
            }
        }

        /// <summary>
        /// True whenever a definition is set, whatever the portion count.
        /// </summary>
        public bool CanHoldMorePortions
        {
            get
            {
                return this.CurrentCoveringDefinitionInstance != null;
            }
        }

        /// <summary>
        /// Provider, removal and application are tried in this order, so a frame that takes from a
        /// provider never also applies covering.
        /// </summary>
        public override void Update()
        {
            base.Update();
            if (CS.GUI.GUIGenericWindow.AnyWindowActive)
            {
                return;
            }
            if (this.TryTakeCoveringFromProvider())
            {
                return;
            }
            if (this.TryRemoveCoveringFromHolder())
            {
                return;
            }
            this.TryApplyCoveringToHolder();
        }

        /// <summary>
        /// Registers with the save manager before the first visual refresh.
        /// </summary>
        public override void Awake()
        {
            base.Awake();
            Game.SaveLoadManager.RegisterToSave(this);
            this.UpdateVisuals();
        }

        public void ClearCurrentCakeCoveringDefinition()
        {
            this.CurrentCoveringDefinitionInstance = null;
            this.CurrentPortionCount = 0;
            Game.Services.GetService<BakingService>()?.OthersEvents.NotifyCoveringDecorationToolChanged(this);
            this.UpdateVisuals();
        }

        /// <summary>
        /// A non-null instance is locked and fills the tool to the maximum. A null argument clears
        /// the definition but leaves the portion count unchanged. The spawn sound plays in both
        /// cases.
        /// </summary>
        public void SetCakeCovering(CakeCoveringDefinitionInstance cakeCoveringDefinitionInstance)
        {
            this.CurrentCoveringDefinitionInstance = cakeCoveringDefinitionInstance;
            if (this.CurrentCoveringDefinitionInstance != null)
            {
                this.CurrentCoveringDefinitionInstance.Lock();
                this.CurrentPortionCount = this.maximumPortionCount;
            }
            Game.Services.GetService<BakingService>()?.OthersEvents.NotifyCoveringDecorationToolChanged(this);
            this.PlaySound(this.spawnCakeCoveringSound);
            this.UpdateVisuals();
        }

        /// <summary>
        /// Clamps to the valid range. Example: with a maximum of 4, 6 becomes 4 and -1 becomes 0.
        /// The call is ignored while no definition is set.
        /// </summary>
        public void SetPortionCount(int portionCount)
        {
            if (this.CurrentCoveringDefinitionInstance != null)
            {
                this.CurrentPortionCount = Mathf.Clamp(portionCount, 0, this.maximumPortionCount);
                Game.Services.GetService<BakingService>()?.OthersEvents.NotifyCoveringDecorationToolChanged(this);
                this.UpdateVisuals();
            }
        }

        public override MovableSave SaveMovable()
        {
            return new CakeCoveringDecorationTool.CakeCoveringDecorationToolSave().Set(this);
        }

        protected override void sendInfoToHoverWindow()
        {
            CS.GUI.GUIKitchen.Me.hoverWindow.Show(this);
        }

        /// <summary>
        /// Takes covering from the hovered provider on a click. It is skipped when the tool is full
        /// or not held, and when a non-empty tool holds a different covering.
        /// </summary>
        private bool TryTakeCoveringFromProvider()
        {
            if (CS.GUI.GUIGenericWindow.AnyWindowActive || this.IsFull)
            {
                return false;
            }
            CakeCoveringDefinitionInstance hoveredProviderCovering = this.CurrentCakeCoveringProvider?.GetCakeCoveringDefinitionInstance() ?? null;
            if (hoveredProviderCovering == null || !this.IsHeldByPlayer)
            {
                return false;
            }
            if (!this.IsEmpty && this.CurrentCoveringDefinitionInstance != null && !this.CurrentCoveringDefinitionInstance.IsSameAs(hoveredProviderCovering))
            {
                return false;
            }
            if (Game.Input.LeftClick.GetButtonDown(true, "DLC_CC_UI_sptl_intact1"))
            {
                // The provider decides what the tool receives. This method only sends the
                // notification afterwards.
                this.CurrentCakeCoveringProvider.ApplyCakeCoveringToTool(this);
                Game.Services.GetService<BakingService>()?.OthersEvents.NotifyCoveringDecorationToolChanged(this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Applies covering to an empty, modifiable hovered holder. CanModifyCoveringHolder comes
        /// before CoveringHolderIsEmpty so the holder is known to be non-null before it is
        /// dereferenced.
        /// </summary>
        private bool TryApplyCoveringToHolder()
        {
            if (this.CurrentCoveringDefinitionInstance == null || !this.IsHeldByPlayer || !this.CanModifyCoveringHolder() || !this.CoveringHolderIsEmpty() || this.IsEmpty)
            {
                return false;
            }
            // A partly filled tool must hold at least the holder's portion size, while a full tool
            // is always allowed. Example: with a maximum of 4, a count of 3 against a size of 4 is
            // refused.
            if ((!this.IsFull && this.CurrentCakeCoveringHolder.CoveringPortionSize > this.CurrentPortionCount) || this.WaitingForSetupCovering)
            {
                return false;
            }
            this.toolVisuals?.HighlightPortions(this.CurrentCakeCoveringHolder.CoveringPortionSize);
            // The highlight is cleared at the end of every frame, so it is visible only on frames
            // where these checks pass.
            Game.Coroutines.StartWaitForEndOfFrame(delegate
            {
                this.toolVisuals?.ClearHighlight();
            });
            if (Game.Input.LeftClick.GetButtonDown(true, this.GetSpreadLocalizationKey()))
            {
                this.toolVisuals.TriggerApplyAnimation();
                // The holder is captured now because the hover target may change during the setup
                // delay.
                this.LastCakeHolderOnClick = this.CurrentCakeCoveringHolder;
                this.WaitingForSetupCovering = true;
                base.StartCoroutine(this.SetupCovering());
                LanleTix.TemporalSingleton<BakingStatisticCounter>.Me.Data.CoveringUse++;
                Game.Services.GetService<BakingService>()?.OthersEvents.NotifyCoveringDecorationToolChanged(this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// After the first delay, it gives the captured holder a data-only clone and subtracts that
        /// holder's portion size, clamped at 0. Example: 4 minus 3 leaves 1. The definition is
        /// dropped once the count reaches 0. The second delay keeps the tool blocked while the
        /// animation finishes.
        /// </summary>
        private IEnumerator SetupCovering()
        {
            yield return new WaitForSeconds(this.delayForSetupCovering);
            this.LastCakeHolderOnClick.SetCakeCovering(CurrentCoveringDefinitionInstance.CreateDataOnlyClone());
            this.PlaySound(this.setCoveringOnCakeSound);
            this.CurrentPortionCount = Mathf.Clamp(this.CurrentPortionCount - this.LastCakeHolderOnClick.CoveringPortionSize, 0, this.maximumPortionCount);
            if (this.CurrentPortionCount == 0)
            {
                this.CurrentCoveringDefinitionInstance = null;
            }
            this.UpdateVisuals();
            Game.Services.GetService<BakingService>()?.OthersEvents.NotifyCoveringDecorationToolChanged(this);
            yield return new WaitForSeconds(this.delayForAnimationSetupCovering);
            this.WaitingForSetupCovering = false;
            yield break;
        }

        /// <summary>
        /// Covering types other than frosting and icing get an empty key.
        /// </summary>
        private string GetSpreadLocalizationKey()
        {
            switch (this.CurrentCoveringDefinitionInstance.CakeCoveringType)
            {
                case CakeCoveringType.Frosting:
                    return "DLC_CC_UI_spread_frosting";
                case CakeCoveringType.Icing:
                    return "DLC_CC_UI_spread_icing";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Takes a covering back from the hovered holder on a click. It is blocked when the tool is
        /// full or a setup is pending. A non-empty tool must carry the same covering as the holder.
        /// </summary>
        private bool TryRemoveCoveringFromHolder()
        {
            if (!this.CanModifyCoveringHolder() || this.CoveringHolderIsEmpty() || !this.IsHeldByPlayer || this.WaitingForSetupCovering || this.IsFull)
            {
                return false;
            }
            CakeCoveringDefinitionInstance holderInstance = this.CurrentCakeCoveringHolder.CakeCoveringDefinitionInstance;
            if ((!this.IsEmpty && !this.CurrentCoveringDefinitionInstance.IsSameAs(holderInstance)) || !Game.Input.LeftClick.GetButtonDown(true, "DLC_CC_UI_sptl_intact1"))
            {
                return false;
            }
            // Any excess over the maximum is lost. Example: a count of 2 plus a portion size of 3
            // with a maximum of 4 gives 4.
            this.CurrentPortionCount = Mathf.Clamp(this.CurrentPortionCount + this.CurrentCakeCoveringHolder.CoveringPortionSize, 0, this.maximumPortionCount);
            // The holder's instance is read before RemoveCakeCovering runs.
            this.CurrentCoveringDefinitionInstance = this.CurrentCakeCoveringHolder.CakeCoveringDefinitionInstance;
            this.CurrentCakeCoveringHolder.RemoveCakeCovering();
            this.UpdateVisuals();
            Game.Services.GetService<BakingService>()?.OthersEvents.NotifyCoveringDecorationToolChanged(this);
            return true;
        }

        /// <summary>
        /// Dereferences the hovered holder, so callers must ensure it is non-null first.
        /// </summary>
        public bool CoveringHolderIsEmpty()
        {
            return this.CurrentCakeCoveringHolder.CakeCoveringDefinitionInstance == null;
        }

        private bool CanModifyCoveringHolder()
        {
            return this.CurrentCakeCoveringHolder != null && this.CurrentCakeCoveringHolder.CanModifyCovering;
        }

        private void UpdateVisuals()
        {
            this.toolVisuals?.UpdateVisuals(this.CurrentCoveringDefinitionInstance, this.CurrentPortionCount);
        }

        /// <summary>
        /// Null or empty sound names are skipped.
        /// </summary>
        private void PlaySound(string soundName)
        {
            if (!string.IsNullOrEmpty(soundName))
            {
                DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget(soundName, base.transform, 1f, default(float?), 0f, null, null);
            }
        }

        [SerializeField]
        private CakeCoveringDecorationToolVisuals toolVisuals;

        [SerializeField]
        private float delayForSetupCovering = 1.5f;

        [SerializeField]
        private float delayForAnimationSetupCovering = 1f;

        [SerializeField]
        private int maximumPortionCount = 4;

        [SerializeField]
        private string spawnCakeCoveringSound;

        [SerializeField]
        private string setCoveringOnCakeSound;

        /// <summary>
        /// Saves the covering definition and portion count. On load it restores them with
        /// SetCakeCovering followed by SetPortionCount. The order matters because SetCakeCovering
        /// fills the tool to the maximum and SetPortionCount does nothing until a definition is
        /// set.
        /// </summary>
        [System.Serializable]
        private class CakeCoveringDecorationToolSave : ToolSave
        {
            public override MovableSave Set(IMovable movable)
            {
                base.Set(movable);
                // If the movable is not this tool type, the saved values are null and 0.
                this.cakeCoveringDefinitionInstance = (movable as CakeCoveringDecorationTool)?.CurrentCoveringDefinitionInstance ?? null;
                this.currentPortionCount = (movable as CakeCoveringDecorationTool)?.CurrentPortionCount ?? 0;
                return this;
            }

            public override IMovable AfterLoadMovable()
            {
                CakeCoveringDecorationTool result = base.AfterLoadMovable() as CakeCoveringDecorationTool;
                if (result != null)
                {
                    result.SetCakeCovering(this.cakeCoveringDefinitionInstance);
                    result.SetPortionCount(this.currentPortionCount);
                }
                return result;
            }

            public CakeCoveringDefinitionInstance cakeCoveringDefinitionInstance;

            public int currentPortionCount = 4;
        }
    }
}
