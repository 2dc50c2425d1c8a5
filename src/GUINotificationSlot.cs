/*
 * Holds at most one notification. Adopting a new one first breaks the previous one so it fades out
 * early, and an empty slot reports progress 1.
 */
using UnityEngine;

public class GUINotificationSlot : MonoBehaviour
{
    private GUINotificationBase notification;

    public float DisplayProgress 
    {
        get 
        {
            // Unity's object null check also treats a destroyed notification as absent, so a
            // finished notification reads as none.
            if (notification)
            {
                return notification.DisplayProgress;
            }

            return 1f;
        }
    }

    public bool Empty => notification == null;

    public void Clear()
    {
        if (notification != null)
        {
            notification.Break();
            notification = null;
        }
    }

    public void Adopt(GUINotificationBase notif, bool parentize)
    { 
        if (!Empty)
        {
            Clear();
        }

        if (parentize)
        { 
            notif.transform.SetParent(transform, false);
        }

        notification = notif;
    }
}
