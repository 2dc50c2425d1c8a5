/*
 * Serializable entry giving the hour at which a day phase type starts.
 */
using UnityEngine;
using System;

[Serializable]
public class DayHoursInfo
{
    public DayTimeType dayType;
    public int Hour;
}
