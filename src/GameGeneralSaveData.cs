/*
 * Serializable save pack holding the kitchen id, the content ids and the game state; the default
 * constructor gives an empty kitchen and no content.
 */
using System.Collections.Generic;

[System.Serializable]
public class GameGeneralSaveData : ISavePack
{
    public string kitchenId;
    public string[] contentIDCollection;
    public GameState gameState;

    public GameGeneralSaveData()
    {
        kitchenId = string.Empty;
        contentIDCollection = new string[] { };
        gameState = GameState.EmptyGame;
    }

    public GameGeneralSaveData(string kitchenId, string[] contentIDCollection, GameState gameState)
    {
        this.kitchenId = kitchenId;
        this.contentIDCollection = contentIDCollection;
        this.gameState = gameState;
    }

    public void AfterLoad()
    {

    }

    public void BeforeSave()
    {

    }

    /// <summary>
    /// Always returns false, with a null payload and an id of int.MinValue, so this pack never
    /// supplies binary data.
    /// </summary>
    public bool BinaryData(out int id, out byte[] data)
    {
        data = null;
        id = int.MinValue;
        return false;
    }

    public void DeserializeBinary(Dictionary<int, byte[]> data)
    {

    }
}
