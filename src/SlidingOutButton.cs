/*
 * Slides a button picture between two anchored Y positions while it is hovered or highlighted, and
 * fades its optional shadow as it moves. Hover comes from the public OnPointerEnter and
 * OnPointerExit methods, which are not event-system interfaces, so they must be wired externally.
 * SetHighlighted swaps the sprite and keeps the picture slid out. A separate tutorial highlight
 * object is toggled through Highlight.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class SlidingOutButton : MonoBehaviour, IHighlightable
{
    #region Public Fields

    public Sprite standardSprite;
    public Sprite highlightedSprite;

    public float standardY;
    public float slidedOutY;

    #endregion // Public Fields

    #region Private Fields

    [SerializeField]
    private RectTransform movingPic;
    [SerializeField]
    private Image movingPicPic;
    [SerializeField]
    private Image shadowPic;
    
    public UnityEvent  onClick;
    
    /// <summary>
    /// Animation progress, clamped to the range 0 to 1 each frame.
    /// </summary>
    private float slideoutPercentage;

    private bool hovered;

    #endregion // Private Fields

    #region Properties
    
    public bool Highlighted { get; private set; }

    #endregion // Properties

    #region UI

    public void OnPointerEnter()
    {
        hovered = true;
    }

    public void OnPointerExit()
    {
        hovered = false;
    }

    protected void Update()
    {
        if (hovered || Highlighted)
        {
            // At a rate of 6 per second, a full slide takes about a sixth of a second.
            slideoutPercentage += Time.deltaTime * 6f;
        }
        else
        {
            slideoutPercentage -= Time.deltaTime * 6f;
        }

        if (slideoutPercentage > 1f)
        {
            slideoutPercentage = 1f;
        }
        else if (slideoutPercentage < 0)
        {
            slideoutPercentage = 0;
        }

        Vector2 pos = movingPic.anchoredPosition;
        pos.y = Mathf.LerpUnclamped(standardY, slidedOutY, slideoutPercentage);
        movingPic.anchoredPosition = pos;

        if (shadowPic)
        {
            Color c = shadowPic.color;
            // Shadow alpha drops from 1 at rest to 0.5 when fully slid out; for example, progress
            // 0.6 gives alpha 0.7.
            c.a = 1 - slideoutPercentage * 0.5f;
            shadowPic.color = c;
        }
    }

    public void OnClick()
    {
        onClick.Invoke();
    }

    public void SetHighlighted(bool highlighted)
    {
        movingPicPic.sprite = highlighted ? highlightedSprite : standardSprite;
        Highlighted = highlighted;
    }

    public void Highlight(bool on)
    {
        if (tutorialHighlight != null)
            tutorialHighlight.SetActive(on);
    }

	#endregion // UI

	public GameObject tutorialHighlight;
}
