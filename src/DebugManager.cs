/*
 * Declares an empty DebugManager component deriving from Singleton<DebugManager>.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using LanleTix;

public class DebugManager : Singleton<DebugManager>
{
}
