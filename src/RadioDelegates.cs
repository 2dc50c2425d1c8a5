/*
 * Radio callbacks: mode change, track change with station and clip, and turning off.
 */
using UnityEngine;

public delegate void RadioModeChangeAction();

public delegate void RadioTrackChangeAction(RadioStation sender, AudioClip value);

public delegate void RadioOnTuringOff();
