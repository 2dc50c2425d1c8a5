/*
 * Drives a clickable kitchen dispenser that holds one cake covering and hands it to covering tools
 * for a price. The dispenser keeps its own data-only clone of whatever covering is set. It
 * recolors its particle materials to match and raises CakeCoveringDefinitionInstanceChanged on
 * each change. Clicks either open the save popup for customizable coverings or run a context
 * strategy with the held object, and Update opens the setup window on a special action. Dye is
 * mixed in over several frames, and the covering is saved and restored by unique id. Awake
 * registers with the static removal event, the object container and the save manager, and
 * OnDestroy undoes all three.
 */
using WI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Baking.Data;
using CS.GUI;
using Newtonsoft.Json;
using UnityEngine;

namespace Baking
{
    public class CakeCoveringDispenser : Clickable, ICakeCoveringProvider, IDyeable, IDispenser, ISaveable, IHashtagsAddable
    {
        #region Fields

        /// <summary>
        /// AfterLoad matches saved packs by this id, and every dispenser in the container with the
        /// same id receives the loaded covering.
        /// </summary>
        [SerializeField] private string uniqueID;
        /// <summary>
        /// When set, Awake gives the dispenser a fresh covering built from defaultCakeCoveringName.
        /// The same name is the fallback when the dispenser's saved covering is removed.
        /// </summary>
        [SerializeField] private bool setDefaultCakeCovering;
        [SerializeField, CakeCoveringName] private string defaultCakeCoveringName;
        /// <summary>
        /// This is the time over which AddColor spreads a dye amount.
        /// </summary>
        [SerializeField] private float addColorSmoothSeconds = 0.25f;

        [SerializeField] private CakeCoveringDispenserVisuals cakeCoveringDispenserVisuals;
        [SerializeField] private ParticleSystem particleSystem;
        /// <summary>
        /// These are per-dispenser copies of the particle renderer materials.
        /// SetupParticleSystemMaterial fills the list and CopyColorToParticleSytstem tints them.
        /// </summary>
        private List<Material> particleSystemMaterials = new List<Material>();

        #endregion

        #region Properties

        public string UniqueID => uniqueID;

        public CakeCoveringDefinitionInstance CurrentCoveringDefinition { get; private set; }

        public bool SaveInDefaultSave => true;
        public int SavePriority => 0;

        #endregion

        #region Events

        public event Action CakeCoveringDefinitionInstanceChanged;

        #endregion

        #region Methods

        public ISavePack SaveYourself()
        {
            return new CakeCoveringDispenserSave(this);
        }

        /// <summary>
        /// Names the current covering, then stores a separate clone in the global covering data.
        /// The removal handler later compares against this name.
        /// </summary>
        public void SaveCakeCovering(string saveName)
        {
            if (CurrentCoveringDefinition == null) return;

            CurrentCoveringDefinition.UniqueName = saveName;

            Game.Services.GetService<BakingService>().Data.CakeCoveringData.AddCakeCoveringDefinitionInstance(CurrentCoveringDefinition.CreateDataOnlyClone());
        }

        public override void OnLeftClick()
        {
            base.OnLeftClick();

            ProcessOnLeftClick();
        }

        public override void OnHover(bool over, bool beforeClick, bool LookForRange = true)
        {
            // LookForRange is always passed to the base as true, whatever the caller gave.
            base.OnHover(over, beforeClick, true);

            if (over == true)
            {
                shouldDisplayOnHover = true;
                StartCoroutine(base.DisplayOnHover());
            }
            else
            {
                shouldDisplayOnHover = false;
            }

            Game.Services.GetService<BakingService>()?.DispensersEvents?.NotifyCakeCoveringDispenserHovered(this);
        }

        public override void Awake()
        {
            base.Awake();

            cakeCoveringDispenserVisuals?.Initialize(this);

            // particleSystem must be assigned by now, since it is used here without a null check.
            SetupParticleSystemMaterial();

            CakeCoveringGlobalData.DefinitionInstanceRemoved += CakeCoveringGlobalDataOnDefinitionInstanceRemoved;

            if (setDefaultCakeCovering == true)
            {
                // This runs after the particle materials are set up, because
                // SetCakeCoveringDefinitionInstance recolors them.
                SetCakeCoveringDefinitionInstance(new CakeCoveringDefinitionInstance(defaultCakeCoveringName));
            }

            Game.KitchenServices?.ObjectContainer?.RegisterObject(this);
            Game.SaveLoadManager.RegisterToSave(this);
        }

