/*
 * Something whose audio muting can be read and set.
 */
using UnityEngine;

namespace Sushi.GUI.Phone.Tutorial {
    public interface IAudioMutable {
        
        bool IsAudioMuted { get; set; }
    }
}
