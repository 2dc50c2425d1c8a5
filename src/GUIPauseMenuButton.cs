/*
 * Tags a button with its pause-menu type and, in Awake, caches the Button component that
 * RequireComponent guarantees.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class GUIPauseMenuButton : MonoBehaviour
{
    [SerializeField]
    GUIPauseMenuButtonType menuButtonType;

	public GUIPauseMenuButtonType MenuButtonType => menuButtonType;

    public Button Button { get; private set; }

    void Awake()
    {
        Button = GetComponent<Button>();
    }
}
