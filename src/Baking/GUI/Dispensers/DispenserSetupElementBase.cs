/*
 * Base for every entry in the dispenser setup lists. It holds the shared icon, name label and
 * button references, the data each subtype binds, and the unlock state and price the window reads.
 * The required GUISelectionAnimatorLocker is fetched in Awake, and its select event plays a sound
 * through MasterAudio.
 */
using CS.GUI;
using DarkTonic.MasterAudio;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Baking.GUI.Dispensers
{
    [RequireComponent(typeof(GUISelectionAnimatorLocker))]
    public class DispenserSetupElementBase : MonoBehaviour
    {
        [SerializeField]
        private string selectSound = "DispenserClickSound";

        [SerializeField]
        protected Image coveringIconImage;
        [SerializeField]
        protected AutoLocalizedText nameLabel;
        [SerializeField]
        protected Button buttonElement;

        public GUISelectionAnimatorLocker guiSelectionAnimatorLocker;

        public CakeCoveringDefinitionInstance CakeCoveringDefinitionInstance { get; protected set; }
        public LooseProductDispenserData LooseProductDispenserData { get; protected set; }
        public FigurinesBundleData FigurinesBundleData { get; protected set; }

        /// <summary>
        /// By default an element is free and unlocked. Only subtypes that override these two
        /// properties can be bought.
        /// </summary>
        public virtual bool IsUnlocked => true;
        public virtual float Price => 0;

        public Button ButtonElement => buttonElement;

        private void Awake()
        {
            guiSelectionAnimatorLocker = GetComponent<GUISelectionAnimatorLocker>();
            if (guiSelectionAnimatorLocker != null)
            {
                guiSelectionAnimatorLocker.OnSelect += PlaySound;
            }
        }

        private void PlaySound(GUISelectionAnimatorLocker locker)
        {
            // Leaving the sound name empty in the inspector turns the select sound off.
            if (!string.IsNullOrEmpty(selectSound))
            {
                MasterAudio.PlaySoundAndForget(selectSound);
            }
        }

        /// <summary>
        /// Does nothing by default. Subtypes that can be removed override it.
        /// </summary>
        public virtual void DeleteElement()
        {
        }
    }
}
