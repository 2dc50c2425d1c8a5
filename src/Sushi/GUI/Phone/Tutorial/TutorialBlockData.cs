/*
 * Immutable per-block data pairing a tutorial configuration with the listener for block events.
 * Most properties read through to the configuration, and IsUnlocked asks the current game service
 * on every access instead of caching. IsValid is false for the default struct, so blocks check it
 * before using anything else.
 */
using System.Collections.Generic;
using Sushi.Tutorial;
using UnityEngine;
using UnityEngine.Video;

namespace Sushi.GUI.Phone.Tutorial
{
    public readonly struct TutorialBlockData
    {
        public TutorialConfiguration TutorialConfiguration { get; }
        public ITutorialBlockEventsListener Listener { get; }

        public bool IsUnlocked => Game.CurrentSushiGameService.Tutorial.IsUnlocked(TutorialConfiguration.Id); 
        public Sprite Thumbnail => TutorialConfiguration.Thumbnail;
        public VideoClip Clip => TutorialConfiguration.Video;
        public string LocId => TutorialConfiguration.LocalizationId;
        public IReadOnlyList<TutorialSubtitleEntry> Subtitles => TutorialConfiguration.Subtitles;
        public bool IsValid => TutorialConfiguration != null && Listener != null;

        public TutorialBlockData(TutorialConfiguration tutorialConfiguration, ITutorialBlockEventsListener listener)
        {
            TutorialConfiguration = tutorialConfiguration;
            Listener = listener;
        }
    }
}
