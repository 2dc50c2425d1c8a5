/*
 * A temporal singleton that only stores shared cauldron-hologram state for other code to read and
 * write: rendering materials, the current movable and bones, the trigger detector, a saved camera
 * pose and an exit flag.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

#pragma warning disable CS0618 // Type or member is obsolete

/// <summary>
/// 
///     HologramManager handles shape of hologram in cauldron.
/// 
/// </summary>
public class HologramManager : LanleTix.TemporalSingleton<HologramManager> { 

    public Material HologramMaterial;
    public Renderer ProductRenderer;
    public Material ProductMaterial;
    public IMovable CurrentMoveable;
    public List<Rigidbody> Bones;

    public HologramTriggerDetector ProductTrigger;

    public Vector3 StartCameraPosition;
    public Quaternion StartCameraRotation;


    public bool ExitViaSetProduct;

}
