/*
 * Moves the music to the menu source when a pause screen opens during gameplay, and instantly back
 * to radio when it closes, unless the application is quitting.
 */
using UnityEngine;

public class PauseMusicActiver : MonoBehaviour
{
    public void EnableMenuMusic()
    {
        if (GameManager.DuringGame)
            MusicManager.Me.ChangeMusicSource(MusicManager.MusicMode.MainMenu);
    }

    public void ReturnToGameMusic()
    {
        if (GameManager.DuringGame && !_isAppQuiting)
        {
            // Stops every running fade on the music manager first, so an unfinished menu fade-in
            // cannot raise the menu volume again after this switch.
            MusicManager.Me.StopAllCoroutines();
            MusicManager.Me.InstantMute(MusicManager.MusicMode.MainMenu);
            MusicManager.Me.InstantUnmute(MusicManager.MusicMode.Radio);
        }
    }

    /// <summary>
    /// Set by OnApplicationQuit so that ReturnToGameMusic does nothing while the application shuts
    /// down.
    /// </summary>
    private bool _isAppQuiting = false;
    private void OnApplicationQuit()
    {
        _isAppQuiting = true;
    }
}
