/*
 * Swaps the sprite on the target button's image between a highlighted sprite and a normal sprite
 * when its two public methods are called.
 */
using UnityEngine;
using UnityEngine.UI;

public class DropdownButtonHandler : MonoBehaviour
{
    [SerializeField]
    private Button targetButton;

    [SerializeField]
    private Sprite highlightedSprite;

    [SerializeField]
    private Sprite normalSprite;

    public void HighlightButton()
    {
        targetButton.image.sprite = highlightedSprite;
    }
    public void UnhighlightButton()
    {
        targetButton.image.sprite = normalSprite;
    }
}
