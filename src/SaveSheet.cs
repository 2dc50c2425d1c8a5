/*
 * Maps string keys to thumbnail records of a save's day, money, day time, fame and two flag
 * values, with a read-only indexer for lookup.
 */
using System.Security.Cryptography.X509Certificates;
using System.Collections.Generic;
using System;

[Serializable]
public class SaveSheet
{

    [Serializable]
    public class Thumbnail
    {
        [UnityEngine.SerializeField]
        public int day;
        [UnityEngine.SerializeField]
        public int fame;
        [UnityEngine.SerializeField]
        public int fameLevel;
        [UnityEngine.SerializeField]
        public float money;
        [UnityEngine.SerializeField]
        public float dayTime;
        [UnityEngine.SerializeField]
        public int isCustomMenuOn;
        [UnityEngine.SerializeField]
        public int isRelaxModeOn;

        public Thumbnail() { }

        /// <summary>
        /// The parameter order differs from the field order, with money and dayTime coming before
        /// fame and fameLevel.
        /// </summary>
        public Thumbnail(int day, float money, float dayTime, int fame, int fameLevel, int isCustomMenuOn, int isRelaxModeOn)
        {
            this.day = day;
            this.money = money;
            this.dayTime = dayTime;
            this.fame = fame;
            this.fameLevel = fameLevel;
            this.isCustomMenuOn = isCustomMenuOn;
            this.isRelaxModeOn = isRelaxModeOn;
        }
    }

    [UnityEngine.SerializeField]
    public Dictionary<string, Thumbnail> thumbnails = new Dictionary<string, Thumbnail>();

    /// <summary>
    /// Returns null for an unknown key instead of throwing as the dictionary's own indexer would. A
    /// null key still throws from TryGetValue.
    /// </summary>
    public Thumbnail this[string key]
    {
        get
        {
            Thumbnail t = null;
            if (thumbnails.TryGetValue(key, out t))
            {
                return t;
            }

            return null;
        }
    }
}
