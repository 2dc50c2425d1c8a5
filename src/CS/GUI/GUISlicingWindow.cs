/*
 * Lets the player pick a slicing style (slice, stripe or cube) and confirm it. ChooseSlicing maps
 * UI command strings to button indices 0 to 2, or to TryGo for confirmation. ChooseButton moves
 * the choice to an interactable button, plays Chosen or Unchosen animator triggers and moves the
 * event-system selection. OpenWindow activates the window and sets goSemaphore to 0. TryGo closes
 * the window and sets it to 2. Closing with a right click leaves it at 0.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using Rewired;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace CS.GUI
{ 
	
	public class GUISlicingWindow : GUIGenericWindow
	{

		public GameObject slicingControlls;
		public GameObject slicingButtons;
		public GameObject choiceButtons;
		public GameObject goButton;
		[SerializeField]
		private Button sliceButton;
		[SerializeField]
		private Button stripeButton;
		[SerializeField]
		private Button cubeButton;
        [SerializeField] private List<Button> buttons = new List<Button>();

		public Text weaponName;
		public Text weaponDurabilty;
		[HideInInspector]
		public GameObject gui;
		[SerializeField]
		private List<Animator> choiceButtonsAnimators;
		private KnifeBetter knifeBetter;
		public int goSemaphore = 0;
        public bool limitSlicingPossibilities = true;

		public void ChooseSlicing(string choice)
		{
			switch (choice)
			{
				case "SLIC":
					ChooseButton(0, true);
					break;
				case "STRI":
					ChooseButton(1, true);
					break;
				case "CUBE":
					ChooseButton(2, true);
                    break;
				case "GO":
					TryGo();
					break;
			}
		}

		public void TryGo()
		{
			CloseWindow();
			Game.KitchenServices.KitchenInput.SetCursor(true, false);
			goSemaphore = 2;
		}

		/// <summary>
		/// Out-of-range input returns -1. Otherwise the index advances to the next interactable
		/// button, wrapping modulo 3. For example, a request for 2 with cube disabled and slice
		/// enabled yields 0. The loop ends because at least one interactable button exists at that
		/// point.
		/// </summary>
		private int ChooseButton(int nr, bool select=true)
		{
			if (nr < 0 || nr > 2)
			{
				return -1;
			}
            if (buttons.Any(b => b.interactable))
            {
				while (!buttons[nr].interactable)
                {
					nr = (nr + 1) % 3;
				}
			}
			else
			{
				// With no interactable button the result is -1, so every animator receives
				// Unchosen.
				nr = -1;
				
			}


			for (int i = 0; i < choiceButtonsAnimators.Count; i++)
			{
				// Both triggers are reset first so that a trigger still pending from an earlier
				// call cannot fire afterwards.
				choiceButtonsAnimators[i].ResetTrigger("Chosen");
				choiceButtonsAnimators[i].ResetTrigger("Unchosen");
				if (i == nr)
				{
					choiceButtonsAnimators[i].SetTrigger("Chosen");
				}
				else
				{
					choiceButtonsAnimators[i].SetTrigger("Unchosen");
				}
			}
            if (nr == -1)
            {
				return nr;
            }

			if (select && EventSystem.current.currentSelectedGameObject != choiceButtonsAnimators[nr].gameObject)
            {
				EventSystem.current.SetSelectedGameObject(choiceButtonsAnimators[nr].gameObject);
            }
			return nr;
		}

		public override void CloseWindow()
		{
			base.CloseWindow();
			// Deactivating the GameObject also stops Update until OpenWindow activates it again.
			gameObject.SetActive(false);
		}

		private void Start()
		{
			ChooseButton(0);
		}

		void Update()
		{
			if (GameManager.Paused)
			{
				return;
			}

			if (Game.Input.SpecialAction.GetButtonDown())
			{
				TryGo();
			}

			if(Game.Input.RightClick.GetButtonDown())
            {
				CloseWindow();
            }
		}

		public override void OpenWindow()
        {
			base.OpenWindow();
			Game.KitchenServices.KitchenInput.SetCursor(false, true);
			goSemaphore = 0;

			gameObject.SetActive(true);
			slicingControlls.SetActive(true);
		}
	}
}
