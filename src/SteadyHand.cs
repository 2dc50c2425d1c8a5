/*
 * Inserts the Shift button sprite into {0} of the description.
 */
using LanleTix;

public class SteadyHand : BasicPerk
{
    public override string GetDescription()
    {
        return string.Format(base.GetDescription(), Singleton<TextIconsBank>.Me.GetButtonSprite("Shift"));
    }
}
