/*
 * A movable dummy baking form with several dough slots. The player can drop dough into the first
 * empty slot, pick a cake into the hand or a held container, and use a cake thermometer on it.
 * Awake gathers and initialises the slots found among its children. The serialized slot collection
 * is used to find empty, cake-filled or ID-matched slots. Saving records one entry per slot in
 * that collection, and after all movables load, each entry is applied to the slot with the same
 * ID. Hover display is suppressed while the form is attached to the movable in hand.
 */
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Baking
{
    public class DummyBakingForm : DummyMovable, IBakingForm
    {
        #region Serialized Fields

        [SerializeField] private BakingFormDoughSlotCollection bakingFormDoughSlotCollection;
        #endregion

        #region Private Fields
        List<BakingFormDoughSlot> slots = new List<BakingFormDoughSlot>(); 
        #endregion
        public List<BakingFormDoughSlot> DoughSlots => slots;
        public int FormID => id;
        public FormType FormType => FormType.Dummy;

        /// <summary>
        /// Null unless the held movable is raw dough.
        /// </summary>
        private IRawDough PlayerHandDough => Player.Me.ActiveMovable as IRawDough;

        public BakingFormDoughSlotCollection BakingFormDoughSlotCollection => bakingFormDoughSlotCollection;
        public override bool CanDump => true;
		public override MovableSave SaveMovable()
		{
            return new DummyBakingFormSave().Set(this);
		}

        #region Click
        public override void OnLeftClick()
        {
            // With dough in hand and a free slot, the dough goes in. Otherwise the click tries the
            // thermometer on a cake in view and falls back to the base click only when that
            // returns false.
            var freeSlot = bakingFormDoughSlotCollection.FindEmptySlot();
            if (PlayerHandDough != null && freeSlot != null)
            {
                freeSlot.InteractWithDough(PlayerHandDough);
            }
            else if (!CakeThermometer.TryTriggerThermometerAction(TryFindCake()))
            {
                base.OnLeftClick();
            }
        }

        private Cake TryFindCake()
        {
            // Casts 3 units along the camera view.
            RaycastHit[] results = Physics.RaycastAll(Camera.main.transform.position, Camera.main.transform.forward, 3, LayerMask.GetMask("Paintable"));
            // Returns the first hit carrying a Cake, in the order RaycastAll returns them, or null
            // if none does.
            foreach (var result in results)
            {
                Cake cake = MovableBackup.TryGetComponent<Cake>(result.collider.gameObject);
                if (cake != null)
                {
                    return cake;
                }
            }

            return null;
        }
        #endregion

        #region Unity Cycle
        public override void Awake()
        {
            base.Awake();
            // Slots are gathered from child components at Awake, replacing the initial empty list.
            slots = GetComponentsInChildren<BakingFormDoughSlot>().ToList();

            slots.ForEach(slot =>
            {
                slot.Init(this.FormType, this.id);
            });

            slots.ForEach(slot =>
            {
                // Unlike ContainerBakingForm, cakes here may be picked into a container.
                slot.AllowPickToContainer = true;
            });
        }

        public override void Update()
        {
            base.Update();
            ProcessUpdate();
        }
        #endregion

        #region Update

        private void ProcessUpdate()
        {
            // Acts only on the slot returned by FindCakeFilledSlot, and does nothing unless this
            // form is hovered and that slot exists.
            var cake = bakingFormDoughSlotCollection.FindCakeFilledSlot();
            if (Game.KitchenServices.KitchenInput.hoveredClickable != this || cake == null)
                return;

            // A held container takes priority over an empty hand. Each branch returns, so a frame
            // performs at most one pickup.
            if (Player.Me.ActiveContainer != null && Game.Input.SpecialAction.GetButtonDown(true, "DLC_CC_tltp_pstrpckup"))
            {
                cake.PickCurrentCakeToContainer();
                return;
            }

            if (Player.Me.ActiveMovable == null && Game.Input.SpecialAction.GetButtonDown(true, "DLC_CC_tltp_pstrpckup"))
            {
                cake.PickCurrentCakeToPlayerHand();
                return;
            }

            if (CakeThermometer.IsCakeThermometerInHand() != null && CakeThermometer.IsCakeThermometerActionAvailable(this.TryFindCake()))
            {
                Game.Input.LeftClick.GetButtonDown(true, "DLC_CC_tmpthm_insert");
            }
        }
        #endregion

        #region Hover
        public override void OnHover(bool over, bool beforeClick, bool LookForRange = true)
        {
            // No hover while pickup is blocked. While attached to the held movable, the base hover
            // is called with all flags false.
            if (cantPickup)
                return;

            if (!IsAttachedToMovableInHand)
            {
                ShowOnHover(over, beforeClick);
            }
            else
            {
                base.OnHover(false, false, false);
            }
        }


        protected override void sendInfoToHoverWindow()
        {
            if (!IsAttachedToMovableInHand)
            {
                CS.GUI.GUIKitchen.Me.hoverWindow.Show(this);
            }
        }
        #endregion

        /// <summary>
        /// Dough can go into the first empty slot only if that slot exists, is at a valid angle and
        /// is not blocked. With no empty slot, this returns false.
        /// </summary>
        public bool CanInteractWithFirstEmptyDoughSlot()
        {
            var slot = this.BakingFormDoughSlotCollection.FindEmptySlot();
            if (slot == null)
            {
                return false;
            }

            return slot.IsValidAngle() && !slot.DoughInsertionBlocked;
        }


        #region Save Load
        [System.Serializable]
        public class DummyBakingFormSave : DummySave, ILoadActionsHandler
        {
            public List<BakingFormDoughSlotSave> bakingFormDoughSlotSaves = new List<BakingFormDoughSlotSave>();

            #region IContainerPlaceable
            [JsonIgnore]
            public DummyBakingForm CreatedDummyBakingForm { get; set; }
            #endregion

            #region IMovableSaveData
            public override MovableSave Set(IMovable movable)
            {
                base.Set(movable);
                var dummyBakingForm = movable as DummyBakingForm;
                if (dummyBakingForm != null && dummyBakingForm.bakingFormDoughSlotCollection != null)
                {
                    // One save entry per slot in the serialized collection, in its order.
                    foreach (var bakingFormDoughSlot in dummyBakingForm.bakingFormDoughSlotCollection.SlotCollection)
                    {
                        this.bakingFormDoughSlotSaves.Add(new BakingFormDoughSlotSave(bakingFormDoughSlot));
                    }
                }

                return this;
            }

            public override IMovable AfterLoadMovable()
            {
                CreatedDummyBakingForm = base.AfterLoadMovable() as DummyBakingForm;
                return CreatedDummyBakingForm;
            }

            public virtual void HandleAfterLoadAll()
            {
                if (CreatedDummyBakingForm != null && CreatedDummyBakingForm.bakingFormDoughSlotCollection != null)
                {
                    foreach (var doughSlotSave in this.bakingFormDoughSlotSaves)
                    {
                        // Entries are matched back by slot ID, and an ID with no matching slot is
                        // skipped.
                        CreatedDummyBakingForm.bakingFormDoughSlotCollection.FindByID(doughSlotSave.bakingFormDoughSlotID)?.ApplySave(doughSlotSave);
                    }
                }

                CreatedDummyBakingForm = null;
            }

            public void UpdateSlotCakeID(int oldID, int newId)
            {
                // Only the first entry holding oldID is rewritten.
                BakingFormDoughSlotSave foundSaveData = bakingFormDoughSlotSaves.FirstOrDefault(slotData => slotData.bakingFormDoughSlotCakeID == oldID);
                if (foundSaveData != null)
                {
                    foundSaveData.bakingFormDoughSlotCakeID = newId;
                }
            }
            #endregion
        }
        #endregion
    }
}
