/*
 * Lists the photo-mode control schemes for a label, starting with just Common.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIPhotoModeTutorialLabelCategory : MonoBehaviour
{
    public List<PhotoModeControlsScheme> schemes = new List<PhotoModeControlsScheme>() {PhotoModeControlsScheme.Common};
}
