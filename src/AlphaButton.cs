/*
 * Makes clicks on the attached Image count only where its pixel alpha reaches AlphaThreshold.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlphaButton : MonoBehaviour
{
  [SerializeField] private float AlphaThreshold =.1f;
  private void Start()
  {
    GetComponent<Image>().alphaHitTestMinimumThreshold = AlphaThreshold;
  }
}
