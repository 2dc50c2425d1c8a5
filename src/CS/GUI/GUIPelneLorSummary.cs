/*
 * Shows the end-of-round summary with a win or defeat panel, the collected stars and the remaining
 * time, and routes the exit and continue buttons to callbacks supplied by the caller. ShowSummary
 * opens the window, which pauses time, blurs the background and starts listening for controller
 * changes. Exit and Continue both close the window, undoing those three steps, before running
 * their callback.
 */
using System;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.CinematicEffects;
using LanleTix;

namespace CS.GUI
{
  public class GUIPelneLorSummary : GUIGenericWindow
  {
    [SerializeField]
    private GameObject victoryInfo;
    [SerializeField]
    private GameObject defeatInfo;
    [SerializeField]
    private Text collectedStarsValue;
    [SerializeField]
    private Text timeLeftText;
    [SerializeField]
    private Button exitButton;
    [SerializeField]
    private Button continueButton;

    [SerializeField]
    private Animator winAnimator;
    [SerializeField]
    private Animator defeatAnimator;
    [SerializeField]
    private Animator contentAnimator;

    private Action onExit;
    private Action onContinue;
    private DepthOfField bgBlur;

    public void ShowSummary(bool win, int collectedStars, int maxStars, float timeLeft, Action onExit, Action onContinue)
    {
      OpenWindow();

      this.onExit = onExit;
      this.onContinue = onContinue;

      victoryInfo.SetActive(win);
      defeatInfo.SetActive(!win);
      
      if (win)
      {
        winAnimator.Play("Normal");
      }
      else
      {
        defeatAnimator.Play("Normal");
      }

      contentAnimator.Play("Normal");
      
      // Shows collected over maximum; for example, 3 and 5 give "3/5".
      collectedStarsValue.text = $"{collectedStars}/{maxStars}";

      // The shown time comes from PelneLorUI, not from timeLeft; timeLeft only decides between
      // that and "0:00".
      if (timeLeft > 0f)
      {
        timeLeftText.text = PelneLorUI.Me.GetTime();
      }
      else
      {
        timeLeftText.text = "0:00";
      }

      // Continue is offered only while time is left; at 0 or below, only exit remains.
      continueButton.gameObject.SetActive(timeLeft > 0f);
      
      // Listeners are cleared before adding, so showing the summary again does not stack
      // callbacks.
      exitButton.onClick.RemoveAllListeners();
      exitButton.onClick.AddListener(Exit);
      
      continueButton.onClick.RemoveAllListeners();
      continueButton.onClick.AddListener(Continue);
      
      // Selection waits one frame and is skipped for the mouse, so controller users start with the
      // exit button focused.
      Game.Coroutines.StartWaitForNextFrame(() =>
      {
        if (Game.Input.CurrentControllerType != ControllerType.Mouse)
        {
          EventSystem.current.SetSelectedGameObject(exitButton.gameObject);
        }
      });
      
    }

    public override void OpenWindow()
    {
      base.OpenWindow();
      Singleton<GameManager>.Me.PauseTime();

      // The blur component lives on the overlay camera; CloseWindow disables it through the
      // reference stored here, so OpenWindow must run first.
      bgBlur = FpsCamera.Me.overlayEffectsCamera.GetComponent<DepthOfField>();
      bgBlur.Radious = 35f;
      bgBlur.enabled = true;
      
      Game.Input.OnControllerChanged += MeOnOnControllerChanged;
    }

    public override void CloseWindow()
    {
      base.CloseWindow();
      Singleton<GameManager>.Me.UnpauseTime();
      bgBlur.enabled = false;
      
      Game.Input.OnControllerChanged -= MeOnOnControllerChanged;
    }

    public void Exit()
    {
      CloseWindow();
      onExit?.Invoke();
    }

    public void Continue()
    {
      CloseWindow();
      onContinue?.Invoke();
    }
    
    
    private void MeOnOnControllerChanged(ControllerType controllerType)
    {
      // Switching to a joystick while the window is open focuses exit again, provided the button
      // component is enabled.
      if (controllerType == ControllerType.Joystick)
        if(exitButton.enabled)
          EventSystem.current.SetSelectedGameObject(exitButton.gameObject);
    }

  }
}
