/*
 * Shows the darts result and stores it, with the player's details, in the saved score list.
 * OpenScoreScreen must run before SaveScore, because it sets the points that SaveScore records; it
 * also stops the game and releases the cursor so the text fields can be used. SaveScore reloads
 * the saved data, appends one entry to DartsGameMenager.score.list, saves the list and hides the
 * panel.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace BELLATIX
{
    public class EndDartsScreen : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so it points at whichever instance woke last.
        /// </summary>
        public static EndDartsScreen Me;
        public GameObject ScorePanel;
        public TextMeshProUGUI ScoreText;
        public TMP_InputField NickInput;
        public TMP_InputField NameInput;
        public TMP_InputField SurnameInput;
        public TMP_InputField NumberInput;
        public TMP_InputField EmailInput;
        /// <summary>
        /// Kept from OpenScoreScreen until SaveScore writes it; it stays zero if the screen was
        /// never opened.
        /// </summary>
        private int points;

        private void Awake()
        {
            Me = this;
        }

        // Ends the throwing, frees the cursor and shows the points so the player can sign them.
        public void OpenScoreScreen(int points)
        {
            this.points = points;
            DartsGameMenager.Me.GameStarted = false;
            Game.KitchenServices.KitchenInput.CursorLocked = false;
            Game.KitchenServices.KitchenInput.CursorVisible = true;
            if (ScoreText != null)
            {
                ScoreText.text = points.ToString();
            }
            if (ScorePanel != null)
            {
                ScorePanel.SetActive(true);
            }
        }

        // Adds the signed score to the saved list (loaded first, so earlier scores stay) and writes it.
        public void SaveScore()
        {
            SaveLoadData.Load();
            if (DartsGameMenager.score.list == null)
            {
                DartsGameMenager.score.list = new List<Person>();
            }
            Person person = new Person();
            person.nick = NickInput != null ? NickInput.text : "";
            person.name = NameInput != null ? NameInput.text : "";
            person.surname = SurnameInput != null ? SurnameInput.text : "";
            int number;
            // A number field that is missing, empty or not a whole number (for example "12a") is
            // saved as 0.
            person.number = NumberInput != null && int.TryParse(NumberInput.text, out number) ? number : 0;
            person.email = EmailInput != null ? EmailInput.text : "";
            person.score = points;
            DartsGameMenager.score.list.Add(person);
            SaveLoadData.Save();
            if (ScorePanel != null)
            {
                ScorePanel.SetActive(false);
            }
        }
    }
}
