/*
 * Wraps Steam's gamepad text-input overlay. Init registers a Steamworks callback for the dismiss
 * event, and a repeated Init is ignored. OpenWindow shows a single-line keyboard only in Big
 * Picture mode or on Steam Deck; elsewhere it logs a warning. On dismissal, the handler reads the
 * entered text and passes it to WindowClosed. Deinit disposes the callback.
 */
using System;
using Steamworks;
using UnityEngine;

public class GUISteamGamepadInputHandler
{
 public Action<string> WindowClosed;
 private Callback<GamepadTextInputDismissed_t> gamepadTextInputDismissed_t;

 private bool isInit;

 public void OpenWindow(string desiredText)
 {
  if (SteamAPI.IsSteamRunning() &&
      (SteamUtils.IsSteamInBigPictureMode() || SteamUtils.IsSteamRunningOnSteamDeck()))
  {
   // 24 is the maximum number of characters the overlay accepts.
   SteamUtils.ShowGamepadTextInput(EGamepadTextInputMode.k_EGamepadTextInputModeNormal,
                                   EGamepadTextInputLineMode.k_EGamepadTextInputLineModeSingleLine,
                                   string.Empty, 24u, string.Empty);
  }
  else
  {
   Debug.LogWarning("Steam is not running in big picture mode nor on Steam Deck, early return");
  }
 }

 public void Init()
 {
  if (isInit)
  {
   return;
  }
  gamepadTextInputDismissed_t =
   Callback<GamepadTextInputDismissed_t>.Create(OnGamepadTextInputDismissed);
  isInit = true;
 }
 public void Deinit()
 {
  gamepadTextInputDismissed_t.Dispose();
  isInit = false;
 }

 private void OnGamepadTextInputDismissed(GamepadTextInputDismissed_t callback)
 {
  // The buffer size is the submitted length plus one for the terminating null character.
  SteamUtils.GetEnteredGamepadTextInput(out var text, callback.m_unSubmittedText + 1);
  WindowClosed?.Invoke(text);
 }
}
