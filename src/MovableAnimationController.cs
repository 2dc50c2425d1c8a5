/*
 * Drives one or more Animators on a movable object by animation type and index. Each type and
 * index pair maps to a state name through a static cache, built once from the type's base name
 * plus Utils.IntStrings[number]. The animations array, indexed by the type's integer value, lists
 * which of those names this object accepts, and the public queries and play calls return false,
 * zero or nothing when the type has no entry or the name is not listed. Update switches between
 * idle and walk from Player.Me.IsMoving and now and then swaps idle0 for idle1.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using LanleTix;

/// <summary>
/// Wraps a list of names so Unity can serialize one list per array element, which it cannot do for
/// a directly nested list.
/// </summary>
[Serializable]
public class AnimationsHolder
{
    public List<string> anims = new List<string>();

    public AnimationsHolder(List<string> val)
    {
        anims = val;
    }
}

public class MovableAnimationController : MonoBehaviour
{
    public static string[,] animationNames;
    public Animator[] animators;
    public AnimationsHolder[] animations;
    /// <summary>
    /// Bounds, in seconds, for the random wait between rolls for the idle variant in Update.
    /// </summary>
    public float idleMinTime;
    public float idleMaxTime;
    float idleTimer;
    float elapsedTime = 0;
    /// <summary>
    /// When set, CrossFade switches states instantly instead of blending.
    /// </summary>
    public bool playInsteadCrossFade;
    public bool useCrossCustomTime;
    public float crossFadeCustomTime = 0.1f;
    public const float CROSS_FADE_DEFAULT_TIME = 0.1f;
    public bool startAnimationEnabled = true;
    public MovableAnimationType startAnimation = MovableAnimationType.DROP;
    public int startAnimationNum = 0;
    public Transform defaultNewPoint;
    /// <summary>
    /// While non-null, this marks a temporary controller in createdDefaultAnimationController as in
    /// use; ClearDefaultPickDrop acts only then.
    /// </summary>
    Coroutine defaultPickDropCoroutine;
    MovableAnimationController createdDefaultAnimationController;

    /// <summary>
    /// True when any animator's layer-0 state is idle0 or idle1, and false when there is no
    /// animators array.
    /// </summary>
    bool IsIdle {
        get {
            if (animators == null)
            {
                return false; 
            }
            foreach (var a in animators)
            {
                if (a.GetCurrentAnimatorStateInfo(0).IsName("idle0"))
                {
                    return true;
                }
                if (a.GetCurrentAnimatorStateInfo(0).IsName("idle1"))
                {
                    return true;
                }
            }
            return false;
        }
    }
    bool IsWalk
    {
        get
        {
            if (animators == null)
            {
                return false;
            }
            foreach (var a in animators)
            {
                if (a.GetCurrentAnimatorStateInfo(0).IsName("walk0"))
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Playing at normalized time 1 starts the start animation at its end, so the object shows that
    /// clip's final pose at once.
    /// </summary>
    void Awake()
    {
        if (startAnimationEnabled)
        {
            Play(startAnimation, startAnimationNum, 1);
        }
    }

    void Start()
    {
        idleTimer = UnityEngine.Random.Range(idleMinTime, idleMaxTime);
    }

    void OnEnable()
    {
        // A large elapsed time makes the first Update after enabling roll the idle variant at
        // once, as long as idleTimer is below 1000 seconds.
        elapsedTime = 1000;
    }

    /// <summary>
    /// Built lazily by NameCacheIfNeeded and shared by all instances; it maps a type, then a number
    /// from 0 to 29, to the full state name.
    /// </summary>
    private static Dictionary<MovableAnimationType, Dictionary<int, string>> nameCache;

    private void Update()
    {
        // Each time elapsedTime passes the random idleTimer, a new interval is drawn. For a
        // parented object in idle0, a coin flip may then crossfade to idle1 if this object lists
        // it.
        elapsedTime += Time.deltaTime;
        if (elapsedTime >= idleTimer)
        {
            idleTimer = UnityEngine.Random.Range(idleMinTime, idleMaxTime);
            elapsedTime = 0;
            if (transform.parent != null)
            {
                if (IsPlaying(MovableAnimationType.IDLE, 0))
                {
                    if (UnityEngine.Random.value < 0.5f)
                    {
                        if (Contains(MovableAnimationType.IDLE, 1))
                        {
                            CrossFade(MovableAnimationType.IDLE, 1);
                        }
                    }
                }
            }
        }
        // Runs every frame: idle turns into walk0 while the player moves, and walk0 returns to
        // idle0 when the player stops. Each change goes through CrossFade, which also clears any
        // default pick/drop controller.
        if (IsIdle)
        {
            if (Player.Me.IsMoving)
            {
                CrossFade(MovableAnimationType.WALK, 0);
            }
        }
        if (IsWalk)
        {
            if (!Player.Me.IsMoving)
            {
                CrossFade(MovableAnimationType.IDLE, 0);
            }
        }
    }

    public void CrossFadeDefault(MovableAnimationType type, int number)
    {
    }
    /// <summary>
    /// Waits for the created controller's animation to finish, then hands back its children and
    /// destroys it.
    /// </summary>
    IEnumerator ClearDefaultCoroutine(MovableAnimationType type, int number)
    {
        yield return StartCoroutine(createdDefaultAnimationController.WaitForAnimationEnd(type, number));
        ClearDefaultPickDrop();
    }
    void ClearDefaultPickDrop()
    {
        if (defaultPickDropCoroutine != null)
        {
            // Stops every coroutine on this component, not only the pick/drop one.
            StopAllCoroutines();
            // Children are collected first because reparenting them inside an index loop would
            // shift the remaining indices and skip some.
            List<Transform> childs = new List<Transform>();
            for (int i = 0; i < createdDefaultAnimationController.defaultNewPoint.childCount; i++)
            {
                childs.Add(createdDefaultAnimationController.defaultNewPoint.GetChild(i));
            }
            foreach (Transform child in childs)
            {
                // With worldPositionStays false, each child keeps its local position and rotation
                // under the new parent.
                child.SetParent(transform, false);
            }
            Destroy(createdDefaultAnimationController.gameObject);
            defaultPickDropCoroutine = null;
        }
    }

    public bool IsPlaying(MovableAnimationType type, int number)
    {
        if (animations == null || animations.Length == 0 || (int)type >= animations.Length)
        {
            return false;
        }

        var animName = GetAnimationNameFromCache(type, number);

        if (animations[(int)type].anims.Contains(animName))
        {
            foreach (var animator in animators)
            {
                if (animator.GetCurrentAnimatorStateInfo(0).IsName(animName))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns 0 when the type has no entry or the name is not listed; otherwise returns the
    /// longest matching clip.
    /// </summary>
    public float GetLength(MovableAnimationType type, int number)
    {
        if (animations == null || animations.Length == 0 || (int)type >= animations.Length)
        {
            return 0;
        }

        var animName = GetAnimationNameFromCache(type, number);

        if (animations[(int)type].anims.Contains(animName))
        {
            return GetLength(animName);
        }
        return 0;
    }

    private AnimationClip FindClip(RuntimeAnimatorController controller, string name)
    {
        foreach (var clip in controller.animationClips)
        {
            if (clip.name == name)
            {
                return clip;
            }
        }
        return null;
    }

    /// <summary>
    /// Takes the longest clip with this exact name across all animators, with the speed fixed at 1.
    /// It returns float.MinValue when no animator's controller has the clip, so a missing clip
    /// shows up as a large negative length.
    /// </summary>
    public float GetLength(string animName)
    {
        var length = float.MinValue;
        foreach (var a in animators)
        {
            var speed = 1f;
            if (a != null)
            {
                var anim = FindClip(a.runtimeAnimatorController, animName);
                if (anim != null)
                {
                    if (anim.length / speed > length)
                    {
                        length = anim.length / speed;
                    }
                }
            }
        }
        return length;
    }

    public bool Contains(MovableAnimationType type, int number)
    {
        if (animations == null || animations.Length == 0 || (int)type >= animations.Length)
        {
            return false;
        }

        var animName = GetAnimationNameFromCache(type, number);

        if (animations[(int)type].anims.Contains(animName))
        {
            return true;
        }
        return false;
    }

    public void Play(MovableAnimationType type, int number)
    {
        if (animations == null || animations.Length == 0 || (int)type >= animations.Length)
        {
            return;
        }

        var animName = GetAnimationNameFromCache(type, number);

        if (animations[(int)type].anims.Contains(animName))
        {
            foreach (var a in animators)
            {
                a.Play(animName);
            }
        }
    }
    /// <summary>
    /// time is the normalized start point: 0 is the start of the state and 1 is its end.
    /// </summary>
    public void Play(MovableAnimationType type, int number, float time)
    {
        if (animations == null || animations.Length == 0 || (int)type >= animations.Length)
        {
            return;
        }

        var animName = GetAnimationNameFromCache(type, number);

        if (animations[(int)type].anims.Contains(animName))
        {
            foreach (var a in animators)
            {
                a.Play(animName, 0, time);
            }
        }
    }

    public void Pause()
    {
        foreach (var a in animators)
        {
            a.speed = 0;
        }
    }

    /// <summary>
    /// Always sets speed 1, so any speed an animator had before Pause is not restored.
    /// </summary>
    public void Resume()
    {
        foreach (var a in animators)
        {
            a.speed = 1;
        }
    }

    /// <summary>
    /// Clears a pending default pick/drop first, even when the name then turns out not to be
    /// listed.
    /// </summary>
    public void CrossFade(MovableAnimationType type, int number)
    {
        if (animations == null || animations.Length == 0 || (int)type >= animations.Length)
        {
            return;
        }
        ClearDefaultPickDrop();

        var animName = GetAnimationNameFromCache(type, number);
        if (animations[(int)type].anims.Contains(animName))
        {
            CrossFade(animName);
        }
    }


    void CrossFade(string animName)
    {
        foreach (var a in animators)
        {
            // During a transition, or with playInsteadCrossFade set, the state is switched hard;
            // otherwise it blends over crossFadeCustomTime or 0.1 seconds.
            if (a.IsInTransition(0) || playInsteadCrossFade)
            {
                a.Play(animName);
            }
            else
            {
                a.CrossFade(animName, useCrossCustomTime ? crossFadeCustomTime : CROSS_FADE_DEFAULT_TIME);
            }
        }
    }

    /// <summary>
    /// T picks the Animator setter and value is unboxed to that type, so a value of another type
    /// throws InvalidCastException; any T other than bool, int or float does nothing.
    /// </summary>
    public void SetParameter<T>(string name, object value)
    {
        if (typeof(T) == typeof(bool))
        {
            foreach (var a in animators)
            {
                a.SetBool(name, (bool)value);
            }
        }
        else if (typeof(T) == typeof(int))
        {
            foreach (var a in animators)
            {
                a.SetInteger(name, (int)value);
            }
        }
        else if (typeof(T) == typeof(float))
        {
            foreach (var a in animators)
            {
                a.SetFloat(name, (float)value);
            }
        }
    }


    public IEnumerator WaitForAnimationEnd(MovableAnimationType type, int number)
    {
        // Skipping one frame lets a Play or CrossFade issued just before take effect before the
        // states are read.
        yield return null;

        if (!Contains(type, number))
        {
            yield break;
        }

        var animName = GetAnimationNameFromCache(type, number);

        while (true)
        {
            var animExist = false;
            var endReached = false;

            foreach (var a in animators)
            {
                // A state counts while it is the current one or the target of a transition in
                // progress.
                var currentExists = a.GetCurrentAnimatorStateInfo(0).IsName(animName);
                var nextExists = a.GetNextAnimatorStateInfo(0).IsName(animName);

                if (currentExists || nextExists)
                {
                    animExist = true;

                    // The wait ends once any animator is past 90 percent of the state, for example
                    // 1.8 seconds into a 2-second clip at speed 1. Because normalizedTime keeps
                    // growing on loops, a looping state also ends it.
                    if (currentExists && a.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.9f ||
                        nextExists && a.GetNextAnimatorStateInfo(0).normalizedTime > 0.9f)
                    {
                        endReached = true;
                    }
                }
            }

            // если анимация уже не существует
            if (!animExist)
            {
                yield break;
            }

            // если времени прошло достаточно
            if (endReached)
            {
                yield break;
            }

            yield return null;
        }
    }
    

    public static MovableAnimationType GetAnimationType(string type)
    {
        if (type == "idle0")
        {
            return MovableAnimationType.IDLE;
        }
        return MovableAnimationType.IDLE;

    }

    /// <summary>
    /// number must be between 0 and 29, since only those keys are cached; any other number throws
    /// KeyNotFoundException.
    /// </summary>
    public static string GetAnimationNameFromCache(MovableAnimationType type, int number)
    {
        NameCacheIfNeeded();
        return nameCache[type][number];
    }

    private static void NameCacheIfNeeded()
    {
        if (nameCache != null)
        {
            return;
        }

        nameCache = new Dictionary<MovableAnimationType, Dictionary<int, string>>();
        var types = Enum.GetValues(typeof(MovableAnimationType));

        foreach (MovableAnimationType type in types)
        {
            if (!nameCache.ContainsKey(type))
            {
                nameCache.Add(type, new Dictionary<int, string>());
            }
            // Each type gets 30 names; for example, WALK with 0 becomes "walk" followed by
            // Utils.IntStrings[0].
            for (var i1 = 0; i1 < 30; i1++)
            {
                nameCache[type].Add(i1, GetAnimationName(type) + Utils.IntStrings[i1]);
            }
        }
    }

    /// <summary>
    /// Any type not covered by the switch gets an empty base name.
    /// </summary>
    public static string GetAnimationName(MovableAnimationType type)
    {
        string name = "";
        switch (type)
        {
            case MovableAnimationType.IDLE:
                name = "idle";
                break;
            case MovableAnimationType.ACTION:
                name = "action";
                break;
            case MovableAnimationType.RUN:
                name = "run";
                break;
            case MovableAnimationType.SLEEP:
                name = "sleep";
                break;
            case MovableAnimationType.WALK:
                name = "walk";
                break;
            case MovableAnimationType.PICK:
                name = "pick";
                break;
            case MovableAnimationType.DROP:
                name = "drop";
                break;
        }


        return name;
    }
}
