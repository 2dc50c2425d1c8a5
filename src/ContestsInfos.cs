/*
 * Serializable contest tuning values: interval counts, a chance, a reward ID, per-place values
 * with ranges, and a juror weight.
 */
using UnityEngine;
using System;

[Serializable]
public class ContestsInfos
{
    public int minDifferentInterval;
    public int minSameInterval;
    public int minGoldStatueLeftInterval;
    public int allGoldsAchievedInterval;

    public float contestsChance;

    public int ratRewardID;

    public float firstPlace;
    public float firstPlaceRange;

    public float secondPlace;
    public float secondPlaceRange;

    public float thirdPlace;
    public float thirdPlaceRange;

    public float jurorWeight;
}
