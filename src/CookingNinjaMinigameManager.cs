/*
 * Keeps the current and best minigame scores, stores the best in PlayerPrefs under a fixed key,
 * and pushes both to the kitchen UI.
 */
using CS.GUI;
using UnityEngine;

public class CookingNinjaMinigameManager : MonoBehaviour
{
    private const string COOKING_NINJA_HIGHSCORE_KEY = "COOKING_NINJA_HIGHSCORE";
    public int CurrentScore => currentScore;

    private int currentScore;
    private int highScore;
    private CookingNinjaUI cookingNinjaUI;
    private Configuration.CookingNinjaConfigurationNode.CookingNinjaMinigameSettings minigameSettings;

    private void Awake()
    {
        cookingNinjaUI = GUIKitchen.Me.cookingNinjaUI;
        minigameSettings = Game.Configurations.Common.CookingNinja.MinigameSettings;

        LoadHighScore();
        cookingNinjaUI.Refresh(currentScore, highScore);
    }

    public void IncreaseScore(int howManyTimes = 1)
    {
        // Points scale with the number of cuts. At 10 points per cut, three cuts add 30.
        currentScore += minigameSettings.PointsToAddPerCut * howManyTimes;
        
        if (cookingNinjaUI != null)
        {
            cookingNinjaUI.Refresh(currentScore, highScore);
        }
    }

    public void SaveHighScore()
    {
        // The stored best only changes when this is called. ResetScore does not refresh the UI, so
        // RefreshScoreUI must follow it.
        highScore = currentScore > highScore ? currentScore : highScore;
        PlayerPrefs.SetInt(COOKING_NINJA_HIGHSCORE_KEY, highScore);
    }

    public void LoadHighScore()
    {
        // Returns 0 when nothing has been saved yet.
        highScore = PlayerPrefs.GetInt(COOKING_NINJA_HIGHSCORE_KEY);
    }

    public void ResetScore()
    {
        currentScore = 0;
    }

    public void RefreshScoreUI()
    {
        cookingNinjaUI.Refresh(currentScore, highScore);
    }
}
