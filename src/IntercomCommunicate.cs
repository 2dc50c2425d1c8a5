using System;
using System.Text.RegularExpressions;

using LanleTix;

using IntercomString = IntercomAdvancedString;

[Serializable]
public class IntercomCommunicate
{
	public Intercom.Speaker speaker;
	public Intercom.Attitude attitude;
    public string stringId = "";
    public float additionalTime;

    public IntercomString advancedString;

	/// <summary>
	/// Communicates have priorities to disallow lower-priority messages to interrupt them.
	/// Some of Intercom's methods deliberately ignore calling queue members with lowered priorities.
	/// Especially, since a function to HighestPriorityInCurrentQueueOrDisplayed exists
	/// scripts that write into the intercom queue (i.e. Stored Dialogues in Story Module)
	/// may check if it's worth being inserted, when actually many priority messages are displayed.
	/// </summary>
	public sbyte priority;

    //supposed use: create a new IntercomCommunicate with params before setting onto Intercom.ShowCommunicate, like advancedString
    public string[] textParams;
    /// <summary>
    /// The pattern matches the last [sprite:asset.name] tag because the leading (.*) is greedy.
    /// Tags are therefore replaced from right to left, one match per loop.
    /// </summary>
    public const string SpriteRegex = "(.*)\\[sprite:(\\w+)[.](\\w+)\\](.*)$";
    static Regex reg = new Regex("(.*)\\[sprite:(\\w+)[.](\\w+)\\](.*)$", RegexOptions.Singleline);

    public string CalculateText()
    {
        string messageText;
        if (advancedString != null)
        {
            messageText = IntercomUtils.GetIntercomText(advancedString);
        }
        else
        {
            messageText = IntercomUtils.GetIntercomText(stringId);
        }

        // The text is formatted with textParams before sprites are inserted, so braces inside
        // sprite markup are not affected by formatting.
        messageText.TryFormat(out messageText, textParams);

        Match m = reg.Match(messageText);
        while (m.Success)
        {
            string spriteAsset = m.Groups[2].Captures[0].Value;
            string spriteName = m.Groups[3].Captures[0].Value;
            // The tag, from the end of group 1 to the start of group 4, is replaced with the
            // bank's sprite markup. If that markup still contains a sprite tag, the loop never
            // ends.
            messageText = messageText.Remove(m.Groups[1].Length, m.Groups[4].Index - m.Groups[1].Length).Insert(m.Groups[1].Length, TextIconsBank.GetSpriteFromAsset(spriteAsset, spriteName, 1f));
            m = reg.Match(messageText);
        }
        return messageText;
    }

    /// <summary>
    /// This is private so that every instance is created with either a string ID or an advanced
    /// string.
    /// </summary>
    IntercomCommunicate(Intercom.Speaker speaker, Intercom.Attitude attitude, float additionalTime = 0f)
    {
        this.speaker        = speaker;
        this.attitude       = attitude;
        this.additionalTime = additionalTime;
    }

    public IntercomCommunicate(Intercom.Speaker speaker, Intercom.Attitude attitude, string textId, float additionalTime = 0f) :
        this(speaker, attitude, additionalTime)
    {
        stringId = textId;
    }

    public IntercomCommunicate(Intercom.Speaker speaker, Intercom.Attitude attitude, IntercomString advString, float additionalTime = 0f) :
        this(speaker, attitude, additionalTime)
    {
        advancedString = advString;
    }
}
