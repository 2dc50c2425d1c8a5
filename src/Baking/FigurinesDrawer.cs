/*
 * A drawer that holds a chosen figurine bundle and spawns that bundle's figure models into its
 * slots. While the drawer is hovered, a special action opens a setup UI. Its callback stores the
 * chosen bundle ID, respawns the figures and raises a baking-service event. Hover and click also
 * raise events, and a click runs the context strategy between the player's held movable and this
 * drawer. FigurinesDrawerSave stores the bundle ID and reapplies it after load, which respawns the
 * figures.
 */
using CS.GUI;
using System.Collections.Generic;
using UnityEngine;

namespace Baking
{
    public class FigurinesDrawer : Drawer, IDispenser
    {
        [HeaderAttribute("Figurines Drawer")]
        [SerializeField]
        private FigurinesDrawerSpawnData figurinesDrawerSpawnData;
        [SerializeField]
        private GameObject figurinesParent;

        /// <summary>
        /// -1 means no bundle is set; SpawnFigurinesFromBundle does nothing while it is -1.
        /// </summary>
        public int FigurinesBundleID { get; private set; } = -1;

        private ContextObjectData SelfContextObjectData { get; set; }
        public override int SavePriority
        {
            get
            {
                return 2;
            }
        }

        public override bool SaveInDefaultSave
        {
            get
            {
                return true;
            }
        }

        public override void Awake()
        {
            base.Awake();

            // May be null; OnLeftClick skips the context strategy in that case.
            this.SelfContextObjectData = this.GetComponent<ContextObjectData>();
        }

        protected virtual void Update()
        {
            // Checked every frame, but the input is read only while this drawer is the hovered
            // clickable.
            if (Game.KitchenServices.KitchenInput.hoveredClickable == this)
            {
                if (Game.Input.SpecialAction.GetButtonDown(true, "DLC_CC_UI_figdwrstp"))
                {
                    Game.Services.GetService<BakingService>()?.FigurinesDrawerEvents?.NotifyFigurinesDrawerSetupOpened(this);
                    // The callback's integer argument is used as the new bundle ID.
                    Game.UIFacade.ShowFigurinesDrawerSetup(FigurinesBundleID, (int newLooseProductID) =>
                    {
                        SetBundletID(newLooseProductID);
                        Game.Services.GetService<BakingService>()?.FigurinesDrawerEvents?.NotifyFigurinesDrawerChanged(this);
                    });
                }
            }
        }

        public void SetBundletID(int bundleID)
        {
            this.FigurinesBundleID = bundleID;
            this.SpawnFigurinesFromBundle();
        }

        /// <summary>
        /// Slot order follows the spawn data's columns and slots; each slot takes the next ID from
        /// the bundle. A bundle with fewer figures than slots leaves the remaining slots empty.
        /// </summary>
        private void SpawnFigurinesFromBundle()
        {
            // Returns before ClearDrawer, so setting -1 leaves any figures already spawned in
            // place.
            if (this.FigurinesBundleID == -1)
                return;

            // Clears first so that switching bundles does not stack models in the slots.
            ClearDrawer();
            var figurinesBundleData = Game.Configurations.Baking.DecorationItems.FindFigurinesBundleData(this.FigurinesBundleID);
            var IDsQueue = figurinesBundleData.GetIDsQueue();
            foreach (var column in this.figurinesDrawerSpawnData.FigurinesDrawerColumns)
            {
                foreach (var slot in column.FigurinesSlots)
                {
                    if (IDsQueue.Count == 0)
                        return;
                    // The figure ID's string form is used as the asset name in the DUMMY bundle.
                    var figuresAssetObject = Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.DUMMY, IDsQueue.Dequeue().ToString());
                    if (figuresAssetObject == null)
                    {
                        Debug.LogError("AssetBundle not found.");
                        // Stops spawning entirely, so every later slot stays empty after a missing
                        // asset.
                        return;
                    }
                    var figuresObject = Instantiate(figuresAssetObject, slot);
                    // Places the figure at its slot's origin.
                    figuresObject.transform.localPosition = Vector3.zero;
                }
            }
        }

        private void ClearDrawer()
        {
            foreach (var column in this.figurinesDrawerSpawnData.FigurinesDrawerColumns)
                foreach (var slot in column.FigurinesSlots)
                    foreach (Transform figure in slot)
                        Destroy(figure.gameObject);
        }

        public override void OnHover(bool over, bool beforeClick, bool LookForRange = true)
        {
            base.OnHover(over, beforeClick, LookForRange);
            Game.Services.GetService<BakingService>()?.FigurinesDrawerEvents?.NotifyFigurinesDrawerHovered(this);
        }

        public override void OnLeftClick()
        {
            base.OnLeftClick();

            if (SelfContextObjectData != null)
            {
                // With empty hands, the strategy runs with null as the player's context.
                if (Player.Me.ActiveMovable == null)
                    ContextStrategyController.Me.Execute(null, this.SelfContextObjectData);
                else
                {
                    // The held movable's ContextObjectData may be absent, in which case null is
                    // passed.
                    var playerReactableContextData = Player.Me.ActiveMovable.gameObject.GetComponent<ContextObjectData>();
                    ContextStrategyController.Me.Execute(playerReactableContextData, this.SelfContextObjectData);
                }
            }
         
            Game.Services.GetService<BakingService>()?.FigurinesDrawerEvents?.NotifyFigurinesDrawerClicked(this);
        }

        public override ISavePack SaveYourself()
        {
            return new FigurinesDrawerSave().Set(this);
        }
    }

    public class FigurinesDrawerSave : DrawerSave
    {
        /// <summary>
        /// The drawer's bundle ID; -1 when no bundle was set.
        /// </summary>
        public int ID;

        public override SwitchSave Set(Switch sw)
        {
            base.Set(sw);

            var figurinesDrawer = (FigurinesDrawer)sw;
            if (figurinesDrawer != null)
                ID = figurinesDrawer.FigurinesBundleID;

            return this;
        }

        protected override void AfterLoadSwitch(Switch sw)
        {
            // Exact type match: a subclass skips both the base restore and the bundle restore.
            if (sw.GetType() != typeof(FigurinesDrawer))
                return;

            base.AfterLoadSwitch(sw);

            var figurinesDrawer = (FigurinesDrawer)sw;
            if (figurinesDrawer != null)
                figurinesDrawer.SetBundletID(ID);
        }
    }

    [System.Serializable]
    public class FigurinesDrawerSpawnData
    {
        public int ID;
        /// <summary>
        /// Each entry is walked as a column of slot transforms, and this order is the fill order.
        /// </summary>
        public List<FigurinesDrawerRow> FigurinesDrawerColumns;
    }

    [System.Serializable]
    public class FigurinesDrawerRow
    {
        public List<Transform> FigurinesSlots;
    }
}
