/*
 * Asset that maps each game state to the pause-menu button types shown for it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "GUIPauseMenuButtonsConfgiuration", menuName = "Menu Pause Buttons Confgiuration")]
public class GUIPauseMenuButtonsConfgiuration : ScriptableObject
{
    [SerializeField]
    List<GUIPauseMenuButtonConfigurationData> pauseMenuButtonConfigurationDataCollection;
    
    public List<GUIPauseMenuButtonType> GetAllGUIPauseMenuButtonsByGameState(GameState gameState)
    {
        // SingleOrDefault throws if two entries share a state. With no entry it returns null, and
        // reading ButtonTypesCollection then throws, so each state needs exactly one entry.
        return pauseMenuButtonConfigurationDataCollection.SingleOrDefault((GUIPauseMenuButtonConfigurationData configurationData) => configurationData.GameState == gameState).ButtonTypesCollection;
    }

    /// <summary>
    /// Serializable so the entries can be edited inside the asset.
    /// </summary>
    [System.Serializable]
    internal class GUIPauseMenuButtonConfigurationData
    {
        [SerializeField]
        GameState gameState;
        [SerializeField]
        List<GUIPauseMenuButtonType> buttonTypesCollection;

        public GameState GameState => gameState;
        public List<GUIPauseMenuButtonType> ButtonTypesCollection => buttonTypesCollection;
    }
}
