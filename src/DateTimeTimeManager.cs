/*
 * Extends TimeManager with a calendar date and time that only subclasses can set.
 */
using System;
using UnityEngine;

public class DateTimeTimeManager : TimeManager
{
    public virtual DateTime CurrentDateTime { get; protected set; }

}
