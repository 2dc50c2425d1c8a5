/*
 * Lets a layout group and content size fitter size a group once, then freezes that size. It
 * enables both, waits one frame so the layout can run, keeps the resulting sizeDelta, disables
 * both and reapplies the size. The nameSizeSet flag makes this happen only once per component.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TVUIIconNameCSF : MonoBehaviour
{
    [SerializeField]
    private HorizontalLayoutGroup layoutGroup;

    [SerializeField]
    private ContentSizeFitter groupFitter;

    private bool nameSizeSet = false;

    private void OnEnable()
    {
        if (!nameSizeSet)
        {
            // The coroutine runs on Game.Coroutines, so deactivating this object does not stop it.
            // If the object is inactive after the wait, the flag stays false and the next OnEnable
            // tries again.
            Game.Coroutines.StartCoroutine(SaveNameSize());
        }
    }

    private IEnumerator SaveNameSize()
    {
        layoutGroup.enabled = true;
        groupFitter.enabled = true;

        yield return null;

        if (!gameObject.activeInHierarchy)
            yield break;

        RectTransform groupRT = layoutGroup.GetComponent<RectTransform>();
        Vector2 groupPreservedSize = groupRT.sizeDelta;
        layoutGroup.enabled = false;
        groupFitter.enabled = false;
        // Writes back the size captured while the layout was still active, so it is kept after the
        // layout and fitter are switched off.
        groupRT.sizeDelta = groupPreservedSize;
        nameSizeSet = true;
    }
}
