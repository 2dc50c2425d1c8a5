/*
 * Options panel where the player types a folder for their own radio music. The path is checked as
 * it is typed, and a valid one is written to the global INI config. LoadMusic stores the path in
 * PlayerPrefs and hands it to the radio settings.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;


namespace CS.GUI
{
    public class GUIOptionsOwnMusic : MonoBehaviour
    {
        [SerializeField] private InputField PathWindow;
        [SerializeField] private GameObject pathError;
        [SerializeField] private GUIStylesheet stylesheet;
        [SerializeField] private string ActualPath;

        private void Start()
        {
            // Registered in Start, which runs after the first OnEnable, so the first fill of the
            // field skips ChangeActualPath but later enables do not.
            PathWindow.onValueChanged.AddListener(ChangeActualPath);
        }

        void OnEnable()
        {
            pathError.SetActive(false);
            PathWindow.textComponent.color = stylesheet.normalColor;
            ActualPath = Game.Settings.Radio.CurrentMusicDirectoryPath;
            PathWindow.text = Game.Settings.Radio.CurrentMusicDirectoryPath;
        }

        void ChangeActualPath(string value)
        {
            ActualPath = value;
            if (!Directory.Exists(ActualPath))
            {
                // Turning the error object off before on restarts its enable-time behaviour even
                // when it is already shown.
                pathError.SetActive(false);
                pathError.SetActive(true);
                PathWindow.textComponent.color = stylesheet.errorColor;
                return;
            }
            pathError.SetActive(false);
            PathWindow.textComponent.color = stylesheet.normalColor;
            CS.Settings.INI.GlobalConfig.Set("other", "ownMusicPath", PathWindow.text);
        }

        public void LoadMusic()
        {
            // Nothing is applied unless the last typed path is an existing directory.
            if (Directory.Exists(ActualPath))
            {
                PlayerPrefs.SetString("OwnMusicPath", PathWindow.text);
                Game.Settings.Radio.ChangeMusicDirectoryPath(PathWindow.text);
            }
        }

        public void ReturnToDefault()
        {
            PathWindow.text = Game.Settings.Radio.MusicDefaultDirectoryPath;
            ActualPath = Game.Settings.Radio.MusicDefaultDirectoryPath;
            LoadMusic();
        }
    }
}
