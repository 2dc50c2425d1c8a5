/*
 * Data for a decoration UI element: an enabled flag, a name key, an icon with an optional custom
 * icon and color, and the in-bemar value, bemar capacity and in-hand value as display strings.
 */
using UnityEngine;

namespace Pizza {
    public interface IUIPizzaDecorateElement
    {
        bool DecorateEnabled { get; }
        string DecorateNameKey { get; }
        Sprite DecorateIcon { get; }
        bool DecorateUseCustomIcon { get; }
        Color DecorateIconColor { get; }
        string DecorateInBemarValue { get; }
        string DecorateBemarCapacity { get; }
        string DecorateInHandValue { get; }
    }
}
