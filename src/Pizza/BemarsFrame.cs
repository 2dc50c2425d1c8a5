/*
 * A clickable frame that holds a drawer of bemars. It connects a BemarsDrawer mover to a
 * VirtualDrawer model built over the frame's child DrawerSpawnPoints. Awake subscribes to
 * move-end, collects the spawn points, creates the virtual drawer when none exists and registers
 * the frame with the kitchen object container; Start then hands the virtual drawer to the mover. A
 * click advances the drawer only when three conditions hold. The mover must allow it, nothing may
 * block the next position, and the player must not be holding a bemar unless the drawer is locked
 * in its stand. When a move ends, each bemar in a spawn point re-checks its decoration stand.
 */
using CS.GUI;
using DG.Tweening;
using UnityEngine;
using LanleTix;

namespace Pizza
{
    public class BemarsFrame : Clickable
    {
        public bool Pushable
        {
            get
            {
                if (drawerMover == null)
                    return false;
                // The drawer counts as blocked if any IMovable or the player would collide with it
                // at its next position.
                return !drawerMover.CheckCollisionAtNextPosition(new[] { typeof(IMovable), typeof(Player) });
            }
        }

        bool ShowMoveInput
        {
            get
            {
                if (drawerMover == null)
                    return false;
                return drawerMover.CanBeMoved;
            }
        }

        bool PlayerHasBemarsInHand
        {
            get
            {
                return Player.Me.ActiveMovable is BemarBase;
            }
        }

        public bool CantBeMovedDueToBemarInHands
        {
            get
            {
                // True in exactly the case CanBeMoved rejects for carrying a bemar: movement is
                // otherwise offered, the drawer is not locked in its stand, and a bemar is in
                // hand.
                return ShowMoveInput && !drawerMover.IsLockedInStand && PlayerHasBemarsInHand;
            }
        }
        
        public bool CanBeMoved
        {
            get
            {
                // Always false here.
                if (!ShowMoveInput)
                    return ShowMoveInput;
                
                return drawerMover.IsLockedInStand || !PlayerHasBemarsInHand;
            }
        }

        [SerializeField, Space(50)]
        private BemarsDrawer drawerMover;
        /// <summary>
        /// Awake creates it only if it is still unset; Start passes it to the mover, which relies
        /// on Awake having run first.
        /// </summary>
        private VirtualDrawer virtualDrawer;    

        public VirtualDrawer VirtualDrawer => virtualDrawer;

        private DrawerSpawnPoint[] spawnpoints;
        public DrawerSpawnPoint[] SpawnPoints => spawnpoints;
        
        public override void Awake()
        {
            base.Awake();
            if (drawerMover != null)
                drawerMover.OnMoveEnd += TriggerBemarsInteraction;
            
            // Gathered once, and only from active children; spawn points added later are not
            // picked up.
            spawnpoints = GetComponentsInChildren<DrawerSpawnPoint>();
            
            // Initialize virtual drawer if it is not assigned from the save
            if(virtualDrawer.IsNull())
                virtualDrawer = new VirtualDrawer();
            
            virtualDrawer.InitializeNecessaryComponents(spawnpoints);
            
            Game.KitchenServices?.ObjectContainer?.RegisterObject(this);
        }

        protected virtual void Start()
        {
            drawerMover.Init(virtualDrawer);
        }

        private void OnDestroy()
        {
            if (drawerMover != null)
                drawerMover.OnMoveEnd -= TriggerBemarsInteraction;
            
            // Undoes the spawn point event hookup made by InitializeNecessaryComponents in Awake.
            virtualDrawer.UnregisterFromSpawnPointEvents();
            
            Game.KitchenServices?.ObjectContainer?.UnRegisterObject(this);
        }

        /// <summary>
        /// This method updates drawer spawn points according on current virtual spot setup.
        /// </summary>
        public void UpdateDrawerSpawnPoints()
        {
            foreach (DrawerSpawnPoint spawnpoint in this.spawnpoints)
            {
                // Each spawn point's id indexes a spot in the currently selected preset. An empty
                // spot enables the point's collider, and an occupied spot disables it.
                spawnpoint.spawn = virtualDrawer.DrawerPresets[virtualDrawer.CurrentPresetID].VirtualDrawerSpots[spawnpoint.id].Bemar;
                spawnpoint.colliderToDisable.enabled = spawnpoint.spawn == null;
            }
            
            // Pushed back to the virtual drawer only after every point's spawn and collider have
            // been refreshed.
            virtualDrawer.SetDrawerBemarSpawnPoints(this.spawnpoints);
        }

        void TriggerBemarsInteraction()
        {
            foreach (var spawnpoint in spawnpoints)
            {

                // Only objects that are bemars get the check; other spawned objects are ignored.
                if(spawnpoint.spawn is BemarBase bemar)
                    bemar.CheckDecorationStand();
            }
        }
        
        public override void OnLeftClick()
        {
            if (!CanBeMoved)
                return;
            
            MoveDrawer();
        }
        
        public override void OnHover(bool over, bool beforeClick, bool LookForRange=true)
        {
            base.OnHover(over, beforeClick);
           
            if(over)
            {
                shouldDisplayOnHover = true;
                // A new DisplayOnHover coroutine starts on every hover-enter.
                StartCoroutine(DisplayOnHover());
            }
            else shouldDisplayOnHover = false;
        }
        
        protected override void sendInfoToHoverWindow()
        {
            base.sendInfoToHoverWindow();
            // After the base hover info, this frame is shown in the kitchen hover window.
            GUIKitchen.Me.hoverWindow.Show(this);
        }

        public void Update()
        {
            if (IsHovered)
            {
                if (CanBeMoved && Pushable)
                {
                    // Queried only while a click would actually move the drawer.
                    Game.Input.LeftClick.GetButtonDown(true, "move_decoration_drawer");
                }

                // The virtual drawer receives input on every hovered frame, whether or not the
                // drawer can move.
                virtualDrawer.ProcessInput();
            }
        }

        void MoveDrawer()
        {
            // OnLeftClick checked only CanBeMoved, so Pushable is checked here before the mover
            // advances.
            if (CanBeMoved && Pushable)
                drawerMover.MoveToNext();
        }
    }
}
