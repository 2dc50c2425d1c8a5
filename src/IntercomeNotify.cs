/*
 * Event action that shows an intercom message with a speaker, an attitude and substitution
 * strings. It is either built in code through the constructor or read from event properties in
 * Initialize. Update shows the message only once the kitchen GUI exists and its final window is
 * present but inactive, then finishes.
 */
using CS.GUI;
using UnityEngine;

public class IntercomeNotify : BaseCsimEventAction
{
    public string S_notificationID;

    public Intercom.Speaker F_speaker;

    public Intercom.Attitude F_attitude;

    public string[] S_objects;

    public IntercomeNotify()
    {
    }

    public IntercomeNotify(string notID, Intercom.Speaker speaker, Intercom.Attitude attitude, string[] newObjs = null)
    {
        S_notificationID = notID;
        F_speaker = speaker;
        F_attitude = attitude;
        if (newObjs != null)
        {
            S_objects = newObjs;
        }
        else
        {
            // An empty array is used instead of null, so the message always receives an array.
            S_objects = new string[0];
        }
        initialized = true;
    }

    public override void SetData(object[] pars)
    {
    }

    public override void Initialize(CsimEventAction cEvent)
    {
        base.Initialize(cEvent);
        S_notificationID = cEvent.GetStringPropertyValue("S_notificationID");
        // The float passes through byte before the enum cast, so 2.0 maps to enum value 2.
        F_speaker = (Intercom.Speaker)(byte)cEvent.GetFloatPropertyValue("F_speaker");
        F_attitude = (Intercom.Attitude)(byte)cEvent.GetFloatPropertyValue("F_attitude");
        // Objects come as a semicolon-separated list: "a;b" gives two entries, and an empty string
        // gives one empty entry.
        S_objects = cEvent.GetStringPropertyValue("S_objects").Split(';');
        initialized = true;
    }

    public override void EndAction()
    {
        GUIKitchen.Me.intercom.ShowCommunicate(new IntercomCommunicate(F_speaker, F_attitude, new IntercomAdvancedString(S_notificationID, S_objects)));
        IsFinished = true;
        base.EndAction();
    }

    public override void Update(float pTime)
    {
        if (initialized && !LanleTix.Extensions.IsNull(GUIKitchen.Me) && !IsFinished && GUIKitchen.Me.finalWindow != null && !GUIKitchen.Me.finalWindow.IsActive)
        {
            EndAction();
        }
    }
}
