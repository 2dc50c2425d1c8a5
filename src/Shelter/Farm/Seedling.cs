/*
 * A movable seedling that sits in a plant pot and moves through the SeedlingState stages, showing
 * one of three models for each. SetState switches between the growing, grown and monster objects.
 * A click picks up a fresh seedling, picks up a dead monster after emptying its pot, or tries to
 * slice a live monster with the active knife. Hover and movable updates are gated by state.
 * SeedlingSave stores the owner ID, the state and whether the monster is dead, so loading can
 * restore them through ApplySave.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

namespace Shelter.Farm
{
    public class Seedling : DummyMovable
    {
        [SerializeField] [Header ("Seedling")]
        private SeedlingGrowing seedlingGrowing;

        [SerializeField] private SeedlingGrown seedlingGrown;
        [SerializeField] private SeedlingMonster monster;

        [SerializeField] private BoxCollider seedlingCollider;
        [SerializeField] private BoxCollider labelCollider;

        public enum SeedlingState
        {
            Default,
            FirstDayGrown,
            Grown,
            Monster
        }

        private SeedlingState currentState = SeedlingState.Default;

        public PlantPot Owner { get; private set; }
        public int OwnerID { get; private set; }

        public SeedlingState CurrentState => currentState;

        /// <summary>
        /// Only these two states allow the base movable Update.
        /// </summary>
        public bool Harvestable =>
            currentState == SeedlingState.FirstDayGrown
            || currentState == SeedlingState.Grown;

        public SeedlingGrown Grown => seedlingGrown;
        public SeedlingMonster Monster => monster;

        /// <summary>
        /// Hover UI appears only for a seedling still in Default.
        /// </summary>
        protected override bool ShowUIHover =>
            CurrentState == SeedlingState.Default
            && base.ShowUIHover;

        public override void Awake ()
        {
            base.Awake ();
            // Links the monster back to this seedling before any state is set.
            Monster.Owner = this;
        }

        public void SetOwner (PlantPot plantPot)
        {
            Owner = plantPot;
            // An unset or destroyed pot stores -1 as the ID.
            OwnerID = plantPot ? plantPot.ID : -1;
            seedlingGrown.SetOwner (plantPot);
        }

        public void SetState (SeedlingState seedlingState)
        {
            currentState = seedlingState;

            // Only the Grown model is turned, by a whole-degree angle from -180 to 179 around the
            // vertical axis. Every change to Grown turns it again.
            if (seedlingState == SeedlingState.Grown && seedlingGrown.CanRotate)
            {
                seedlingGrown.transform.Rotate (
                    Vector3.up,
                    Random.Range (-180, 180));
            }

            // FirstDayGrown still shows the growing model; for every state exactly one of the
            // three objects is active.
            seedlingGrowing.gameObject.SetActive(seedlingState == SeedlingState.Default || seedlingState == SeedlingState.FirstDayGrown);
            
            seedlingGrown.gameObject.SetActive (
                seedlingState == SeedlingState.Grown);

            monster.gameObject
                .SetActive (seedlingState == SeedlingState.Monster);
        }

        /// <summary>
        /// Outside FirstDayGrown and Grown, the base movable logic is skipped entirely.
        /// </summary>
        public override void Update ()
        {
            if (Harvestable)
            {
                base.Update ();
            }
        }

        /// <summary>
        /// Clicks in Grown and FirstDayGrown do nothing here. A Default seedling clears its pot
        /// before being picked up. A dead monster also empties the pot container first. A live
        /// monster is handed to the slicing context instead of being picked up.
        /// </summary>
        public override void OnLeftClick ()
        {
            if (currentState == SeedlingState.Default)
            {
                //Plant Pot Should clear its ingredient slot when seedling picket up from pot
                if (Owner != null)
                {
                    Owner.Clear ();
                }

                base.OnLeftClick ();
            }
            else if (currentState == SeedlingState.Monster)
            {
                if (monster.IsDead)
                {
                    if (Owner != null)
                    {
                        //Plant Pot Should clear its ingredient slot when seedling(monster) picket up from pot
                        Owner.PlantPotContainer.Empty();
                        Owner.Clear ();
                    }

                    base.OnLeftClick ();
                }
                else
                {
                    ExecuteMonsterSlicingContext ();
                }
            }
        }

        protected override void sendInfoToHoverWindow ()
        {
            if (currentState == SeedlingState.Monster && !Monster.IsDead)
            {
                CS.GUI.GUIKitchen.Me.hoverWindow.Show (Monster);
            }
            else
            {
                base.sendInfoToHoverWindow ();
            }
        }

        protected override void hideHoverWindow ()
        {
            base.hideHoverWindow ();
            CS.GUI.GUIKitchen.Me.hoverWindow.Hide (this);
        }

        public override void OnHover (bool over, bool beforeClick,
                                      bool LookForRange = true)
        {
            // A live monster shows its own hover through DisplayOnHover instead of the base hover.
            // Each hover-in starts a new coroutine.
            if (currentState == SeedlingState.Monster && !Monster.IsDead)
            {
                if (over)
                {
                    shouldDisplayOnHover = true;
                    StartCoroutine (DisplayOnHover ());
                }
                else
                {
                    shouldDisplayOnHover = false;
                }
            }
            else
            {
                shouldDisplayOnHover = false;
                base.OnHover (over, beforeClick);
            }
        }

        public void EnableColliders()
        {
            seedlingCollider.enabled = true;
            labelCollider.enabled = true;
        }

        public void DisableColliders()
        {
            seedlingCollider.enabled = false;
            labelCollider.enabled = false;
        }

        private void ExecuteMonsterSlicingContext ()
        {
            ContextObjectData monsterContextObjectData =
                Monster.GetComponent<ContextObjectData> ();

            if (monsterContextObjectData == null)
            {
                return;
            }

            // Slicing runs only when the player holds a KnifeBetter. It passes the knife's and the
            // monster's ContextObjectData to the strategy controller; otherwise the click has no
            // effect.
            if (Player.Me.ActiveMovable != null
                && Player.Me.ActiveMovable is KnifeBetter)
            {
                ContextObjectData knifeBetterContextObjectData =
                    Player.Me.ActiveMovable.gameObject
                        .GetComponent<ContextObjectData> ();

                LanleTix.Singleton<ContextStrategyController>.Me.Execute (
                    knifeBetterContextObjectData, monsterContextObjectData);
            }
        }

        public override ISavePack SaveYourself ()
        {
            return new SeedlingSave ().Set (this);
        }

        /// <summary>
        /// Only the numeric owner ID is restored here. SetState runs first because activating the
        /// monster object runs its OnEnable, which resets IsDead. The saved flag is applied
        /// afterwards so that it sticks.
        /// </summary>
        public void ApplySave (int ownerID, SeedlingState state, bool monsterIsDead)
        {
            OwnerID = ownerID;
            SetState (state);
            Monster.ApplySaveData (monsterIsDead);
        }

        public class SeedlingSave : DummySave
        {
            public int ownerID;
            public SeedlingState state;
            public bool monsterIsDead;

            /// <summary>
            /// Expects the movable to be a Seedling. These fields are captured before the base
            /// class fills its own.
            /// </summary>
            public override MovableSave Set (IMovable movable)
            {
                Seedling seedling = movable as Seedling;

                ownerID = seedling.OwnerID;
                state = seedling.CurrentState;
                monsterIsDead = seedling.Monster.IsDead;

                return base.Set (movable);
            }

            public override IMovable AfterLoadMovable ()
            {
                Seedling seedling = base.AfterLoadMovable () as Seedling;
                seedling.ApplySave (ownerID, state, monsterIsDead);
                return seedling;
            }
        }
    }
}
