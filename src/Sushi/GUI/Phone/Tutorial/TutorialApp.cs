/*
 * Tutorial phone app component; all behaviour comes from MobileApp.
 */
using Baking.GUI.PhoneUI;
using UnityEngine;

namespace Sushi.GUI.Phone.Tutorial
{
    [AddComponentMenu("Sushi Tutorial App")]
    public class TutorialApp : MobileApp { }
}
