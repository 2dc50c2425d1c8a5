/*
 * Single-choice difficulty picker in which exactly one button from the serialized button-to-int
 * map is selected at a time. The selected button is shown by its sprite switcher and made
 * non-interactable so it can't be clicked again. Awake selects the first entry as the default and
 * wires every button, and each choice raises OnSelectDifficulty. DifficultyButtonsDictionary
 * stores button–difficulty pairs in a list Unity can serialize and rebuilds the dictionary from
 * it.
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
    public class GUIDifficultySelection : MonoBehaviour
    {
        [SerializeField] private DifficultyButtonsDictionary difficultyButtons;
        private Button selectedButton;
        
        public Action OnSelectDifficulty;
        
        public int Difficulty
        {
            get
            {
	            // With nothing selected this falls back to the first entry's value, or 0 if the
	            // map is empty.
	            return selectedButton == null
		            ? difficultyButtons.FirstOrDefault().Value
		            : difficultyButtons[selectedButton];
            }
        }
        
		private void Awake()
        {
	        // First throws on an empty map, so at least one button must be configured;
	        // OnSelectDifficulty is raised here too.
	        SelectButton(difficultyButtons.First().Key); // default difficulty
            foreach (var b in difficultyButtons.Keys)
            {
                b.onClick.RemoveAllListeners();
                b.onClick.AddListener(() => { SelectButton(b); });
            }
        }
        
        void SelectButton(Button b)
        {
            if (selectedButton != null)
            {
                // The previous button becomes clickable again before the new one is locked.
                selectedButton.interactable = true;
                selectedButton.GetComponentInChildren<SelectedDeselectedSpriteSwitcher>().Deselect();
            }

            selectedButton = b;
            selectedButton.interactable = false;
            selectedButton.GetComponentInChildren<SelectedDeselectedSpriteSwitcher>().Select();
            OnSelectDifficulty?.Invoke();
        }
    }
    
    /// <summary>
    /// As with IdSpriteDictionary, the list is the source: both callbacks refill the dictionary
    /// from it, keeping the first entry for a repeated button.
    /// </summary>
    [Serializable]
    public class DifficultyButtonsDictionary : Dictionary<Button, int>, ISerializationCallbackReceiver
    {
        [SerializeField] private List<DifficultyButton> list;
        
        public void OnAfterDeserialize()
        {
	        if (list == null || list.Count != Count)
	        {
		        OnBeforeSerialize();
	        }
        }

        public void OnBeforeSerialize()
        {
	        this.Clear();

	        if (list == null)
	        {
		        list = new List<DifficultyButton>();
	        }

	        for (int i = 0; i < list.Count; i++)
	        {
		        if (!this.ContainsKey(list[i].Button))
		        {
			        this.Add(list[i].Button, list[i].Difficulty);
		        }
	        }
        }
    }
}