        private void CakeCoveringGlobalDataOnDefinitionInstanceRemoved(CakeCoveringDefinitionInstance removedInstance)
        {
            // Coverings are matched by UniqueName, so removing any saved covering with that name
            // resets this dispenser to its default.
            if (CurrentCoveringDefinition != null && removedInstance.UniqueName == CurrentCoveringDefinition.UniqueName)
            {
                SetCakeCoveringDefinitionInstance(new CakeCoveringDefinitionInstance(defaultCakeCoveringName));
            }
        }

        public void BeginingAction(System.Action callback)
        {
            // The callback goes to the open-cap animation. With no visuals assigned, it is never
            // called.
            cakeCoveringDispenserVisuals?.PlayOpenCapAnimation(callback);
        }

        public void TerminatingAction(System.Action callback)
        {
            // Unlike in BeginingAction, the callback runs right away rather than after the
            // close-cap animation.
            cakeCoveringDispenserVisuals?.PlayCloseCapAnimation();
            callback?.Invoke();
        }

        public void AddColor(Color color, float milliliters)
        {
            StartCoroutine(AddColorSmoothCoroutine(color, milliliters));
        }

        public void SetCakeCoveringDefinitionInstance(CakeCoveringDefinitionInstance cakeCoveringDefinitionInstance)
        {
            if (cakeCoveringDefinitionInstance != null)
            {
                // Stores a clone, so dye added here never changes the instance passed in, such as
                // an entry in the saved covering list.
                CurrentCoveringDefinition = cakeCoveringDefinitionInstance.CreateDataOnlyClone();

                CopyColorToParticleSytstem();
            }
            else
            {
                // Clearing to null leaves the particle materials with their last color.
                CurrentCoveringDefinition = null;
            }

            CakeCoveringDefinitionInstanceChanged?.Invoke();
        }

        public void ApplyCakeCoveringToTool(ICakeCoveringTool cakeCoveringTool)
        {
            // When the money check fails, neither payment nor covering transfer happens.
            if (!this.HasPlayerEnoughMoneyToBuy())
            {
                return;
            }

            PayForApplication();
            // The tool gets the dispenser's own current instance, not a clone.
            cakeCoveringTool.SetCakeCovering(CurrentCoveringDefinition);
        }

        public void EnableParticles(bool start)
        {
            if (start)
            {
                particleSystem?.Play();
            }
            else
            {
                particleSystem?.Stop();
            }
        }

        private void SetupParticleSystemMaterial()
        {
            ParticleSystemRenderer[] renderers = particleSystem.GetComponentsInChildren<ParticleSystemRenderer>();
            if (renderers.Length > 0)
            {
                for (int i = 0; i < renderers.Length; i++)
                {
                    // Assigns a new copy of the renderer's material, so later tinting through
                    // particleSystemMaterials affects this dispenser's particles.
                    renderers[i].material = new Material(renderers[i].material);
                    if (particleSystemMaterials.Contains(renderers[i].material) == false)
                    {
                        particleSystemMaterials.Add(renderers[i].material);
                    }
                }
            }
        }

        private void CopyColorToParticleSytstem()
        {
            if (particleSystem.GetComponent<ParticleSystemRenderer>() != null)
            {
                // Copies the main color of the covering's material, which is created at this point
                // if it has not been built yet.
                particleSystemMaterials.ForEach(mat => mat.color = CurrentCoveringDefinition.CakeCoveringMaterial.color);
            }
        }

        private void PayForApplication()
        {
            // Charges the price configured for the definition's ID under the PRODUCTS bundle type,
            // paid in the matching cash type.
            PlayerStats.Me.ChangeCash(-Game.Configurations.Common.Prices.GetPrice(CurrentCoveringDefinition.OriginalDefinition.ID, AssetBundleType.PRODUCTS), CashTypeExtensions.AssetBundleTypeToCashType(AssetBundleType.PRODUCTS));
        }

        public CakeCoveringDefinitionInstance GetCakeCoveringDefinitionInstance()
        {
            return CurrentCoveringDefinition;
        }

