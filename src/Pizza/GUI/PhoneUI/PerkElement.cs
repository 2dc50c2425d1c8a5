/*
 * Shows one perk row in the perks list, with icon, localized name, description, level-dependent
 * backgrounds and a selection toggle. SetData stores the perk and a callback, and RefreshView
 * draws the row from that stored perk. OnEnable subscribes to language changes and the toggle and
 * then refreshes. OnDisable unsubscribes and clears the perk, so after re-enabling, RefreshView
 * does nothing until SetData is called again. Toggle changes are forwarded to the stored callback
 * together with this element.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using WI;

namespace Pizza.GUI.PhoneUI {

    public class PerkElement : MonoBehaviour, IPointerExitHandler {
        /// <summary>
        /// Hash of the "Normal" animator state, which is played one frame after the element is
        /// enabled.
        /// </summary>
        private static readonly int DEFAULT_ANIM_HASH = Animator.StringToHash("Normal");

        [SerializeField]
        private Image perkIcon = null;
        [SerializeField]
        private AutoLocalizedTextMeshProUGUI perkName = null;
        [SerializeField]
        private AutoLocalizedTextMeshProUGUI perkDescription = null;
        [SerializeField]
        private GameObject separatorObject = null;

        // backgrounds
        [SerializeField]
        private Image perkBackground0 = null;
        [SerializeField]
        private Image perkBackground1 = null;
        [SerializeField]
        private Image perkBackground2 = null;
        [SerializeField]
        private Sprite normalPerkBg0 = null;
        [SerializeField]
        private Sprite normalPerkBg1 = null;
        [SerializeField]
        private Sprite normalPerkBg2 = null;
        [SerializeField]
        private Sprite superPerkBg0 = null;
        [SerializeField]
        private Sprite superPerkBg1 = null;
        [SerializeField]
        private Sprite superPerkBg2 = null;

        // selection
        public Toggle selectToggle = null;

        [SerializeField]
        private Image lockIcon;

        private Animator myAnim;

        public BasicPerk AssignedPerk { get; private set; }
        /// <summary>
        /// Invoked with this element and the new toggle value whenever the toggle changes.
        /// </summary>
        private PerkUnlockStateChangedEvent SelectCallback { get; set; }

        private void Awake() {
            myAnim = GetComponent<Animator>();
        }

        public void SetData(BasicPerk basicPerk, PerkUnlockStateChangedEvent selectCallback) {
            AssignedPerk = basicPerk;
            SelectCallback = selectCallback;
        }

        public void RefreshView() {
            // No perk is assigned before SetData or after OnDisable, so there is nothing to draw.
            if (AssignedPerk == null) {
                return;
            }

            // set data
            this.perkIcon.sprite = PizzaSkillSystem.Me.GetPerkSprite(AssignedPerk);

            perkName.text = Localization.Get(AssignedPerk.LocalizationKey);
            perkDescription.text = AssignedPerk.GetDescription();
            // The separator is hidden only on the last child of the parent; for example, with 4
            // siblings, the element at index 3 hides it.
            this.separatorObject?.SetActive(this.transform.GetSiblingIndex() != this.transform.parent.childCount - 1);

            // set background
            var isSuperPerk = PizzaSkillSystem.Me.IsSuperPerk(AssignedPerk);
            perkBackground0.sprite = isSuperPerk ? superPerkBg0 : normalPerkBg0;
            perkBackground1.sprite = isSuperPerk ? superPerkBg1 : normalPerkBg1;
            perkBackground2.sprite = isSuperPerk ? superPerkBg2 : normalPerkBg2;
            // The middle background appears once the player's level reaches the perk's minimum;
            // for example, MinimalLvL 5 at level 4 keeps it hidden.
            perkBackground1.gameObject.SetActive(AssignedPerk.MinimalLvL <= PlayerStats.Me.expLevel);
            RefreshSelectToggleState();

            // Must come after RefreshSelectToggleState, because it reads the interactable value
            // set there; the lock shows exactly when the perk is not bought.
            lockIcon.enabled = !selectToggle.interactable;
        }

        private void RefreshSelectToggleState() {
            // refresh interactable state
            selectToggle.interactable = LanleTix.TemporalSingleton<SkillSystem>.Me.IsPerkBought(AssignedPerk.ID);

            // Unbought perks are always shown as off. Bought ones mirror IsUnlock. Setting isOn
            // raises onValueChanged when the value changes, so this can reach SelectCallback.
            selectToggle.isOn = selectToggle.interactable ? AssignedPerk.IsUnlock : false;
        }

        protected virtual void OnEnable() {
            Localization.OnLanguageChange += OnLanguageChange;
            selectToggle.onValueChanged.AddListener(PerkSelectHandler);
            // The toggle listener is already attached here, so a change of isOn during this
            // refresh is forwarded to the callback.
            RefreshView();

            // The default animator state is played one frame later, not right away in OnEnable.
            Game.Coroutines.StartWaitForNextFrame(() => {
                myAnim.Play(DEFAULT_ANIM_HASH);
            });
        }

        protected virtual void OnDisable() {
            Localization.OnLanguageChange -= OnLanguageChange;
            selectToggle.onValueChanged.RemoveListener(PerkSelectHandler);
            AssignedPerk = null;
        }

        private void OnLanguageChange(string language) { RefreshView(); }

        private void PerkSelectHandler(bool selected) {
            // The callback may be null, for example if SetData was never called.
            SelectCallback?.Invoke(this, selected);
        }

        public void OnPointerExit(PointerEventData eventData) {
            // When the pointer leaves this element while it is the selected object, it is
            // deselected; instance IDs are compared to tell whether it is the same object.
            if (EventSystem.current.currentSelectedGameObject?.GetInstanceID() == this.gameObject.GetInstanceID()) {
                EventSystem.current.SetSelectedGameObject(null);
            }
        }
    }

}
