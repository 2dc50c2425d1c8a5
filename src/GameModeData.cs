/*
 * Asset describing a game mode for menus: icons, a banner, localization IDs for the name and
 * description, and per-language banner overrides keyed by SystemLanguage.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using LanleTix;

[CreateAssetMenu(menuName = "CS/GameModeData", fileName = "GameModeData", order = 103)]
public class GameModeData : ScriptableObject
{
    [Serializable]
    public class LocalizedSpriteRecord : SerializablePair<SystemLanguage, Sprite>{}

    public Sprite icon;
    public Sprite iconHighlight;
    public Sprite banner;
    public string nameLocID;
    public string descriptionLocID;

    public List<LocalizedSpriteRecord> localizedBannerSprites;
}
