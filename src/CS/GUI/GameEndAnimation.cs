/*
 * Plays the end-of-game summary as a timeline of DOTween tweens. Appear fills in the statistics
 * and starts four coroutines in the same frame: window frame, stars, text lines and awards. Each
 * coroutine times its steps as frame counts at 30 fps from its own start, measured in unscaled
 * time. A static Me gives access; Awake sets it, or it is looked up lazily under GUIKitchen.
 * Update maps special action to continuing and cancel or right click to quitting to the menu.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using WI;

namespace CS.GUI
{

public class GameEndAnimation : GUIGenericWindow
{
    private static GameEndAnimation me;

    public static GameEndAnimation Me
    {
        get
        {
            // Passing true also searches inactive children, so the window is found even before its
            // Awake has run.
            if (me == null)
            {
                me = GUIKitchen.Me.GetComponentInChildren<GameEndAnimation>(true);
            }
            return me;
        }
        set
        {
            me = value;
        }
    }

    /// <summary>
    /// Timings are written as 30 fps frames, e.g. 20 * frameLength is about 0.667 s.
    /// </summary>
    public const float frameLength = 1f / 30;

    /// <summary>
    /// Each sliding part has Hidden and Visible marker transforms. Their local positions are the
    /// start and end points of its slide.
    /// </summary>
    [Header("Window")]
    public Transform header;
    public Transform headerHidden;
    public Transform headerVisible;
    public Transform background;
    public Transform backgroundHidden;
    public Transform backgroundVisible;

    public Image dim;

    [Header("Stars")]
    public Transform starsHeader;
    public List<EndGameStar> stars;
    public Transform starsHidden;
    public Transform starsVisible;

    [Header("Text lines")]
    public List<CanvasGroup> lines;

    [Header("Awards")]
    public List<GameEndAward> awards;


    [Header("Buttons")]
    public Transform buttons;
    public Transform buttonsHidden;
    public Transform buttonsVisible;

    [Header("Data")]
    public AutoLocalizedText daysPassed;
    public AutoLocalizedText moneyEarned;
    public AutoLocalizedText ordersCompleted;
    public AutoLocalizedText averageScore;
    public AutoLocalizedText recipesOwned;


    public override void CloseWindow()
    {
        base.CloseWindow();
    }

    public override void OpenWindow()
    {
        base.OpenWindow();
        Appear();
    }

    [ContextMenu("Animate this.")]
    public void Appear()
    {
        gameObject.SetActive(true);

        SetData();

        // All four sequences start in the same frame, so their frame marks share one origin.
        Game.Coroutines.StartCoroutine(ShowWindow());
        Game.Coroutines.StartCoroutine(ShowStars());
        Game.Coroutines.StartCoroutine(ShowTextLines());
        Game.Coroutines.StartCoroutine(ShowAwards());
    }

    private IEnumerator ShowWindow()
    {
        // Unscaled time keeps these waits independent of Time.timeScale.
        float startTime = Time.unscaledTime;
        float realTime = startTime;

        header.localPosition = headerHidden.localPosition;
        background.localPosition = backgroundHidden.localPosition;
        buttons.localPosition = buttonsHidden.localPosition;

        dim.DOFade(0.3f, 20 * frameLength);

        // Each loop waits at least one frame and then until an absolute mark from startTime.
        // Because marks are not measured from the previous step, a slow frame does not push later
        // steps back.
        float nextTime = startTime + 30 * frameLength;
        do
        {
            yield return null;
            realTime = Time.unscaledTime;
        } while (realTime < nextTime);

        // The header drops in over 8 frames, overshoots 20 units upward over 6, and settles back
        // over 5.
        header.DOLocalMove(headerVisible.localPosition, 8 * frameLength)
            .OnComplete(() =>
            {
                header.DOLocalMove(headerVisible.localPosition + Vector3.up * 20f, 6 * frameLength)
                      .OnComplete(() =>
                      {
                          header.DOLocalMove(headerVisible.localPosition, 5 * frameLength);
                      });
            });

        nextTime = startTime + 38 * frameLength;
        do
        {
            yield return null;
            realTime = Time.unscaledTime;
        } while (realTime < nextTime);

        background.DOLocalMove(backgroundVisible.localPosition, 11 * frameLength);

        // The buttons arrive last, at frame 388, about 12.9 s after start.
        nextTime = startTime + 388 * frameLength;
        do
        {
            yield return null;
            realTime = Time.unscaledTime;
        } while (realTime < nextTime);

        buttons.DOLocalMove(buttonsVisible.localPosition, 11 * frameLength);
    }

    private IEnumerator ShowStars()
    {
        float startTime = Time.unscaledTime;
        float realTime = startTime;

        starsHeader.localPosition = starsHidden.localPosition;
        // Stars begin at zero scale with all images transparent, so nothing shows before its
        // punch.
        stars.ForEach(x =>
        {
            x.star.localScale = Vector3.zero;
            x.normal.SetAlpha(0);
            x.highlight.SetAlpha(0);
            x.blur.SetAlpha(0);
        });

        float nextTime = startTime + 49 * frameLength;
        do
        {
            yield return null;
            realTime = Time.unscaledTime;
        } while (realTime < nextTime);

        starsHeader.DOLocalMove(starsVisible.localPosition, 10 * frameLength);

        nextTime = startTime + 59 * frameLength;
        do
        {
            yield return null;
            realTime = Time.unscaledTime;
        } while (realTime < nextTime);

        // Stars punch in 6 frames apart, at frames 59, 65, 71, 77 and 83, so the stars list needs
        // at least five entries.
        PunchStar(0, 1.069f, 0.9656f);

        nextTime = startTime + 65 * frameLength;
        do
        {
            yield return null;
            realTime = Time.unscaledTime;
        } while (realTime < nextTime);

        PunchStar(1, 1.069f, 1.069f);

        nextTime = startTime + 71 * frameLength;
        do
        {
            yield return null;
            realTime = Time.unscaledTime;
        } while (realTime < nextTime);

        PunchStar(2, 1.1724f, 1.1207f);

        nextTime = startTime + 77 * frameLength;
        do
        {
            yield return null;
            realTime = Time.unscaledTime;
        } while (realTime < nextTime);

        PunchStar(3, 1.069f, 1.069f);

        nextTime = startTime + 83 * frameLength;
        do
        {
            yield return null;
            realTime = Time.unscaledTime;
        } while (realTime < nextTime);

        PunchStar(4, 1.069f, 0.9656f);
    }

    /// <summary>
    /// The star snaps to 0.4828 scale, grows to scale1 over 6 frames, then eases to scale2 over 6
    /// more. Its normal image fades in, while blur and highlight flash in and back out over 6 + 6
    /// frames.
    /// </summary>
    private void PunchStar(int index, float scale1, float scale2)
    {
        stars[index].star.localScale = Vector3.one * 0.4828f;
        stars[index].star
                .DOScale(scale1, 6 * frameLength)
                .OnComplete(() =>
                {
                    stars[index].star.DOScale(scale2, 6 * frameLength);
                });
        stars[index].normal.DOFade(1, 6 * frameLength);
        stars[index].blur
                    .DOFade(1, 6 * frameLength)
                    .OnComplete(() =>
                    {
                        stars[index].blur.DOFade(0, 6 * frameLength);
                    });
        stars[index].highlight
                    .DOFade(1, 6 * frameLength)
                    .OnComplete(() =>
                    {
                        stars[index].highlight.DOFade(0, 6 * frameLength);
                    });
    }

    private IEnumerator ShowTextLines()
    {
        float startTime = Time.unscaledTime;
        float realTime = startTime;

        // A zero-length fade hides every line at once.
        lines.ForEach(x => x.DOFade(0, 0));

        for (int i = 0; i < lines.Count; i++)
        {
            // Line i appears at frame 101 + 9i, e.g. i = 2 at frame 119, about 3.97 s.
            float nextTime = startTime + (101 + 9 * i) * frameLength;
            do
            {
                yield return null;
                realTime = Time.unscaledTime;
            } while (realTime < nextTime);

            lines[i].DOFade(1, 0.3f);
        }
    }

    private IEnumerator ShowAwards()
    {
        float startTime = Time.unscaledTime;
        float realTime = startTime;

        awards.ForEach(x => x.Hide());

        float nextTime = startTime + 195 * frameLength;
        do
        {
            yield return null;
            realTime = Time.unscaledTime;
        } while (realTime < nextTime);

        // All award backgrounds start together at frame 195. Award i then animates at frame 226 +
        // 20i.
        awards.ForEach(x => x.AnimateBackground());

        var prizes = LanleTix.Singleton<EventsManager>.Me.GetEventsPrizes();

        for (int i = 0; i < awards.Count; i++)
        {
            nextTime = startTime + (226 + 20 * i) * frameLength;
            do
            {
                yield return null;
                realTime = Time.unscaledTime;
            } while (realTime < nextTime);

            bool hasAward = prizes.ContainsKey(awards[i].ID);
            // The stored prize value plus one is the place, so a stored 0 becomes place 1. Place 0
            // means no award.
            int place = hasAward ? (int)prizes[awards[i].ID] + 1 : 0;

            Game.Coroutines.StartCoroutine(awards[i].Animate(hasAward, place));
        }
    }

    private void SetData()
    {
        // Shows DayNum + 1, so a DayNum of 0 displays as 1.
        daysPassed.text = (PlayerStats.Me.DayNum + 1).ToString();
        moneyEarned.text = PlayerStats.Me.Cash.ToString();
        ordersCompleted.text = PlayerStats.Me.TotalMealsServed.ToString();
        // The average is halved before display, e.g. 7 shows as 3.5.
        averageScore.text = (PlayerStats.Me.GetAverageRecipeStars() * 0.5f).ToString("F1");
        recipesOwned.text = LanleTix.TemporalSingleton<RecipesManager>.Me.knownRecipes.Count.ToString();
    }

    public void BackToMenu()
    {
        CloseWindow();
        GUIKitchen.Me.QuitToMenu(null);
    }

    public void ContinueGame()
    {
        CloseWindow();
    }

    private void Awake()
    {
        Me = this;
    }

    private void Update()
    {
        bool specialAction = Game.Input.SpecialAction.GetButtonDown();
        bool cancel = Game.Input.Cancel.GetButtonDown();
        bool rightClick = Game.Input.RightClick.GetButtonDown();

        // Special action is checked first, so pressing it in the same frame as cancel continues
        // the game rather than quitting.
        if (specialAction)
        {
            ContinueGame();
        }
        else if (cancel || rightClick)
        {
            BackToMenu();
        }
    }

    /// <summary>
    /// Parts of one star: the transform that PunchStar scales and three images it fades separately.
    /// </summary>
    [System.Serializable]
    public class EndGameStar
    {
        public Transform star;
        public Image normal;
        public Image highlight;
        public Image blur;
    }
}
}
