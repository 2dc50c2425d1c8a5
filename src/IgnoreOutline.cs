using CS.Outline.NormalOutline;
using UnityEngine;

public class IgnoreOutline : MonoBehaviour
{
}
