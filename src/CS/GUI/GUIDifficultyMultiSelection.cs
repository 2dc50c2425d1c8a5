/*
 * Lets the player toggle any number of difficulty buttons on or off. Each button maps to an int in
 * a serialized dictionary, and Difficulties returns those ints in the order the buttons were
 * turned on. Every toggle swaps the button's sprite switcher state and raises OnSelectDifficulty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace CS.GUI
{
    public class GUIDifficultyMultiSelection : MonoBehaviour
    {
        [SerializeField] private DifficultyButtonsDictionary difficultyButtons;
        private List<Button> selectedButtons = new List<Button>();
                
        public Action OnSelectDifficulty;

        IEnumerable<int> difficulties
        {
            // Yields lazily, so Difficulties copies the values into a new list on each read.
            get { foreach (var button in selectedButtons) yield return difficultyButtons[button]; }
        }
        
        public List<int> Difficulties => difficulties.ToList();

        private void Awake()
        {
            foreach (var b in difficultyButtons.Keys)
            {
                b.onClick.RemoveAllListeners();
                // foreach gives each closure its own b, so each button toggles itself.
                b.onClick.AddListener(() => { SelectButton(b); });
            }
        }
        
        void SelectButton(Button b)
        {
            if (selectedButtons.Contains(b))
            {
                selectedButtons.Remove(b);
                b.GetComponentInChildren<SelectedDeselectedSpriteSwitcher>().Deselect();
            }
            else
            {
                selectedButtons.Add(b);
                b.GetComponentInChildren<SelectedDeselectedSpriteSwitcher>().Select();
            }
            OnSelectDifficulty?.Invoke();
        }

        public void ResetSelection()
        {
            // Walks backwards so RemoveAt does not shift entries not yet visited; no
            // OnSelectDifficulty is raised here.
            for (var i = selectedButtons.Count - 1; i >= 0; i--)
            {
                selectedButtons[i].GetComponentInChildren<SelectedDeselectedSpriteSwitcher>().Deselect();
                selectedButtons.RemoveAt(i);
            }
        }
    }
}
