/*
 * Heat source exposing a float heat value and a bool event on heating.
 */
using System;

public interface IHeater
{
    event Action<bool> OnHeat;

    float Heat { get; }
}
