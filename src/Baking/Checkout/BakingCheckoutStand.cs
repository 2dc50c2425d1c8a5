/*
 * Unity component for the checkout stand: it exposes the cakes placed on its active level objects,
 * reports its level and whether checkout is done, and hands the checkout run to the sibling
 * BakingCheckoutProcess component. Awake registers it with the kitchen object container and the
 * save system and subscribes to every spawnpoint so cakes placed there are checked for
 * achievements; OnDestroy undoes all three. Saving stores only the level, and loading restores it
 * through Upgrade.
 */
using System.Collections.Generic;
using System.Linq;
using BC.GamingPlatforms;
using UnityEngine;

namespace Baking.Checkout
{
    class BakingCheckoutStand : Stand, IInputLocking, ISaveable
    {
        /// <summary>
        /// Level objects, each with its own spawnpoints; which ones are active decides Level and
        /// which cakes count.
        /// </summary>
        [SerializeField]
        private List<BakingCheckoutLevel> standLevels = new List<BakingCheckoutLevel>();
        public BakingCheckoutProcess CheckoutProcessManager { get; private set; }
        /// <summary>
        /// Highest Level among active level objects; at least one must be active, since Max on an
        /// empty sequence throws.
        /// </summary>
        public int Level {
            get {
                return standLevels.Where(stand => stand.gameObject.activeSelf).Max(stand => stand.Level);
            }
        }


        /// <summary>
        /// True only when no sale is running, the camera is not locked and this stand does not hold
        /// the input lock.
        /// </summary>
        public bool IsFinished {
            get {
                return !CheckoutProcessManager.IsSelling && !CheckoutProcessManager.CheckoutCameraManager.DuringLock && LockedStand != this;  
            }
        }

        /// <summary>
        /// Built fresh on each read from active levels: list spawnpoints contribute every Cake
        /// among their movables, others only their single spawn if it is a Cake.
        /// </summary>
        public List<Cake> Cakes
        {
            get
            {
                List<Cake> cakes = new List<Cake>();
                foreach (BakingCheckoutLevel stand in standLevels)
                {
                    if (!stand.gameObject.activeSelf)
                    {
                        continue;
                    }

                    stand.Spawnpoints.ForEach(sp =>
                    {
                        if (sp is Spawnpoints.SpawnpointWithMovablesList spl)
                        {
                            spl.Movables.ForEach(movable =>
                            {
                                if (movable is Cake cake)
                                {
                                    cakes.Add(cake);
                                }
                            });
                        }
                        else if (sp.spawn is Cake cake)
                        {
                            cakes.Add(cake);
                        }
                    });
                }

                return cakes;
            }
        }

        public int SavePriority => 3;
        public bool SaveInDefaultSave => true;

        /// <summary>
        /// Right-click skips the selling animation, but only while no skip is already running and
        /// selling can be stopped.
        /// </summary>
        void Update()
        {
            if (!CheckoutProcessManager.IsSkipping && CheckoutProcessManager.CanStopSelling)
            {
                if (Game.Input.RightClick.GetButtonDown(true, "DLC_CC_skip_sellanim"))
                {
                    CheckoutProcessManager.SkipSellingAnimation(true);
                }
            }
        }

        /// <summary>
        /// CheckoutProcessManager is set here, so Update and the other members need Awake to have
        /// run. The subscriptions cover spawnpoints of every level, active or not.
        /// </summary>
        public override void Awake()
        {
            Game.KitchenServices?.ObjectContainer?.RegisterObject(this);
            CheckoutProcessManager = GetComponent<BakingCheckoutProcess>();

            foreach (SpawnPoint sp in standLevels.SelectMany(e => e.Spawnpoints))
            {
                sp.MovableRegistered += AchievementCheck;
            }

            Game.SaveLoadManager.RegisterToSave(this);
        }

        void OnDestroy()
        {
            Game.KitchenServices?.ObjectContainer?.UnRegisterObject(this);

            foreach (SpawnPoint sp in standLevels.SelectMany(e => e.Spawnpoints))
            {
                sp.MovableRegistered -= AchievementCheck;
            }

            Game.SaveLoadManager.UnregisterFromSave(this);
        }

        /// <summary>
        /// Runs whenever a movable registers at a spawnpoint; non-cake movables are ignored. A
        /// score above 90 unlocks one achievement, and above 50 the cake's recipe evaluation is
        /// passed to a bit-stat update.
        /// </summary>
        void AchievementCheck(IMovable movable)
        {
            Cake cake = movable.gameObject?.GetComponent<Cake>();
            List<CakeRecipe> recipes= Game.Configurations.Baking.Recipes.AllRecipes;
            if (cake == null)
                return;

            if (cake.Score > 90f)
            {
                GamingPlatformManager.StatsAchievements.UnlockAchievement("DLC_CC_FIRST_THINGS");
            }

            if (cake.Score > 50f)
            {
                GamingPlatformUtils.UpdateBitStat(GamingPlatformManager.StatsAchievements, 
                    "CC_ICING_ON_THE_CAKE", 
                    true, 
                    Game.Configurations.Baking.Recipes.EvaluateCakeWithRecipes(cake), 
                    new KeyValuePair<string, int[]>("DLC_CC_ICING_ON_THE_CAKE", new int[]
                    {
                        -1048578
                    }));
            }
        }

        public void BeginCheckoutProcess(bool FadeInBlackOnEnd = false, System.Action onEnd = null)
        {
            this.CheckoutProcessManager.BeginCheckoutProcess(this, FadeInBlackOnEnd, onEnd);
        }

        public ISavePack SaveYourself()
        {
            return BakingCheckoutStandSave.Set(this);
        }
        
        /// <summary>
        /// Activates every level up to the target and never deactivates any; -1 means the next
        /// level. Example: with levels 1 and 2 active and no argument, the target is 3, so levels 1
        /// to 3 become active.
        /// </summary>
        public void Upgrade(int customUpgradeLevel = -1)
        {
            int nextUpgradeLevel;
            if (customUpgradeLevel != -1)
            {
                nextUpgradeLevel = customUpgradeLevel;
            }

            else
            {
                nextUpgradeLevel = standLevels.Where(stand => stand.gameObject.activeSelf).Max(stand => stand.Level) + 1;
            }

            foreach (BakingCheckoutLevel standLevel in standLevels.Where(stand => stand.Level <= nextUpgradeLevel))
            {
                standLevel.gameObject.SetActive(true);
            }

        }
    }

 

}