        protected virtual void Update()
        {
            // The checks run in order. An open window or a held dye fluid blocks everything, the
            // setup shortcut works while other objects are held, and the check below requires
            // empty hands.
            if (GUIGenericWindow.AnyWindowActive)
            {
                return;
            }

            if (Player.Me.ActiveMovable is DyeFluidProduct)
            {
                return;
            }

            if (Game.KitchenServices.KitchenInput.hoveredClickable == this && Game.Input.SpecialAction.GetButtonDown(true, "DLC_CC_UI_setupdspr"))
            {
                Game.Services.GetService<BakingService>()?.DispensersEvents?.NotifyCakeCoveringDispenserSetupOpened(this);

                // The callback applies the chosen covering through
                // SetCakeCoveringDefinitionInstance, so the dispenser again keeps a clone. It then
                // refreshes the hover window.
                Game.UIFacade.ShowCakeCoveringDispenserSetup(CurrentCoveringDefinition, (newDefinitionInstance) =>
                {
                    SetCakeCoveringDefinitionInstance(newDefinitionInstance);
                    Game.Services.GetService<BakingService>()?.DispensersEvents?.NotifyCakeCoveringDispenserChanged(this);
                    sendInfoToHoverWindow();
                });
            }

            if (Player.Me.ActiveMovable != null)
            {
                return;
            }

            if (Game.KitchenServices.KitchenInput.hoveredClickable == this && CurrentCoveringDefinition != null && CurrentCoveringDefinition.OriginalDefinition.IsCustomizable)
            {
                Game.Input.LeftClick.GetButtonDown(true, "DLC_CC_UI_savedspr");
            }
        }

        protected virtual void OnDestroy()
        {
            cakeCoveringDispenserVisuals?.Deinitialize();

            CakeCoveringGlobalData.DefinitionInstanceRemoved -= CakeCoveringGlobalDataOnDefinitionInstanceRemoved;

            Game.KitchenServices?.ObjectContainer?.UnRegisterObject(this);
            Game.SaveLoadManager.UnregisterFromSave(this);
        }

        protected override void sendInfoToHoverWindow()
        {
            base.sendInfoToHoverWindow();
            GUIKitchen.Me.hoverWindow.Show(this);
        }

        private void ProcessOnLeftClick()
        {
            // With no covering set, a click only raises the clicked notification.
            if (CurrentCoveringDefinition == null)
            {
                Game.Services.GetService<BakingService>()?.DispensersEvents?.NotifyCakeCoveringDispenserClicked(this);

                return;
            }

            bool isCustomizable = CurrentCoveringDefinition.OriginalDefinition.IsCustomizable;

            // The save popup opens only for a customizable covering with no window open, empty
            // hands and the dispenser hovered. Every other click goes to the context strategy.
            if (!GUIGenericWindow.AnyWindowActive && isCustomizable && Game.KitchenServices.KitchenInput.hoveredClickable == this && Player.Me.ActiveMovable == null)
            {
                Game.UIFacade.ShowCakeCoveringDispenserSavePopUp(
                    Game.Services.GetService<BakingService>().Data.CakeCoveringData.GetDefinitionInstanceNames(),
                    SaveCakeCovering,
                    CurrentCoveringDefinition.CakeCoveringType);
            }
            else
            {
                ContextObjectData clickedObject = GetComponent<ContextObjectData>();
                if (clickedObject != null)
                {
                    if (Player.Me.ActiveMovable == null)
                    {
                        LanleTix.Singleton<ContextStrategyController>.Me.Execute(null, clickedObject);
                    }
                    else
                    {
                        ContextObjectData activeMovableObject = Player.Me.ActiveMovable.gameObject.GetComponent<ContextObjectData>();
                        // Dye fluid held over a non-customizable covering is ignored, and so is a
                        // frosting container that refuses this covering. These early returns also
                        // skip the clicked notification below.
                        if (activeMovableObject.Type == ContextObjectsTypes.DyeFluid && isCustomizable == false)
                        {
                            return;
                        }

                        if (Player.Me.ActiveMovable is FrostingContainer frostingContainer && frostingContainer.CanAddCovering(CurrentCoveringDefinition) == false)
                        {
                            return;
                        }

                        LanleTix.Singleton<ContextStrategyController>.Me.Execute(activeMovableObject, clickedObject);
                    }
                }
            }

            Game.Services.GetService<BakingService>()?.DispensersEvents?.NotifyCakeCoveringDispenserClicked(this);
        }

        private IEnumerator AddColorSmoothCoroutine(Color color, float milliliters)
        {
            float currentTime = 0.0f;
            float millilitersAdded = 0;

            // Adds dye in slices that follow elapsed time. With 2 ml over 0.25 s and 0.1 s frames,
            // the slices are 0, 0.8, 0.8 and 0.4 ml, ending once the total reaches 2. The first
            // slice is always 0, and a zero or negative amount adds nothing.
            while (millilitersAdded < milliliters)
            {
                float progress = Mathf.Clamp01(currentTime / addColorSmoothSeconds);
                float addColor = (milliliters * progress) - millilitersAdded;
                millilitersAdded += addColor;

                AddColorInternal(color, addColor);
                yield return null;
                currentTime += Time.deltaTime;
            }
        }

