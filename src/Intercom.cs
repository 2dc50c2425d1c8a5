/*
 * Queues intercom messages and shows them one at a time, each in a sliding panel with a speaker
 * portrait, always taking the highest-priority queued message next. Callers enqueue messages
 * through ShowCommunicate or ShowCommunicates. Each unpaused frame, Update advances IntercomTime,
 * handles the skip button and calls HandleCommunicateQueue. That method chooses between swapping
 * the text softly for the same speaker, sliding the whole intercom out, or sliding it in with the
 * next message. The animation coroutines share currentCommunicate, panelOnTop, duringHiding and
 * canSkipMessage, and a finished hide calls the queue handler again so the next message follows.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using DarkTonic.MasterAudio;

using Rewired;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

using LanleTix;

using static IntercomUtils;
using static GameManager;
using static PresentationUtils;

public class Intercom : MonoBehaviour
{
    public float shownY         = -108;
    public float hiddenY        = 108;
    public float hiddenCommunicateX = -700;
    public float hiddenPortraitY = -130;
    public float shownPortraitY = -9;

    public float  hidingTime      = 0.3f;
    public float  showingTime     = 0.2f;

    public enum Attitude : byte
    {
        Neutral,
        Negative,
        Positive
    }

    public enum Speaker : byte
    {
        Waiter,
        Cook,
        Manager
    }

    IntercomCommunicate       currentCommunicate;
    List<IntercomCommunicate> queue             = new List<IntercomCommunicate>();
    /// <summary>
    /// End of the displayed message, measured in IntercomTime rather than game time. ShowBasicData
    /// sets it from the text length.
    /// </summary>
    float                     currentCommunicateEnd = -1f;
    bool                      canSkipMessage;
    /// <summary>
    /// Set while HideCompletelyWithSlide runs. It prevents a second hide from starting and blocks
    /// new messages from sliding in during the hide.
    /// </summary>
    bool                      duringHiding;

    [SerializeField] IntercomTextPanel             textPanelTemplate;
    [SerializeField] Transform                     textPanelsParent;
    /// <summary>
    /// Every instantiated text panel. HandleBrokenIntercomMessages prunes destroyed panels and
    /// leftover opaque ones from this list.
    /// </summary>
    [SerializeField] List<IntercomTextPanel>       allMessages = new List<IntercomTextPanel>();

    /// <summary>
    /// The newest text panel. Soft swaps fade it out, a full hide destroys it, and skipping is
    /// enabled only while the active panel is this one.
    /// </summary>
    IntercomTextPanel panelOnTop;
    public            IntercomStylesheet stylesheet;

    public Image portraitPic;
    public Image portraitBackground;
    public Image portraitBorder;
    public float OneLetterRelativeDurationTime = 0.08F;

    public float TextDurationBase = 0.8F;
    public float TextMaximumRelativeDuration = 10.0F;

    /// <summary>
    /// Accumulates unscaled time only while the game is unpaused. All intercom animations and
    /// message durations are measured against it, so pausing freezes them.
    /// </summary>
    public float IntercomTime;
    public bool  ShowsAnything { get; set; }
    public static float TextSpeed = 1.0F;

    bool _locked;
    /// <summary>
    /// Locking drops the current message at once. While locked, no new message starts, and a
    /// same-speaker message only advances when a higher priority arrives.
    /// </summary>
    public bool Locked
    {
        get => _locked;
        set
        {
            _locked = value;
            if (_locked)
            {
                JumpToNextOrHide();
            }
        }
    }

    IntercomTextPanel currentlyActiveTextPanel;

    void Awake()
    {
        // Paired with the unsubscribe in OnDestroy so the input system never calls back into a
        // destroyed intercom.
        Game.Input.OnControllerChanged += OnControllerChanged;
    }

    void OnDestroy()
    {
        Game.Input.OnControllerChanged -= OnControllerChanged;
    }

    public void ShowCommunicate(IntercomCommunicate comm)
    {
        if (Singleton<GameManager>.Me.DisableIntercomMessage)
        {
            return;
        }

        ShowCommunicates(new List<IntercomCommunicate>() {comm});
    }

    /// <summary>
    /// Messages are only appended here. Display starts on a later Update, when
    /// HandleCommunicateQueue picks the highest-priority one.
    /// </summary>
    public void ShowCommunicates(List<IntercomCommunicate> comms)
    {
        if (Singleton<GameManager>.Me.DisableIntercomMessage)
        {
            return;
        }

        foreach (IntercomCommunicate c in comms)
        {
            queue.Add(c);
        }
    }

    public bool ShowsAnythingOrHasSomethingToShow => ShowsAnything || HasSomethingToShow;
    public bool HasSomethingToShow                => queue.Count > 0;

    public void HideAndClearQueue()
    {
        ClearQueue();
        JumpToNextOrHide();
    }

    public void ClearQueue()
    {
        queue.Clear();
    }

    /// <summary>
    /// Returns SByte.MinValue for an empty queue, so any real priority compares higher.
    /// </summary>
    public sbyte HighestPriorityInCurrentQueue
    {
        get
        {
            sbyte highest = SByte.MinValue;

            foreach (IntercomCommunicate c in queue)
            {
                if (c.priority > highest)
                {
                    highest = c.priority;
                }
            }

            return highest;
        }
    }
    public sbyte HighestPriorityInCurrentQueueOrDisplayed
    {
        get
        {
            if (currentCommunicate != null)
            {
                return Math.Max(currentCommunicate.priority, HighestPriorityInCurrentQueue);
            }

            return HighestPriorityInCurrentQueue;
        }
    }

    /// <summary>
    /// Clearing the current message makes HandleCommunicateQueue take the no-message branch. That
    /// branch either slides in the next queued message or hides the intercom.
    /// </summary>
    public void JumpToNextOrHide()
    {
        currentCommunicate = null;
        HandleCommunicateQueue();
    }

    /// <summary>
    /// A skip drops the current message and also the oldest queued entry. The next Update then
    /// shows the following message or hides.
    /// </summary>
    public void SkipMessage()
    {
        if (!canSkipMessage)
        {
            ShowMessageSkipTooltip();

            return;
        }

        if (queue.Count > 0)
        {
            queue.RemoveAt(0);
        }

        currentCommunicate = null;
    }

    /// <summary>
    /// Strict comparison means ties go to the earliest entry. For example, priorities [0, 2, 2, 1]
    /// give index 1. An empty queue fails the bounds check and yields -1.
    /// </summary>
    int IndexOfNextProperCommunicate() //the one with highest priority
    {
        sbyte highestPrioInIteration = SByte.MinValue;
        int   index                  = 0;
        for (int i = 0; i < queue.Count; i++)
        {
            if (queue[i].priority > highestPrioInIteration)
            {
                highestPrioInIteration = queue[i].priority;
                index                  = i;
            }
        }

        if (index < queue.Count)
        {
            return index;
        }
        else
        {
            return -1;
        }
    }

    IntercomCommunicate PeekNextProperCommunicate() //the one with highest priority
    {
        int index = IndexOfNextProperCommunicate();

        if (index >= 0)
        {
            return queue[index];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Entries queued ahead of the chosen one are discarded along with it. With priorities [0, 2,
    /// 2, 1], the 0 is dropped, the first 2 is returned and [2, 1] remains.
    /// </summary>
    IntercomCommunicate DequeueProperCommunicate() //the one with highest priority
    {
        int index = IndexOfNextProperCommunicate();

        if (index >= 0)
        {
            if (index > 0)
            {
                queue.RemoveRange(0, index);
            }

            IntercomCommunicate toReturn = queue[0];
            queue.RemoveAt(0);

            return toReturn;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Same-speaker messages replace the text in place. A different speaker, or an empty queue,
    /// makes the intercom slide out, either as the current message nears its end or at once when a
    /// higher priority waits. The hide then calls back here to slide in whatever is next.
    /// </summary>
    void HandleCommunicateQueue()
    {
        //now displaying
        if (currentCommunicate != null)
        {
            IntercomCommunicate peek = PeekNextProperCommunicate();

            // Same speaker, carry on with message
            bool communicateHasSameSpeaker  = (queue.Count > 0 && peek.speaker == currentCommunicate.speaker);

            // Measure against all others, display different priority message
            // Need to do this since DequeueProperCommunicate will skip what was ignored
            bool communicateHasHigherPriority = (peek != null && peek.priority > currentCommunicate.priority);

            if (communicateHasSameSpeaker)
            {
                if ( (!Locked && currentCommunicateEnd <= IntercomTime) || communicateHasHigherPriority )
                {
                    StartCoroutine(ShowNextCommunicateSoft(DequeueProperCommunicate()));
                }
            }
            else
            {
                // Only cares about this message, was now entering end time
                if (currentCommunicateEnd - IntercomTime < hidingTime)
                {
                    // Hides over the time remaining, clamped to between 0.05 s and hidingTime. For
                    // example, with hidingTime 0.3 and 0.1 s left it hides over 0.1 s, and an
                    // already passed end gives 0.05 s.
                    if (!duringHiding)
                    {
                        StartCoroutine(HideCompletelyWithSlide(Mathf.Clamp(currentCommunicateEnd - IntercomTime, 0.05f, hidingTime)));
                    }
                }
                else if (communicateHasHigherPriority && !duringHiding)
                {
                    StartCoroutine(HideCompletelyWithSlide(hidingTime));
                }
            }
        }
        //now not displaying, but are in queue
        else
        {
            // Nothing is displayed: start the next message with a full slide, or hide if the
            // intercom is still visible with an empty queue.
            if (!Locked && queue.Count > 0 && !duringHiding)
            {
                IntercomCommunicate c = DequeueProperCommunicate();
                StartCoroutine(ShowNextCommunicateWithFullTopSlide(c));
                return;
            }

            if (!duringHiding && ShowsAnything)
            {
                StartCoroutine(HideCompletelyWithSlide(hidingTime));
            }
        }
    }

    void Update()
    {
        if (GameManager.Paused)
        {
            return;
        }
        IntercomTime += Time.unscaledDeltaTime;

        if (Game.Input.BakingTutorialTrigger.GetButtonDown())
        {
            SkipMessage();
        }

        HandleCommunicateQueue();
        HandleBrokenIntercomMessages();
    }

    /// <summary>
    /// Message duration is TextDurationBase plus length times OneLetterRelativeDurationTime divided
    /// by TextSpeed, plus additionalTime divided by TextSpeed. The result is clamped to between 0
    /// and TextMaximumRelativeDuration / TextSpeed. For example, 50 characters at speed 1 with
    /// defaults and no extra time gives 0.8 + 4.0 = 4.8 s.
    /// </summary>
    void ShowBasicData(IntercomCommunicate communicate, string displayedText)
    {
        currentCommunicate = communicate;
        float thisMessageDur = GetDurationForStatement(displayedText) + communicate.additionalTime / TextSpeed;
        if (thisMessageDur < 0.0F)
        {
            thisMessageDur = 0.0F;
        }
        if (thisMessageDur > TextMaximumRelativeDuration / TextSpeed)
        {
            thisMessageDur = TextMaximumRelativeDuration / TextSpeed;
        }
        currentCommunicateEnd = IntercomTime + thisMessageDur;

        portraitBackground.sprite = stylesheet.GetBackground(communicate.attitude);
        // GetSpeaker returns null for a speaker missing from the stylesheet, so every Speaker used
        // needs an entry there.
        portraitPic.sprite        = stylesheet.GetSpeaker(communicate.speaker).Get(communicate.attitude);
    }

    public float GetDurationForStatement(string content)
    {
        return TextDurationBase + content.Length * OneLetterRelativeDurationTime / TextSpeed; 
    }
    
    /// <summary>
    /// Slides the whole intercom from hiddenY to shownY over showingTime while the portrait rises
    /// over 1.8 times that. When the slide ends, it plays the new-message sound, snaps to the exact
    /// position and slides in the text panel.
    /// </summary>
    IEnumerator ShowNextCommunicateWithFullTopSlide(IntercomCommunicate communicate)
    {
        canSkipMessage = false;

        string textToDisplay = communicate.CalculateText();

        ShowBasicData(communicate, textToDisplay);

        ShowsAnything = true;

        RectTransform rekt = gameObject.transform as RectTransform;
        float time = 0;
        float anim;
        float endTime = showingTime;
        float startTime = IntercomTime;

        StartCoroutine(SlidePortrait(hiddenPortraitY, shownPortraitY, showingTime * 1.8f));

        while ((anim = (IntercomTime - startTime) / endTime) < 1)
        {
            time = SinPow01WithMargins(anim, 0.6f);

            rekt.anchoredPosition = new Vector2(0, Mathf.Lerp(hiddenY, shownY, time));
            
            yield return null;
        }

        MasterAudio.PlaySound("IntercomNewMessage");
        rekt.anchoredPosition = new Vector2(0, shownY);

        StartCoroutine(SlideInNewTextPanel(textToDisplay));
    }
    
    
    /// <summary>
    /// Keeps the intercom and portrait in place. It fades the old top panel over 0.1 s while the
    /// new panel slides in over 0.4 s.
    /// </summary>
    IEnumerator ShowNextCommunicateSoft(IntercomCommunicate communicate)
    {
        canSkipMessage = false;

        string textToDisplay = communicate.CalculateText();

        ShowBasicData(communicate, textToDisplay);

        ShowsAnything = true;

        if (panelOnTop)
        {
            StartCoroutine(HideOldTextPanelSoft(panelOnTop, 0.1f));
        }

        StartCoroutine(SlideInNewTextPanel(textToDisplay, 0.4f));
        MasterAudio.PlaySound("IntercomNewMessage");
        yield break;
    }

    /// <summary>
    /// The minimum of 0.01 s keeps the elapsed/time division finite. The loop rechecks duringHiding
    /// every frame. Afterwards it destroys the top panel, clears all display state and calls the
    /// queue handler so a waiting message can slide in.
    /// </summary>
    IEnumerator HideCompletelyWithSlide(float time)
    {
        if (duringHiding)
        {
            yield break;
        }

        if (time < 0.01F)
        {
            time = 0.01F;
        }

        duringHiding = true;

        RectTransform newThing = transform as RectTransform;
        float startTime = IntercomTime;
        float timeFloat = 0;
        float anim;

        StartCoroutine(SlidePortrait(shownPortraitY, hiddenPortraitY, time * 0.6f));

        while (duringHiding && (anim = (IntercomTime - startTime) / time) < 1.0f)
        {
            timeFloat = SinPow01WithMargins(anim, 0.6f);

            newThing.anchoredPosition = new Vector2(0, Mathf.Lerp(shownY, hiddenY, timeFloat));

            yield return null;
        }

        if (panelOnTop != null)
        {
            Destroy(panelOnTop.gameObject);
        }

        if (duringHiding)
        {
            newThing.anchoredPosition = new Vector2(0, hiddenY);
        }

        currentCommunicate = null;
        duringHiding       = false;
        ShowsAnything      = false;

        HandleCommunicateQueue();
    }

    IEnumerator HideOldTextPanelSoft(IntercomTextPanel panel, float time)
    {
        float anim;
        // Starting 0.01 s in the past makes the first frame already slightly faded rather than
        // fully opaque.
        float startTime = IntercomTime - 0.01f;

        while ((anim = (IntercomTime - startTime) / time) < 1f)
        {
            panel.canvasGroup.alpha = 1 - anim;

            yield return null;
        }

        panel.canvasGroup.alpha = 0f;
        Destroy(panel.gameObject);
    }

    /// <summary>
    /// The new panel is registered in allMessages and becomes panelOnTop before sliding from
    /// hiddenCommunicateX to x = 90. The null checks on rectTrans stop the slide if a hide destroys
    /// the panel mid-slide.
    /// </summary>
    IEnumerator SlideInNewTextPanel(string textToDisplay, float time = 0.3f)
    {
        currentlyActiveTextPanel = Instantiate(textPanelTemplate, textPanelsParent);
        RectTransform  rectTrans         = currentlyActiveTextPanel.transform as RectTransform;
        currentlyActiveTextPanel.SetText(textToDisplay);
        allMessages.Add(currentlyActiveTextPanel);

        panelOnTop = currentlyActiveTextPanel;

        rectTrans.anchoredPosition = new Vector2(hiddenCommunicateX, rectTrans.anchoredPosition.y);
        currentlyActiveTextPanel.gameObject.SetActive(true);

        const float X_POS = 90;

        float time2 = 0;
        float anim;
        float startTime = IntercomTime;

        while (rectTrans != null && (anim = (IntercomTime - startTime) / time) < 1)
        {
            time2 = SinPow01WithMargins(anim, 0.6f);
            rectTrans.anchoredPosition = new Vector2(Mathf.Lerp(hiddenCommunicateX, X_POS, time2), rectTrans.anchoredPosition.y);
            yield return null;
        }

        if (rectTrans != null)
        {
            rectTrans.anchoredPosition = new Vector2(X_POS, rectTrans.anchoredPosition.y);
        }

        // The lifted comparison is false when nothing is displayed, so only messages with
        // non-negative priority become skippable. The 0.4 s wait uses scaled time.
        if (currentCommunicate?.priority >= 0)
        {
            yield return new WaitForSeconds(0.4f);
            canSkipMessage = true;
            ShowMessageSkipTooltip();
        }
    }

    IEnumerator SlidePortrait(float start, float end, float time)
    {
        RectTransform rectTrans = portraitPic.transform as RectTransform;
        IntercomCommunicate slidCommunicate = currentCommunicate;
        float startTime = IntercomTime;
        float timer = 0;
        float anim;

        while ((anim = (IntercomTime - startTime) / time) < 1)
        {
            timer = SinPow01WithMargins(anim, 0.6f);
            rectTrans.anchoredPosition = new Vector2(0, Mathf.Lerp(start, end, timer));

            yield return null;
        }

        // Only slides that did not start from the shown position, that is slide-ins, arm skipping.
        // Skipping is armed only if the same message and its panel are still on top after the
        // wait. The final snap to the end position comes after that wait.
        if (slidCommunicate?.priority >= 0 && start != shownPortraitY)
        {
            yield return new WaitForSeconds(0.4f);
            if (currentCommunicate == slidCommunicate && currentlyActiveTextPanel != null && currentlyActiveTextPanel == panelOnTop)
            {
                canSkipMessage = true;
                ShowMessageSkipTooltip();
            }
        }

        rectTrans.anchoredPosition = new Vector2(0, end);
    }

    void ShowMessageSkipTooltip()
    {
        if (canSkipMessage)
        {
            currentlyActiveTextPanel?.SetTooltipActive(true);
            currentlyActiveTextPanel?.SetTooltipText("skip_tutorial_message");
        }
    }

    /// <summary>
    /// Removes panels that were destroyed elsewhere. It also destroys any fully opaque panel that
    /// is not on top, while panels mid-fade (alpha below 1) are left to their fade coroutine. The
    /// index advances only when an entry is kept.
    /// </summary>
    void HandleBrokenIntercomMessages()
    {
        int index = 0;
        while (index < allMessages.Count)
        {
            if (allMessages[index] != null)
            {
                if (allMessages[index].canvasGroup.alpha == 1 && allMessages[index] != panelOnTop)
                {
                    Destroy(allMessages[index].gameObject);
                    allMessages.RemoveAt(index);
                }
                else
                {
                    index++;
                }
            }
            else
            {
                allMessages.RemoveAt(index);
            }
        }
    }

    /// <summary>
    /// The current message's text is recalculated rather than reused, so the displayed panel
    /// reflects the new controller. The skip tooltip text is reapplied when skipping is allowed.
    /// </summary>
    void OnControllerChanged(ControllerType type)
    {
        string text = currentCommunicate?.CalculateText();
        if (text != null)
        {
            currentlyActiveTextPanel?.SetText(text);
            if (canSkipMessage)
            {
                currentlyActiveTextPanel?.SetTooltipText("skip_tutorial_message");
            }
        }
    }
}
