/*
 * Lists the two pointer sources, mouse and touch, for pointer events.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Rewired.Integration.UnityUI {
    public enum PointerEventType {
        Mouse,
        Touch
    }
}
