/*
 * Models a rival whose points start at a random value from its data and then move by one random
 * gain or loss per call to UpdatePoints. FillFromData must run first, since it sets the name and
 * overwrites the default loss chance and the weekly ranges.
 */
namespace Assets.Scripts.Bakery
{
    using Configuration;
    using System;
    using UnityEngine;
    public class RivalBakery
    {
        public string Name
        {
            get;
            private set;
        }
        public int Points
        {
            get;
            private set;
        }

        float ChanceToLossInsteadOfEarn = 25f;


        Vector2 WeeklyEarnCount;
        Vector2 WeeklyLossCount;

        public void FillFromData(RivalBakeryData rivalBakeryData)
        {
            Name = rivalBakeryData.ShowingName;
            Points = UnityEngine.Random.Range((int)rivalBakeryData.StartPoints.x, (int)rivalBakeryData.StartPoints.y);
            ChanceToLossInsteadOfEarn = rivalBakeryData.ChanceToLossInsteadOfEarn;
            WeeklyEarnCount = rivalBakeryData.WeeklyEarnCount;
            WeeklyLossCount = rivalBakeryData.WeeklyLossCount;
        }

        public void UpdatePoints()
        {
            // Unity's int Range excludes its upper bound, so chance is 0..99; with a loss chance
            // of 25, rolls 0..24 lose points, 25 in 100. The same exclusion applies to the start,
            // loss and earn ranges, after x and y are truncated to int.
            int chance = UnityEngine.Random.Range(0, 100);
            if(chance < ChanceToLossInsteadOfEarn)
            {
                Points -= UnityEngine.Random.Range((int)WeeklyLossCount.x, (int)WeeklyLossCount.y);
            }
            else
            {
                Points += UnityEngine.Random.Range((int)WeeklyEarnCount.x, (int)WeeklyEarnCount.y);
            }
        }
    }
}
