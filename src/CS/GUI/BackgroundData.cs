/*
 * Serializable pair that links a main menu background object to the audio clip that goes with it,
 * both exposed read-only.
 */
using System;
using UnityEngine;

namespace CS.GUI
{
    [Serializable]
    public class BackgroundData
    {
        [SerializeField] GUIMainMenuBackground background = default;
        [SerializeField] AudioClip music = default;

        public GUIMainMenuBackground Background { get { return background; } }
        public AudioClip Music { get { return music; } }
    }
}
