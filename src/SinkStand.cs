/*
 * A work stand type that adds no behaviour beyond WorkStand.
 */
using Configuration;
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using LanleTix;

public class SinkStand : WorkStand
{
}
