/*
 * Builds and maintains the TV's list of recipe icons, grouped into rows of at most maxRecipesInRow
 * entries, and decides what an icon click does. CreateOrder and CreateRecipeTemplate instantiate
 * an icon and add it to the first group of the same type that has room, or to a new group. Order
 * groups are kept ahead of pinned-recipe groups, in both spawnedGroups and the sibling order.
 * RemoveOrder destroys a group once it is empty. Perk buttons are wired in Start and unwired in
 * OnDestroy; a reroll or reset click arms currentPerkActive, and the next order-icon click applies
 * that perk.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using LanleTix;

namespace CS.GUI.TV
{
    public class TVUIOrdersChoice : MonoBehaviour
    {
        /// <summary>
        /// Sprite set for one perk button; the activate and deactivate methods below swap the
        /// button image between toUse and onCooldown.
        /// </summary>
        [System.Serializable]
        public struct PerkIcons
        {
            public Sprite locked, toUse, onCooldown;
        }

        [SerializeField] private TVUI            _tv;
        public                   GameObject      perksParent;
        public                   PerkIcons       rerollIcons, resetIcons, timeEnhanceIcons;
        [SerializeField] private Button          RerollBtn,   EnhanceTimeBtn, ResetBtn;
        [SerializeField] private TVUIOrderIcon   templateOfIcon;
        [SerializeField] private TVUIRecipeTemplateIcon recipeTemplateOfIcon;
        [SerializeField] private TVUIOrdersGroup templateOfGroup;
        public                   Transform       gridParent;

        /// <summary>
        /// TryFindExistingMatchingGroup reuses a group only while its OrdersCount is below this;
        /// with 3, the fourth order spawns a second Order group.
        /// </summary>
        [SerializeField] private int maxRecipesInRow = 3;

        [field: SerializeField] private Scrollbar scrollbar;

        public TVUI TV => _tv;

        private List<TVUIOrdersGroup> spawnedGroups = new();

        /// <summary>
        /// Sums OrdersCount over every group, so pinned recipe templates are counted too: groups
        /// holding 3 and 1 orders plus a pinned group of 2 give 6.
        /// </summary>
        public int Count
        {
            get
            {
                int result = 0;
                foreach (TVUIOrdersGroup group in spawnedGroups)
                {
                    result += group.OrdersCount;
                }

                return result;
            }
        }

        private Recipe recipePinnedToHUD;

        public void ShowPerksPanel()
        {
            if (Extensions.IsNull(perksParent) == false)
            {
                perksParent.gameObject.SetActive(true);
            }
        }

        public void HidePerksPanel()
        {
            if (Extensions.IsNull(perksParent) == false)
            {
                perksParent.gameObject.SetActive(false);
            }
        }

        #region Perks

        /// <summary>
        /// Non-null while a perk chosen from a button waits for its next step; ManagePerkActivation
        /// sets it and DeactivatePerkWindows clears it.
        /// </summary>
        private BasicPerk currentPerkActive;

        /// <summary>
        /// InitPerks hooks this to the reroll perk's unlock and reset events, and its Deactivate
        /// counterpart to the used event, so interactable and sprite follow the perk's state.
        /// </summary>
        private void ActivateRerollButton()
        {
            if (Extensions.IsNull(RerollBtn))
            {
                Debug.LogError("Reroll button is not assigned, early return");
                return;
            }

            RerollBtn.interactable   = true;
            RerollBtn.image.sprite = rerollIcons.toUse;
        }

        private void DeactivateRerollButton()
        {
            if (Extensions.IsNull(RerollBtn))
            {
                Debug.LogError("Reroll button is not assigned, early return");
                return;
            }

            RerollBtn.interactable   = false;
            RerollBtn.image.sprite = rerollIcons.onCooldown;
        }

        private void ActivateResetButton()
        {
            if (Extensions.IsNull(ResetBtn))
            {
                Debug.LogError("Reset button is not assigned, early return");
                return;
            }

            ResetBtn.interactable   = true;
            ResetBtn.image.sprite = resetIcons.toUse;
        }

        public void DeactivateResetButton()
        {
            if (Extensions.IsNull(ResetBtn))
            {
                Debug.LogError("Reset button is not assigned, early return");
                return;
            }

            ResetBtn.interactable   = false;
            ResetBtn.image.sprite = resetIcons.onCooldown;
        }

        private void ActivateEnhanceButton()
        {
            if (Extensions.IsNull(EnhanceTimeBtn))
            {
                Debug.LogError("Enhance button is not assigned, early return");
                return;
            }

            EnhanceTimeBtn.interactable   = true;
            EnhanceTimeBtn.image.sprite = timeEnhanceIcons.toUse;
        }

        public void DeactivateEnhanceButton()
        {
            if (Extensions.IsNull(EnhanceTimeBtn))
            {
                Debug.LogError("Enhance button is not assigned, early return");
                return;
            }

            EnhanceTimeBtn.interactable   = false;
            EnhanceTimeBtn.image.sprite = timeEnhanceIcons.onCooldown;
        }

        /// <summary>
        /// Removes outlines from every group and drops the armed perk; does nothing when no perk is
        /// armed.
        /// </summary>
        public void DeactivatePerkWindows()
        {
            if (IsPerkFunctionalityActive)
            {
                foreach (TVUIOrdersGroup ordersGroup in spawnedGroups)
                {
                    ordersGroup.TriggerHighlights(false);
                }

                currentPerkActive = null;
            }
        }

        private bool IsPerkFunctionalityActive => currentPerkActive != null;

        #region ActiveMode

        /// <summary>
        /// Generic so that one method can serve as the click listener of each perk button. Only a
        /// perk that SkillSystem returns and that is unlocked is armed. Reroll and reset then wait
        /// for an icon pick via ReactToClick, while the time enhancer runs at once and animates
        /// every icon.
        /// </summary>
        private void ManagePerkActivation<T>() where T: BasicPerk
        {
            if (SkillSystem.TryGetPerkStatic<T>(out T perk) && perk.IsUnlock)
            {
                Debug.Log($"Activating perk: {perk.GetType()}");
                currentPerkActive = perk;
                if (currentPerkActive is RerollPerk or ResetDishTimePerk)
                {
                    HighlightDishesToReroll();
                }
                else if (currentPerkActive is TimeEnhancerPerk)
                {
                    TimeEnhancerPerk perkRef = currentPerkActive as TimeEnhancerPerk;
                    if (perkRef != null)
                    {
                        perkRef.Execute();
                        AnimateAllGroups();
                    }
                }
            }
        }

        private void AnimateAllGroups()
        {
            foreach (TVUIOrdersGroup ordersGroups in spawnedGroups)
            {
                ordersGroups.AnimateAll();
            }
        }

        private void StopAnimateGroups()
        {
            foreach (TVUIOrdersGroup ordersGroups in spawnedGroups)
            {
                ordersGroups.StopAnimate();
            }
        }

        private void HighlightDishesToReroll()
        {
            Debug.Log($"Reroll/ResetTime Active");
            foreach (TVUIOrdersGroup ordersGroups in spawnedGroups)
            {
                // The second argument ignores overtime, so orders already in overtime are outlined
                // as well.
                ordersGroups.TriggerHighlights(true, true);
            }
        }

        #endregion

        #region Init

        /// <summary>
        /// Runs from Start, after Awake has cached the fitter. A perk that SkillSystem does not
        /// return is skipped, so its button gets no listener and keeps its inspector state.
        /// </summary>
        private void InitPerks()
        {
            if (SkillSystem.TryGetPerkStatic(out RerollPerk rerollPerk))
            {
                rerollPerk.OnPerkUnlock += ActivateRerollButton;
                rerollPerk.OnPerkReset  += ActivateRerollButton;
                rerollPerk.OnPerkUsed    += DeactivateRerollButton;
                if (RerollBtn != null)
                {
                    // RemoveListener in DetachPerks matches this by target and method, so passing
                    // the same method group there removes it.
                    RerollBtn.onClick.AddListener(ManagePerkActivation<RerollPerk>);
                }
            }

            if (SkillSystem.TryGetPerkStatic(out ResetDishTimePerk resetDishTimePerk))
            {
                resetDishTimePerk.OnPerkUnlock += ActivateResetButton;
                resetDishTimePerk.OnPerkReset  += ActivateResetButton;
                resetDishTimePerk.OnPerkUsed    += DeactivateResetButton;
                if (ResetBtn != null)
                {
                    ResetBtn.onClick.AddListener(ManagePerkActivation<ResetDishTimePerk>);
                }
            }
            
            if (SkillSystem.TryGetPerkStatic(out TimeEnhancerPerk timeEnhancerPerk))
            {
                timeEnhancerPerk.OnPerkUnlock += ActivateEnhanceButton;
                timeEnhancerPerk.OnPerkReset  += ActivateEnhanceButton;
                timeEnhancerPerk.OnPerkUsed    += DeactivateEnhanceButton;
                if (EnhanceTimeBtn != null)
                {
                    EnhanceTimeBtn.onClick.AddListener(ManagePerkActivation<TimeEnhancerPerk>);
                }
            }
        }

        /// <summary>
        /// Mirrors InitPerks, so the perks stop calling into this component after it is destroyed.
        /// </summary>
        private void DetachPerks()
        {
            if (SkillSystem.TryGetPerkStatic(out RerollPerk rerollPerk))
            {
                rerollPerk.OnPerkUnlock -= ActivateRerollButton;
                rerollPerk.OnPerkReset  -= ActivateRerollButton;
                rerollPerk.OnPerkUsed   -= DeactivateRerollButton;
                if (RerollBtn != null)
                {
                    RerollBtn.onClick.RemoveListener(ManagePerkActivation<RerollPerk>);
                }
            }
            
            if (SkillSystem.TryGetPerkStatic(out ResetDishTimePerk resetDishTimePerk))
            {
                resetDishTimePerk.OnPerkUnlock -= ActivateResetButton;
                resetDishTimePerk.OnPerkReset  -= ActivateResetButton;
                resetDishTimePerk.OnPerkUsed   -= DeactivateResetButton;
                if (ResetBtn != null)
                {
                    ResetBtn.onClick.RemoveListener(ManagePerkActivation<ResetDishTimePerk>);
                }
            }
            
            if (SkillSystem.TryGetPerkStatic(out TimeEnhancerPerk timeEnhancerPerk))
            {
                timeEnhancerPerk.OnPerkUnlock -= ActivateEnhanceButton;
                timeEnhancerPerk.OnPerkReset  -= ActivateEnhanceButton;
                timeEnhancerPerk.OnPerkUsed   -= DeactivateEnhanceButton;
                if (EnhanceTimeBtn != null)
                {
                    EnhanceTimeBtn.onClick.RemoveListener(ManagePerkActivation<TimeEnhancerPerk>);
                }
            }

        }

        #endregion
        #endregion

        private void OnDestroy()
        {
            DetachPerks();
        }

        private void Start()
        {
            InitPerks();
        }

        /// <summary>
        /// Enabling schedules SaveAndDisableContentFitter 0.1 seconds later. Assigning the current
        /// value does nothing, so repeated enables before that callback fires schedule it only
        /// once.
        /// </summary>
        private bool ContentFitterActive
        {
            get => contentFitter.enabled;
            set
            {
                if (contentFitter.enabled != value)
                {
                    contentFitter.enabled = value;
                    if (contentFitter.enabled)
                    {
                        Game.Coroutines.StartWaitForSeconds(SaveAndDisableContentFitter, 0.1f);
                    }
                }
            }
        }

        /// <summary>
        /// Taken from gridParent in Awake; the property above assumes it is present.
        /// </summary>
        private UnityEngine.UI.ContentSizeFitter contentFitter;

        private void Awake()
        {
            contentFitter = gridParent.GetComponent<ContentSizeFitter>();
        }

        /// <summary>
        /// The icon is created without a parent; the group's AddOrder places it under its own grid
        /// afterwards.
        /// </summary>
        private ITVDisplayable SpawnIcon(Recipe r, GameObject prefab)
        {
            var icon = Instantiate(prefab).GetComponent<ITVDisplayable>();
            icon.SetData(r, this);
            ContentFitterActive = true;
            return icon;
        }

        /// <summary>
        /// While a perk is armed, only a TVUIOrderIcon applies it and disarms it; any other icon
        /// type is ignored and the perk stays armed. Otherwise animations stop and the recipe's
        /// info is shown.
        /// </summary>
        public void ReactToClick(ITVDisplayable icon)
        {
            if (IsPerkFunctionalityActive)
            {
                if (icon is TVUIOrderIcon orderIcon)
                {
                    ActivatePerk(orderIcon);
                    DeactivatePerkWindows();
                }
                return;
            }

            {
                StopAnimateGroups();
                Recipe recipe = icon.GetRecipe();
                TV.ShowRecipeInfo(recipe);
            }
        }

        /// <summary>
        /// Reroll executes on the icon's recipe; reset executes and then animates that icon. Any
        /// other armed perk does nothing here.
        /// </summary>
        private void ActivatePerk(TVUIOrderIcon icon)
        {
            if (currentPerkActive is RerollPerk)
            {
                (currentPerkActive as RerollPerk).Execute(icon.recipe);
                return;
            }

            if (currentPerkActive is ResetDishTimePerk)
            {
                (currentPerkActive as ResetDishTimePerk).Execute(icon.recipe);
                icon.anim.StartAnimation();
            }
        }

        /// <summary>
        /// Empties each group but keeps the group objects in spawnedGroups and in the hierarchy.
        /// </summary>
        public void ClearOrders()
        {
            foreach (TVUIOrdersGroup ordersGroup in spawnedGroups)
            {
                ordersGroup.ClearOrders();
            }
        }

        public void CreateOrder(Recipe recipe)
        {
            AddRecipeToGroup(SpawnIcon(recipe, templateOfIcon.gameObject),TVUIOrdersGroup.RecipeTypes.Order);
            // Sets the scrollbar value to 1 after each addition.
            scrollbar.value = 1f;
        }

        public void CreateRecipeTemplate(Recipe recipe)
        {
            AddRecipeToGroup(SpawnIcon(recipe, recipeTemplateOfIcon.gameObject),TVUIOrdersGroup.RecipeTypes.PinnedRecipe);
            scrollbar.value = 1f;
        }

        /// <summary>
        /// Stops at the first group that held the recipe. Removing from spawnedGroups inside the
        /// foreach is only possible because the return follows at once, before the enumerator
        /// advances. An emptied group is destroyed, and the fitter recomputes the grid size.
        /// </summary>
        public void RemoveOrder(Recipe recipe)
        {
            foreach (TVUIOrdersGroup ordersGroup in spawnedGroups)
            {
                if (ordersGroup.RemoveOrder(recipe))
                {
                    if (ordersGroup.OrdersCount == 0)
                    {
                        spawnedGroups.Remove(ordersGroup);
                        Destroy(ordersGroup.gameObject);
                        ContentFitterActive = true;
                    }
                    return;
                }
            }
        }

        private void AddRecipeToGroup(ITVDisplayable order, TVUIOrdersGroup.RecipeTypes desiredType)
        {
            // A null result means no group of that type has room, so a new one is spawned.
            TVUIOrdersGroup targetOrdersGroup = TryFindExistingMatchingGroup(desiredType) ?? SpawnNewOrderGroup(desiredType);
            targetOrdersGroup.AddOrder(order);
        }

        /// <summary>
        /// The same index is used for the list and the transform's sibling position, so list order
        /// matches the on-screen order.
        /// </summary>
        private TVUIOrdersGroup SpawnNewOrderGroup(TVUIOrdersGroup.RecipeTypes desiredRecipeType)
        {
            var ordersGroup = Instantiate(templateOfGroup, gridParent, false);
            ordersGroup.SetRecipeType(desiredRecipeType);
            int siblingIndex = FindDesiredIndex(desiredRecipeType);
            ordersGroup.transform.SetSiblingIndex(siblingIndex);
            spawnedGroups.Insert(siblingIndex, ordersGroup);
            return ordersGroup;
        }

        /// <summary>
        /// Order groups go before the first non-Order group; other types go at the end. With
        /// [Order, Order, Pinned], a new Order gets 2 and a new Pinned gets 3; an empty list gives
        /// 0.
        /// </summary>
        private int FindDesiredIndex(TVUIOrdersGroup.RecipeTypes desiredRecipeType)
        {
            int siblingIndex = spawnedGroups.Count;
            if (desiredRecipeType == TVUIOrdersGroup.RecipeTypes.Order)
            {
                for (int i = 0; i < spawnedGroups.Count; i++)
                {
                    if (spawnedGroups[i].RecipeType != TVUIOrdersGroup.RecipeTypes.Order)
                    {
                        siblingIndex = i;
                        break;
                    }
                }
            }

            return siblingIndex;
        }

        private TVUIOrdersGroup TryFindExistingMatchingGroup(TVUIOrdersGroup.RecipeTypes desiredRecipeType)
        {
            for (int i = 0; i < spawnedGroups.Count; i++)
            {
                TVUIOrdersGroup group = spawnedGroups[i];
                if (group.OrdersCount < maxRecipesInRow && group.RecipeType == desiredRecipeType)
                {
                    return group;
                }
            }
            return null;
        }

        /// <summary>
        /// Lets each group flag icons still moving, so they are settled in that group's next Update
        /// once it is active again.
        /// </summary>
        void OnDisable()
        {
            foreach (TVUIOrdersGroup ordersGroup in spawnedGroups)
            {
                ordersGroup.CheckIfGroupIsStill();
            }
        }

        void OnEnable()
        {
            ContentFitterActive = true;
        }

        /// <summary>
        /// Reads the size the fitter produced, disables it, and writes that size back so the rect
        /// keeps it while the fitter is off.
        /// </summary>
        private void SaveAndDisableContentFitter()
        {
            Vector2 newSizeDelta = (contentFitter.transform as RectTransform).sizeDelta;
            ContentFitterActive = false;
            (contentFitter.transform as RectTransform).sizeDelta = newSizeDelta;
        }
    }
}
