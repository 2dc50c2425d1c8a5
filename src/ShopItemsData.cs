/*
 * Asset listing shop duplicate entries, each pairing game states and an asset bundle type with a
 * list of integer ids.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ShopItemsData", menuName = "CS/ShopItemsData", order = 115)]
public class ShopItemsData : ScriptableObject
{
   public List<DuplicatesToRoll> shopDuplicates;
}

[Serializable]
public class DuplicatesToRoll
{
   public List<GameState> gameState;
   public AssetBundleType type;
   public List<int> ids;
}
