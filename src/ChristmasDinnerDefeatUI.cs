/*
 * Game-over window for the dinner mode. Each time it opens it looks up ChristmasDinnerUI and
 * rebinds the exit and restart buttons so they hand the confirmation flow to it. It raises
 * OnOpenWindow and OnCloseWindow so modules such as ChristmasDinnerFrozenUI can react. While open
 * it follows controller changes and keeps the restart button focused for joystick players.
 */
using System;
using CS.GUI;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LanleTix;

public class ChristmasDinnerDefeatUI : GUIGenericWindow
{
    [SerializeField] private Button exitButton;
    [SerializeField] private Button restartButton;
    
    private ChristmasDinnerUI christmasDinnerUI;
    
    public event Action OnOpenWindow;
    public event Action OnCloseWindow;

    public override void OpenWindow()
    {
        base.OpenWindow();

        // Looked up again on every open; if the manager or module is missing, the field stays null
        // and both buttons do nothing.
        christmasDinnerUI = TemporalSingleton<ChristmasDinnerManager>.Me?.ChristmasDinnerModules?.Get<ChristmasDinnerUI>();   
        
        // Clearing first keeps repeated opens from stacking duplicate click handlers.
        exitButton.onClick.RemoveAllListeners();
        restartButton.onClick.RemoveAllListeners();
        
        exitButton.onClick.AddListener(Exit);
        restartButton.onClick.AddListener(Restart);
        
        OnOpenWindow?.Invoke();
        
        // A joystick has no pointer, so the restart button is given focus to make it pressable
        // right away.
        if (Game.Input.JoystickControl)
        {
            EventSystem.current.SetSelectedGameObject(restartButton.gameObject);
        }

        // Subscribed only while the window is open; CloseWindow removes it.
        Game.Input.OnControllerChanged += MeOnOnControllerChanged;
    }

    public override void CloseWindow()
    {
        base.CloseWindow();
        
        Game.Input.OnControllerChanged -= MeOnOnControllerChanged;
        
        OnCloseWindow?.Invoke();
    }
    
    void Restart()
    {
        christmasDinnerUI?.Restart(this);
    }

    void Exit()
    {
        christmasDinnerUI?.Exit(this);
    }
    
    /// <summary>
    /// Refocuses the restart button whenever input switches to a joystick while the window is
    /// shown.
    /// </summary>
    private void MeOnOnControllerChanged(ControllerType controllerType)
    {
        if (controllerType == ControllerType.Joystick)
        {
            EventSystem.current.SetSelectedGameObject(restartButton.gameObject);
        }
    }
}
