/*
 * Once at Start, leaves only every nth active child Image named imageName enabled: with n = 2,
 * matches 0, 2 and 4 stay on while 1 and 3 are hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class GUIDropdownEnableEveryNthItem : MonoBehaviour
{
    public string imageName = "Background";

    public int n = 2;

    private void Start()
    {
        Image[] backgrounds = GetComponentsInChildren<Image>().Where(x => x.name == imageName).ToArray();

        for (int i = 0; i < backgrounds.Length; i++)
        {
            // n must be nonzero, or the modulo throws.
            backgrounds[i].enabled = (i % n) == 0;
        }
    }
}
