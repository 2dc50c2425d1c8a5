/*
 * Shows one recipe instruction by writing the given string into its text field.
 */
using TMPro;
using UnityEngine;

namespace Sushi.GUI.Phone.RecipeDetails
{
    public class GUIInstructionListElement : MonoBehaviour
    {
        [SerializeField] private TMP_Text text;

        public void SetData(string data)
        {
            text.text = data;
        }
    }
}
