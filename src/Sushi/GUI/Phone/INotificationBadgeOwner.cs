/*
 * Lets an owner turn its notification badge on or off.
 */
using UnityEngine;

namespace Sushi.GUI.Phone {
    public interface INotificationBadgeOwner {
        void SetBadgeActive(bool value);
    }

}
