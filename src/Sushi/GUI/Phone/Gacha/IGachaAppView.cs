/*
 * A gacha app view says whether the bottom bar should be shown.
 */
using UnityEngine;

namespace Sushi.GUI.Phone.Gacha {
    public interface IGachaAppView {

        bool ShouldDisplayBottomBar { get; }
    }
}
