/*
 * Runs a paged slide show in a modal window: one slide from the list is active at a time, with
 * back and next buttons and an optional page counter. OpenWindow stores the callbacks, pauses
 * time, blurs the background and shows slide 0; CloseWindow reverses these steps and calls
 * onClose. On the last slide, with closeSelfAfterLastSlide set, the next button closes the window;
 * otherwise it advances. Joystick accept and cancel in Update mirror next and back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CinematicEffects;
using LanleTix;

namespace CS.GUI
{
  public class GUISlideShow : GUIGenericWindow
  {
    [SerializeField]
    private List<GameObject> slides;

    [SerializeField]
    private GUISlideShowPagesCounter pageCounter;
    [SerializeField]
    private TextButton backButton;
    [SerializeField]
    private TextButton nextButton;
    [SerializeField]
    private string SoundOnCloseWindow;
    
    private GameObject currentSlide;

    private int currentIndex;

    private DepthOfField bgBlur;

    private Action onClose;
    private Action passedLastSlide;
    
    private bool closeSelfAfterLastSlide;

    /// <summary>
    /// At least one slide is needed, since slide 0 is shown at once. Tutorial hints stay hidden
    /// until CloseWindow.
    /// </summary>
    public void OpenWindow(Action onClose = null, Action passedLastSlide = null, bool closeSelfAfterLastSlide = true)
    {
      GUIKitchen.Me.tutorial.CanTutorialHintsBeVisible = false;
      
      this.onClose = onClose;
      this.passedLastSlide = passedLastSlide;
      this.closeSelfAfterLastSlide = closeSelfAfterLastSlide;
      
      base.OpenWindow();

      pageCounter?.Init(slides.Count);
      currentIndex = 0;
      ChangeSlide();
      bgBlur = FpsCamera.Me.overlayEffectsCamera.GetComponent<DepthOfField>();
      bgBlur.Radious = 35f;
      bgBlur.enabled = true;
      Game.KitchenServices.KitchenInput.SetCursor(Game.Input.JoystickControl, !Game.Input.JoystickControl);
      Singleton<GameManager>.Me.PauseTime();
    }

    public override void CloseWindow()
    {
      Singleton<GameManager>.Me.UnpauseTime();
      base.CloseWindow();

      DarkTonic.MasterAudio.MasterAudio.PlaySound(SoundOnCloseWindow, 1f, null, .35F);
      // Hiding the current slide leaves every slide off, so the next opening shows only slide 0.
      currentSlide.SetActive(false);
      bgBlur.enabled = false;
      GUIKitchen.Me.tutorial.CanTutorialHintsBeVisible = true;
      onClose?.Invoke();
    }

    public void NextSlideAction()
    {
      // passedLastSlide fires on each next press at the last slide. For example, with 3 slides at
      // index 2 the callback runs, the clamp keeps the index at 2, and that slide is shown again.
      if (currentIndex + 1 >= slides.Count)
      {
        passedLastSlide?.Invoke();
      }
      currentIndex = Mathf.Clamp(++currentIndex, 0, slides.Count - 1);
      currentSlide.SetActive(false);
      ChangeSlide();
    }

    public void PreviousSlideAction()
    {
      // At index 0 the decrement gives -1, which the clamp turns back into 0.
      currentIndex = Mathf.Clamp(--currentIndex, 0, slides.Count - 1);
      currentSlide.SetActive(false);
      ChangeSlide();
    }

    private void ChangeSlide()
    {
      currentSlide = slides[currentIndex];
      currentSlide.SetActive(true);
      pageCounter?.Show(currentIndex + 1);
      UpdateButtons();
    }

    private void UpdateButtons()
    {
      backButton?.gameObject.SetActive(currentIndex > 0);
      // On the last slide the label key switches from menu_button_next to continue.
      nextButton?.SetText(currentIndex == slides.Count - 1 ? "continue" : "menu_button_next");
      
      // Both possible listeners are removed before one is added, so repeated slide changes never
      // stack NextSlideAction or CloseWindow on the button.
      nextButton?.onClick.RemoveListener(CloseWindow);
      nextButton?.onClick.RemoveListener(NextSlideAction);
      
      if (currentIndex == slides.Count - 1 && closeSelfAfterLastSlide)
      {
        nextButton?.onClick.AddListener(CloseWindow);
      }
      else
      {
        nextButton?.onClick.AddListener(NextSlideAction);
      }
    }
    
    private void Update()
    {
      if (Game.Input.JoystickControl)
      {
        if (Game.Input.UIAccept.GetButtonDown())
        {
          GetNextButtonAction()?.Invoke();
        }
        if (Game.Input.UICancel.GetButtonDown())
        {
          PreviousSlideAction();
        }
      }
    }
    
    /// <summary>
    /// Must match the choice in UpdateButtons, so joystick accept does the same thing the next
    /// button would.
    /// </summary>
    private Action GetNextButtonAction()
    {
      if (currentIndex == slides.Count - 1 && closeSelfAfterLastSlide)
      {
        return CloseWindow;
      }
      else
      {
        return NextSlideAction;
      }
    }
  }
}
