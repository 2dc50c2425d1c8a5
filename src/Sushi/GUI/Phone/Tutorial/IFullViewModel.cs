/*
 * A full view model adds a pause flag to audio muting.
 */
using UnityEngine;

namespace Sushi.GUI.Phone.Tutorial {
    public interface IFullViewModel : IAudioMutable {
        
        bool IsPaused { get; set; }
    }
}
