using System;

using System.Collections.Generic;

using UnityEngine;
using DG.Tweening;


using NewtonsoftJson = Newtonsoft.Json.JsonConvert;

/// <summary>
/// Contains data about current strategy that will be executed
/// </summary>
[System.Serializable]
public class ContextStrategies
{
    public string Name;

    public bool ExecuteInstant;
    public bool DestroyAfterAll;

    public int Input;
    public int ExitInput;

    /// <summary>
    /// PropertiesNames matches the value arrays by index, so they must stay the same length and
    /// order.
    /// </summary>
    public float[] PropertiesValues;
    public string[] PropertiesStringValues;
    public string[] PropertiesNames;

    public List<ContextTutorial> Tutorials;

    /// <summary>
    /// If true, player cannot use input to close current context
    /// </summary>
    public bool BlockExitInput;


    /// <summary>
    /// If strategy that are depends on multiple objects is complete it will be true
    /// </summary>
    public bool IsComplete;

    /// <summary>
    /// Event that can be executed in strategies if needed
    /// </summary>
    public Action OnComplete;

    public ContextStrategies()
    {
        // Every new strategy starts as an instant, empty strategy with no properties or tutorials.
        Initialize();
    }

    private void Initialize()
    {
        Name = "EmptyStrategy";
        ExecuteInstant = true;
        DestroyAfterAll = false;
        IsComplete = false;
        Input = 0;
        ExitInput = 0;
        PropertiesValues = new float[0];
        PropertiesStringValues = new string[0];
        PropertiesNames = new string[0];
        Tutorials = new List<ContextTutorial>();
    }

    public void Complete()
    {
        // Listeners run before IsComplete is set, so they still see the strategy as incomplete.
        OnComplete?.Invoke();
        IsComplete = true;
    }

    public void AddTutorial(int type, string value)
    {
        Tutorials.Add(new ContextTutorial(type, value));
    }

    public void RemoveTutorial(int index)
    {
        Tutorials.RemoveAt(index);
    }

    /// <summary>
    /// Clears only runtime state so a shared strategy asset can be reused between contexts without
    /// keeping old listeners.
    /// </summary>
    public void ResetRuntimeMembers()
    {
        IsComplete = false;
        OnComplete = null;
    }
}

/// <summary>
/// Tutorial used in strategy
/// </summary>
[System.Serializable]
public class ContextTutorial
{
    /// <summary>
    /// Values of TutorialType; an AnimationName tutorial's value is the key of the hint it plays.
    /// </summary>
    public static class TutorialTypes
    {
        public const int AnimationName = 0;
    }

    public int TutorialType;
    public string TutorialValue;

    public ContextTutorial(int tutorialType, string tutorialValue)
    {
        TutorialType = tutorialType;
        TutorialValue = tutorialValue;
    }
}
