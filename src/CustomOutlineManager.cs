/*
 * Holds the outline and hologram materials and a hand mode derived from what the player is
 * holding. SetCurrentMode classifies the held object, and CustomOutline instances read CurrentMode
 * to decide whether to show their outline.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

public class CustomOutlineManager : TemporalSingleton<CustomOutlineManager>
{
    [Header("All Outlines (first is default)")] public List<Material> Outlines;
    [Header("Hologram material")] public Material Hologram;

    /// <summary>
    /// The enum is marked Flags, but CustomOutline compares these values by equality, so each value
    /// is used as a single mode.
    /// </summary>
    [Flags]
    public enum Mode
    {
        EmptyHand = 1,
        Product = 2,
        Knife = 4,
        Spice = 8,
        Bottle = 22,
        Container = 50,
        Other = 100,
        MixContainer = 296,
        BakeTray = 598,
        FryerContainer = 1298,
        BakingCakeTray = 4132,
        Skewer = 8264,
    }
    
    [Header("Actual Mode")]
    public Mode CurrentMode;

    public void SetCurrentMode(IMovable picked)
    {
        // A null pick means nothing is held.
        if (picked == null)
        {
            CurrentMode = Mode.EmptyHand;
            return;
        }
        if (picked is ProductPart)
        {
            CurrentMode = Mode.Product;
            return;
        }
        // Container subtypes are tested before the plain Container fallback. A new container
        // subclass therefore needs its own branch ahead of that fallback, or it is classified as
        // Container.
        if (picked is Container)
        {
            if (picked is MixContainer)
            {
                CurrentMode = Mode.MixContainer;
                return;
            }
            if (picked is BakeTrayContainer)
            {
                CurrentMode = Mode.BakeTray;
                return;
            }
            if (picked is FryerContainer)
            {
                CurrentMode = Mode.FryerContainer;
                return;
            }
            if (picked is Baking.BakingCakeTray)
            {
                CurrentMode = Mode.BakingCakeTray;
                return;
            }
            CurrentMode = Mode.Container;
            return;
        }
        // Non-container types are checked in order, and the first matching type decides the mode.
        if (picked is KnifeBetter)
        {
            CurrentMode = Mode.Knife;
            return;
        }
        if (picked is InfiniteSpiceProduct)
        {
            CurrentMode = Mode.Spice;
            return;
        }
        if (picked is InfiniteFluidProduct)
        {
            CurrentMode = Mode.Bottle;
            return;
        }
        if (picked is Skewer)
        {
            CurrentMode = Mode.Skewer;
            return;
        }
        // Any held object that matches none of the types above becomes Other.
        CurrentMode = Mode.Other;
    }
}
