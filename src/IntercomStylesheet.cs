/*
 * Holds the intercom's visual assets in an asset. Backgrounds and borders are picked by Attitude
 * value, and portraits by speaker and then attitude.
 */
using System.Collections.Generic;

using UnityEngine;

using static Intercom;

public class IntercomStylesheet : ScriptableObject
{
    public Sprite               multilineBackground;
    public Sprite               singlelineBackground;
    public List<Sprite>         attitudesBackgrounds;
    public List<Sprite>         attitudesBorders;
    public List<SpeakerAttitudes> speakersAndAttitudes;

    /// <summary>
    /// Attitude values index the list directly (Neutral 0, Negative 1, Positive 2). A list shorter
    /// than the value returns null instead of throwing.
    /// </summary>
    public Sprite GetBorder(Attitude att)
    {
        if ((int)att >= attitudesBorders.Count)
        {
            return null;
        }
        return attitudesBorders[(int) att];
    }
    public Sprite GetBackground(Attitude att)
    {
        if ((int) att >= attitudesBackgrounds.Count)
        {
            return null;
        }
        return attitudesBackgrounds[(int) att];
    }

    /// <summary>
    /// Linear search that returns the first matching entry. It returns null when none matches, and
    /// Intercom calls Get on the result without a check.
    /// </summary>
    public SpeakerAttitudes GetSpeaker(Speaker speaker)
    {
        foreach (SpeakerAttitudes att in speakersAndAttitudes)
        {
            if (att.speaker == speaker)
            {
                return att;
            }
        }

        return null;
    }

    [System.Serializable]
    public class SpeakerAttitudes
    {
        public Speaker speaker;
        public Sprite neutral;
        public Sprite negative;
        public Sprite positive;

        /// <summary>
        /// Returns null for any attitude value outside the three named ones.
        /// </summary>
        public Sprite Get(Attitude att)
        {
            if (att == Attitude.Neutral)
            {
                return neutral;
            }

            if (att == Attitude.Negative)
            {
                return negative;
            }

            if (att == Attitude.Positive)
            {
                return positive;
            }

            return null;
        }
    }
}
