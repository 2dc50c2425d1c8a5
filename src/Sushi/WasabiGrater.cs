/*
 * A movable grater tool that starts the wasabi grating minigame and holds grated wasabi until it
 * is collected. A left click while holding the part with id 6026 starts grating through the
 * context strategy controller, but only if the grater is empty and upright; other clicks fall back
 * to the base tool. The grated state and amount are saved with the tool and restored after
 * loading.
 */
using CS.GUI;
using UnityEngine;
using LanleTix;

namespace Sushi {
    public class WasabiGrater : MovableTool {
        private const string COLLECT_WASABI_HINT_LOC_ID = "DLC_Sushi_collectWasabi";

        [SerializeField]
        private float degreesTolerance = 10f;

        [Header("Wasabi Creation Stand")]
        [SerializeField]
        private WasabiGraterContextController contextController;
        [SerializeField]
        private WasabiGraterVisuals visuals;

        public WasabiGraterContextController ContextController => contextController;
        public bool ContainsGratedWasabi { get; set; }
        public float AmountToReceiveForGrating { get; set; }

        public override void Awake() {
            base.Awake();
            Game.SaveLoadManager.RegisterToSave(this);
        }

        protected override void TryDisplayHint() {
            base.TryDisplayHint();
            // The collect hint shows in two cases: the grater is hovered while a container is
            // held, or the grater is held while a container is hovered.
            if (IsHovered
                && Player.Me.ActiveContainer != null
                && CollectWasabiStrategy.CanCollectWasabi(this, Player.Me.ActiveContainer)) {
                Game.Input.LeftClick.ShowUIHint(COLLECT_WASABI_HINT_LOC_ID);
            }

            if (Player.Me.ActiveTool == this
                && Game.KitchenServices.KitchenInput.hoveredClickable is Container container
                && CollectWasabiStrategy.CanCollectWasabi(this, container)) {
                Game.Input.LeftClick.ShowUIHint(COLLECT_WASABI_HINT_LOC_ID);
            }
        }

        public override void OnLeftClick() {
            if (Player.Me.ActivePart != null && Player.Me.ActivePart.ID == 6026) {
                // If part 6026 is held but grating is not allowed, the click does nothing, because
                // base.OnLeftClick is not reached.
                if (CanStartGrating()) {
                    var contextObjectData = gameObject.GetComponent<ContextObjectData>();
                    StartGrating(contextObjectData);
                }
            }
            else {
                base.OnLeftClick();
            }
        }

        private bool CanStartGrating() {
            if (ContainsGratedWasabi) {
                return false;
            }

            Vector3 upVector = Vector3.up;
            Vector3 toolUpVector = transform.up;
            // Upright means the tool's up axis lies within degreesTolerance of world up. With the
            // default of 10, a 12 degree tilt refuses grating.
            return Mathf.Abs(Vector3.Angle(upVector, toolUpVector)) <= degreesTolerance;
        }

        private void StartGrating(ContextObjectData destObjectData) {
            var productPartContextData =
                Player.Me.ActiveMovable.gameObject.GetComponent<ContextObjectData>();
            // Runs the context strategy from the held movable's context data to this grater's
            // context data.
            ContextStrategyController.Me.Execute(productPartContextData, destObjectData);
        }

        public override MovableSave SaveMovable() {
            return new WasabiGraterSavePack().Set(this);
        }

        public void Clear() {
            // AmountToReceiveForGrating is left unchanged here.
            ContainsGratedWasabi = false;
            visuals.Clear();
        }

        private void LoadSave(WasabiGraterSavePack save) {
            ContainsGratedWasabi = save.containsGratedWasabi;
            AmountToReceiveForGrating = save.amountToReceiveForGrating;
            // Visuals are refreshed after the state is restored, so the loaded grater shows its
            // painted mask.
            visuals.UpdateMaterials();
        }

        [System.Serializable]
        private class WasabiGraterSavePack : ToolSave {
            public bool containsGratedWasabi;
            public float amountToReceiveForGrating;

            public override MovableSave Set(IMovable movable) {
                base.Set(movable);
                var typedMovable = (WasabiGrater)movable;
                containsGratedWasabi = typedMovable.ContainsGratedWasabi;
                amountToReceiveForGrating = typedMovable.AmountToReceiveForGrating;

                return this;
            }

            public override IMovable AfterLoadMovable() {
                var movableSave = base.AfterLoadMovable();
                ((WasabiGrater)movableSave).LoadSave(this);

                return movableSave;
            }
        }
    }
}
