/*
 * Property attribute holding a help-box text and a message type, the type defaulting to None.
 */
using UnityEngine;

public class HelpBoxAttribute : PropertyAttribute
{
    public string text;
    public HelpBoxMessageType messageType;

    public HelpBoxAttribute(string text, HelpBoxMessageType messageType = HelpBoxMessageType.None)
    {
        this.text = text;
        this.messageType = messageType;
    }
}
