/*
 * Shows at most one model from a threshold list according to an item count. The click collider is
 * enabled only when a model is visible. Sandbox mode always shows the last model. Awake hides
 * every model and the collider until UpdateView is called.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpawnerModelSwitcher : MonoBehaviour
{
    [SerializeField]
    private List<Thresholds> thresholdsInfo;

    [SerializeField]
    private Collider clickDetector;

    private void Awake() {
        foreach (var data in thresholdsInfo) {
            data.desiredObject.SetActive(false);
        }

        clickDetector.enabled = false;
    }

    public void UpdateView(int count) {
        if (GameManager.Me.GameState.HasFlag(GameState.Sandbox)) {
            ShowFullCapacity();

            return;
        }

        // Thresholds are read in ascending order. With [1, 5, 10] and a count of 6, index 0 is
        // hidden because 6 ≥ 5, index 1 is shown, index 2 is hidden, and the collider is enabled.
        // A count of 0 shows nothing and disables the collider.
        for (int i = 0; i < thresholdsInfo.Count-1; i++) {
            if (count >= thresholdsInfo[i+1].countThreshold) {
                thresholdsInfo[i].desiredObject.SetActive(false);
            } else {
                thresholdsInfo[i].desiredObject.SetActive(count >= thresholdsInfo[i].countThreshold);
                for (int j = i+1; j < thresholdsInfo.Count; j++) {
                    thresholdsInfo[j].desiredObject.SetActive(false);
                }
                clickDetector.enabled = count >= thresholdsInfo[i].countThreshold;

                return;
            }
        }

        // Reached only when the count meets the last threshold, so the last model is shown and the
        // earlier ones were hidden by the loop.
        clickDetector.enabled = count > 0;
        thresholdsInfo[thresholdsInfo.Count-1].desiredObject.SetActive(count > 0);
    }

    private void ShowFullCapacity() {
        for (int i = 0; i < thresholdsInfo.Count-1; i++) {
            thresholdsInfo[i].desiredObject.SetActive(false);
        }

        thresholdsInfo[thresholdsInfo.Count-1].desiredObject.SetActive(true);
        clickDetector.enabled = true;
    }

    [System.Serializable]
    private class Thresholds{
        public int countThreshold;
        public GameObject desiredObject;
    }
}
