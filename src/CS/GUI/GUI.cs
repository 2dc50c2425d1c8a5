/*
 * Two small UI behaviours: one keeps a legacy input field's text matching a serialized regex by
 * undoing rejected edits, and one fills the main menu's continue panel from the latest save. The
 * save loader takes the image, name, date and path from the last save entry. It then loads that
 * save only to read its game mode, and wires the continue button to load the same path.
 */
using System;
using Baking.GUI.PhoneUI;
using UnityEngine;
using Settings;
using CS.ChaosTool;
using CS.Quests;
using Baking;
using Shelter;
using UnityEngine.Video;
using LanleTix;


namespace CS.GUI
{
    [RequireComponent(typeof(UnityEngine.UI.InputField))]
    public class InputFieldRegex : MonoBehaviour
    {
        private UnityEngine.UI.InputField inputField;
        [SerializeField] private string RegexPattern;
        private System.Text.RegularExpressions.Regex regex;
        /// <summary>
        /// Last value that was empty or matched the pattern, restored when an edit is rejected.
        /// </summary>
        private string oldValue;

        void Awake()
        {
            inputField = GetComponent<UnityEngine.UI.InputField>();
            inputField.onValueChanged.AddListener(ValidateInput);
            // Compiled once in Awake, so later changes to RegexPattern have no effect. IsMatch
            // finds a match anywhere in the text, so an unanchored pattern like [0-9] still
            // accepts a1.
            regex = new System.Text.RegularExpressions.Regex(RegexPattern);
            oldValue = inputField.text;
        }

        public void ValidateInput(string value)
        {
            // Empty text is always accepted, so the field can be cleared even if the pattern needs
            // a character.
            if (value.Length == 0 || regex.IsMatch(value))
            {
                oldValue = value;
            }
            else
            {
                // Assigning text raises onValueChanged again, so this method re-enters with the
                // restored value.
                inputField.text = oldValue;
            }
        }
    }

    public class LastSaveLoader : MonoBehaviour
    {
        [SerializeField] private UnityEngine.UI.Image saveImage;
        [SerializeField] private AutoLocalizedText saveName;
        [SerializeField] private AutoLocalizedText saveDate;
        [SerializeField] private AutoLocalizedText gameMode;
        [SerializeField] private UnityEngine.UI.Button continueButton;
        private string savePath;

        void Awake()
        {
            LoadLastSaveData();
            SetButtonAction();
        }

        public void LoadLastSaveData()
        {
            // Frees the texture made for the previous miniature before a reload replaces it.
            if (!saveImage.sprite.IsNull())
                Destroy(saveImage.sprite.texture);

            var saveData = Game.SaveLoadManager.GetLastSave();
            // With no last save, the method returns here and the labels and savePath keep their
            // old values.
            if (saveData == null)
                return;
            if (!saveData.miniature.IsNull())
            {
                saveImage.enabled = true;
                saveImage.sprite = saveData.miniature.ToSprite();
            }
            else
                saveImage.enabled = false;
            saveName.text = saveData.name;
            saveDate.text = saveData.date.ToString();
            savePath = saveData.path;
            try
            {
                // The whole save is loaded just to read its game state; any exception hides the
                // mode label instead of stopping the menu.
                var saveContext = Game.SaveLoadManager.Load(saveData.path, false);
                var generalData = saveContext.FindSaveData<GameGeneralSaveData>();
                if (generalData != null)
                {
                    gameMode.text = GameStateToLocalizationKey(generalData.gameState);
                }
                else
                {
                    gameMode.gameObject.SetActive(false);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Error occured during loading last save data: " + e);
                gameMode.gameObject.SetActive(false);
            }
        }

        public void SetButtonAction()
        {
            continueButton.onClick.RemoveAllListeners();
            // The lambda reads savePath at click time, so a later LoadLastSaveData retargets the
            // button. RemoveAllListeners keeps repeated calls from stacking loads.
            continueButton.onClick.AddListener(() => LanleTix.Singleton<GameManager>.Me.LoadGame(savePath, false));
        }

        private string GameStateToLocalizationKey(GameState gameState)
        {
            // Flags are tested in this order and the first hit wins, so a state with both Career
            // and Sandbox gives career_mode; none of them gives an empty key.
            if (gameState.HasFlag(GameState.Career))
            {
                return "career_mode";
            }
            else if (gameState.HasFlag(GameState.PelneLor))
            {
                return "gmode_DLC_01";
            }
            else if (gameState.HasFlag(GameState.ChristmasDinner))
            {
                return "gmode_christmas_name";
            }
            else if (gameState.HasFlag(GameState.Sandbox))
            {
                return "sandbox";
            }
            else if (gameState.HasFlag(GameState.CookingSchool))
            {
                return "cookingschool";
            }
            else if (gameState.HasFlag(GameState.Baking))
            {
                return "gmode_DLC_02_title";
            }
            else if (gameState.HasFlag(GameState.Pizza))
            {
                return "pizza_mode";
            }
            else if (gameState.HasFlag(GameState.Shelter))
            {
                return "shelter_mapLabel_shelter";
            }
            return String.Empty;
        }
    }
}
