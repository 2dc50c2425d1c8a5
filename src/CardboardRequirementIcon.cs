/*
 * Holds the icon and background images of one requirement icon for other UI code to fill in.
 */
using UnityEngine;
using UnityEngine.UI;

public class CardboardRequirementIcon : MonoBehaviour
{
    public Image icon;
    public Image background;
}
