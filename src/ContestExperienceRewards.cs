/*
 * Serializable pair that links a contest place to the experience it grants.
 */
using UnityEngine;
using System;

[Serializable]
public class ContestExperienceRewards
{
    public int place;
    public int experienceGained;
}
