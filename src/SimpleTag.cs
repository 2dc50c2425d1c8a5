/*
 * Stores a tag key and shows its localized text in whichever label is assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SimpleTag : MonoBehaviour
{
    [SerializeField]
    private Text tagText;
    [SerializeField]
    private TextMeshProUGUI tagTMPText;

    public string Tag { get; private set; }

    public void SetText(string tag, string localizedTag)
    {
        Tag = tag;

        // The legacy Text label wins when both labels are assigned; the TextMeshPro label is then
        // left untouched.
        if(tagText != null)
        {
            tagText.text = localizedTag;
        }
        else if (tagTMPText != null)
        {
            tagTMPText.text = localizedTag;
        }
        else
        {
            Debug.LogError("Tag " + tag + " is not setup");
        }
    }
}
