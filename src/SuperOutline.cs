/*
 * Gives a legacy UI Text exactly two Outline effects on Start. The first outline's offset scales
 * with font size, and the second is a fixed drop at (1, -1). If there is no Text component, the
 * script removes itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class SuperOutline : MonoBehaviour
{
    public Color firstColor = new Color(0, 0, 0, 1);
    public Color secondColor = new Color(0, 0, 0, 0.5f);
    
    Text text;
    Outline firstOutline;
    Outline secondOutline;

    void Start()
    {
        text = GetComponent<Text>();
        if (text == null)
        {
            Destroy(this);
            return;
        }

        Outline[] outlines = gameObject.GetComponents<Outline>();
        if (outlines.Length != 2)
        {
            if (outlines.Length < 2)
            {
                // The count is re-queried on each pass, so outlines are added until there are two.
                while(gameObject.GetComponents<Outline>().Length < 2)
                {
                    gameObject.AddComponent<Outline>();
                }
            }
            
            if (outlines.Length > 2)
            {
                for (int i = 2; i < outlines.Length; i++)
                {
                    // Destroy is deferred to the end of the frame, so the re-query below can still
                    // return the extras; only the first two are used.
                    Destroy(outlines[i]);
                }
            }

            outlines = gameObject.GetComponents<Outline>();
        }

        firstOutline = outlines[0];
        secondOutline = outlines[1];

        // The offset grows with font size: a 48-point font gets a (2, 2) outline.
        firstOutline.effectDistance = new Vector2(text.fontSize / 24f, text.fontSize / 24f);
        firstOutline.effectColor = firstColor;

        secondOutline.effectDistance = new Vector2(1, -1);
        secondOutline.effectColor = secondColor;

    }
}
