/*
 * Forwards a destroyed object's renderer to the kitchen scene setter. A sender with FanDestruction
 * is swapped for its ObjectWithMainRenderer, and MyID is mapped through BreakableIDandID. Unmapped
 * IDs are ignored, and exceptions from SetRender are logged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AfterDestroySetterToKitchenSetterScene : MonoBehaviour
{
    public static Dictionary<int, int> BreakableIDandID = new Dictionary<int, int>();

    public static void EnterToSetter(int MyID, GameObject sender)
    {
        if (sender.GetComponent<FanDestruction>() != null) {
            sender = sender.GetComponent<FanDestruction>().ObjectWithMainRenderer;
        }
        try {
            if (BreakableIDandID.ContainsKey(MyID)) {
                KitchenSceneSetter.Me.SetRender(sender, BreakableIDandID[MyID]);
            }
        }
        catch (Exception e) {
            Debug.Log("Unkown GameObjct to set. Message: " + e.Message);
        }
    }
}
