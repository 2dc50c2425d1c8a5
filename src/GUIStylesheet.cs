/*
 * Asset holding shared sprites and colors for normal, highlighted and error UI states, created
 * from the CS/GUIStylesheet create menu.
 */
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "GUIStylesheet", menuName = "CS/GUIStylesheet", order = 103)]
public class GUIStylesheet : ScriptableObject
{
    public Sprite normalSprite;
    public Sprite highlightSprite;
    public Sprite errorSprite;

    public Color normalColor;
    public Color errorColor;
    public Color highlightColor;

    public Image image;
}