        private void AddColorInternal(Color color, float milliliters)
        {
            if (CurrentCoveringDefinition == null)
            {
                return;
            }

            if (CurrentCoveringDefinition != null && !CurrentCoveringDefinition.IsLocked)
            {
                CurrentCoveringDefinition.AddColor(color, milliliters);
            }
            else if (CurrentCoveringDefinition != null)
            {
                // A locked covering is swapped for an unlocked clone instead of being dyed. The
                // slice that caused the swap is dropped, and later slices dye the clone.
                CurrentCoveringDefinition = CurrentCoveringDefinition.CreateDataOnlyClone();
                CakeCoveringDefinitionInstanceChanged?.Invoke();
            }
        }

        public void AddHashtag(InfiniteProduct product, float amount)
        {
            List<BakingHashtag> productHashtags = GetHashtags(product.ID);
           
            Dictionary<string, float> newHashtags = new Dictionary<string, float>();
            // Changes below apply to the Hashtags list of the object that OriginalDefinition
            // returns.
            List<BakingHashtag> originalHashtags = CurrentCoveringDefinition.OriginalDefinition.Hashtags;
            foreach (BakingHashtag hashtag in productHashtags)
            {
                if(!newHashtags.ContainsKey(hashtag.Hashtag))
                    newHashtags.Add(hashtag.Hashtag,0);

                newHashtags[hashtag.Hashtag] += 1;
            }

            // Each distinct hashtag from the product raises the matching intensity by 1, or is
            // added at intensity 1. How often or how strongly the product lists it makes no
            // difference.
            foreach (KeyValuePair<string, float> hashtag in newHashtags)
            {
                BakingHashtag hashtagRef = originalHashtags.Where(x => x.Hashtag == hashtag.Key).FirstOrDefault();
                if(hashtagRef!=null)
                    hashtagRef.SetIntensity(hashtagRef.HashtagIntensity + 1);
                else
                    originalHashtags.Add(new BakingHashtag(hashtag.Key, 1));
            }

            UpdateBinaryHashtags(product.ID);
        }

        private List<BakingHashtag> GetHashtags(int ID)
        {
            return Game.Configurations.Baking.Products.FindProductHashtags(ID).ToList().OrderByDescending(x => x.HashtagIntensity).ToList();
        }

        private void UpdateBinaryHashtags(int ID)
        {
            List<string> hashtags = Game.Configurations.Baking.HashtagsConfiguration.GetBinaryHashtagsFromProducts(new List<int> { ID });
            // AddBinaryHashtagsFlags skips flags that are already stored.
            CurrentCoveringDefinition.OriginalDefinition.AddBinaryHashtagsFlags(hashtags);
        }

        #endregion

        #region Classes

        [Serializable]
        private class CakeCoveringDispenserSave : ISavePack
        {

            [JsonProperty] private string cakeCoveringDispenserUniqueID;
            [JsonProperty] private CakeCoveringDefinitionInstance cakeCoveringDefinitionInstance;

            /// <summary>
            /// Parameterless constructor for JSON deserialization.
            /// </summary>
            public CakeCoveringDispenserSave()
            {
            }

            public CakeCoveringDispenserSave(CakeCoveringDispenser cakeCoveringDispenser)
            {
                cakeCoveringDispenserUniqueID = cakeCoveringDispenser.UniqueID;
                // Stores the dispenser's current instance itself. That instance's JsonProperty
                // fields decide what gets written.
                cakeCoveringDefinitionInstance = cakeCoveringDispenser.GetCakeCoveringDefinitionInstance();
            }

            public virtual void AfterLoad()
            {
                // Nothing is restored when there is no object container.
                if (Game.KitchenServices?.ObjectContainer == null)
                {
                    return;
                }

                foreach (var cakeCoveringDispenser in Game.KitchenServices.ObjectContainer.GetObjects<CakeCoveringDispenser>(true))
                {
                    if (cakeCoveringDispenser.UniqueID == cakeCoveringDispenserUniqueID)
                    {
                        cakeCoveringDispenser.SetCakeCoveringDefinitionInstance(cakeCoveringDefinitionInstance);
                    }
                }
            }

            public virtual void BeforeSave()
            {
            }

            public virtual bool BinaryData(out int id, out byte[] data)
            {
                // Reports no binary payload, so this pack carries only its JSON fields.
                id = int.MinValue;
                data = null;
                return false;
            }

            public virtual void DeserializeBinary(Dictionary<int, byte[]> data)
            {
            }
        }

        #endregion
    }
}
