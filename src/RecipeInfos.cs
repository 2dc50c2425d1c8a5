/*
 * Serializable recipe tuning: three feed counts and six Vector2 ranges named for cooking and spice
 * levels.
 */
using UnityEngine;
using System;

[Serializable]
public class RecipeInfos 
{
    public int overtimeFeedCount;
    public int dishOverFeedCount;
    public int dishDangerousFeedCount;

    public Vector2 semiRaw;
    public Vector2 perfect;
    public Vector2 tooMuch;

    public Vector2 semiBland;
    public Vector2 perfectSpice;
    public Vector2 tooSpicy;
}
