/*
 * Declares a WorkerInbox component with a static Me property settable only inside the class, and
 * an empty WorkerLetter class.
 */
using UnityEngine;

public class WorkerInbox : MonoBehaviour
{
    public static WorkerInbox Me { get; private set; }
}

public class WorkerLetter
{
}
