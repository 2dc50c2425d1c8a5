/*
 * Moves the source object along a circular path around the destination over Context_Time seconds.
 * The path can spiral inwards and sink toward the destination's height while the object spins
 * locally. CalculateProperties turns the source's starting horizontal offset into a radius and an
 * angle in degrees. The Rotate coroutine then sets the position each frame from centerPoint,
 * radius and angle, and advances angle, timer and radius by fractions of frame time. When timer
 * reaches Context_Time it calls Initialize(true).
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Class for strategized movement
/// </summary>
public class RotateSrcAroundDestStrategy : BaseContextStrategy
{
    #region Private variables
    private ContextObjectData currentSrcData;

    private ContextObjectData currentDestData;

    /// <summary>
    /// The destination position is captured once for x and z; the height target reads the
    /// destination's live y instead.
    /// </summary>
    private Vector3 centerPoint;

    private Vector3 pivot;

    private Vector3 pivotFloor;

    /// <summary>
    /// Radius at the start, used so the inward spiral shrinks at a fixed rate.
    /// </summary>
    private float startRadius;

    private float radius;

    /// <summary>
    /// Angle in degrees, set so that cos and sin reproduce the starting horizontal position.
    /// </summary>
    private float angle;

    /// <summary>
    /// Seconds elapsed in the rotation; the loop ends when it reaches Context_Time.
    /// </summary>
    private float timer;

    private IMovable movable;

    #endregion

    #region Public properties
    /// <summary>
    /// Total degrees swept around the destination over Context_Time.
    /// </summary>
    public float Context_Angle                  { get; set; }
    /// <summary>
    /// A value that rounds to 1 makes the radius shrink linearly toward Context_TargetRadius.
    /// </summary>
    public float Context_CloseRadius            { get; set; }
    public float Context_Time                   { get; set; }
    public float Context_TargetRadius           { get; set; }
    /// <summary>
    /// Scales the height lerp factor; values above 1 reach the destination's height sooner.
    /// </summary>
    public float Context_HeightTargetMultipler  { get; set; }
    /// <summary>
    /// These three are the total local spin, in degrees, applied over Context_Time.
    /// </summary>
    public float Context_XLocalAngle            { get; set; }
    public float Context_YLocalAngle            { get; set; }
    public float Context_ZLocalAngle            { get; set; }
    #endregion

    /// <summary>
    /// Method to execute the instance
    /// </summary>
    /// <param name="srcData">ContextObjectData</param>
    /// <param name="destData">ContextObjectData</param>
    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        FetchProperties(strategy);
        SetReferences(srcData, destData);
        CalculateProperties();

        StartCoroutine(Rotate(strategy, callback));
        return this;
    }

    /// <summary>
    /// Method that sets the references of all properties required to compute relative
    /// </summary>
    private void FetchProperties(ContextStrategies strategy)
    {
        movable = SrcData.GetComponent<IMovable>();

        //set the public values
        Context_Angle               = GetFloatPropertyValue(strategy, "Context_Angle");
        Context_CloseRadius         = GetFloatPropertyValue(strategy, "Context_CloseRadius");
        Context_Time                = GetFloatPropertyValue(strategy, "Context_Time");
        Context_TargetRadius        = GetFloatPropertyValue(strategy, "Context_TargetRadius");
        Context_HeightTargetMultipler=GetFloatPropertyValue(strategy, "Context_HeightTargetMultipler");

        Context_XLocalAngle         = GetFloatPropertyValue(strategy, "Context_XLocalAngle");
        Context_YLocalAngle         = GetFloatPropertyValue(strategy, "Context_YLocalAngle");
        Context_ZLocalAngle         = GetFloatPropertyValue(strategy, "Context_ZLocalAngle");
    }

    /// <summary>
    /// Set the reference of the passed objects
    /// </summary>
    /// <param name="srcData">ContextObjectData</param>
    /// <param name="destData">ContextObjectData</param>
    private void SetReferences(ContextObjectData srcData, ContextObjectData destData)
    {
        currentSrcData = srcData;
        currentDestData = destData;
    }

    /// <summary>
    /// Method to calculate the properties of the rotation
    /// </summary>
    private void CalculateProperties()
    {
        centerPoint     = currentDestData.gameObject.transform.position;

        pivot           = currentSrcData.gameObject.transform.position - currentDestData.gameObject.transform.position;

        pivotFloor      = new Vector3(pivot.x, centerPoint.y, pivot.z);

        // Horizontal distance only: the source is projected onto the destination's height first.
        radius          = Vector3.Distance(currentDestData.transform.position, new Vector3(
                                               currentSrcData.transform.position.x, currentDestData.transform.position.y,
                                               currentSrcData.transform.position.z));

        startRadius     = radius;

        // Example: a source straight along +x gives refAngle 90; since dest.x is less than src.x
        // the angle is 270, and plus 90 gives 360, so cos is 1 and sin is 0. A source along +z
        // gives refAngle 0, angle 0 + 90 = 90, so cos is 0 and sin is 1.
        float refAngle  = Vector2.Angle(Vector2.up, new Vector2(pivot.x, pivot.z));

        angle           = (currentDestData.transform.position.x < currentSrcData.transform.position.x) ? 360f - refAngle : refAngle;

        angle += 90f;

        timer           = 0f;
    }

    /// <summary>
    /// Rotate around the dest gameobject
    /// </summary>
    private IEnumerator Rotate(ContextStrategies strategy, Action callback = null)
    {
        // The position is updated after the yield, so the first change appears on the next frame.
        // If Context_Time is 0 or less, the loop is skipped and Initialize runs at once.
        while (timer < Context_Time)
        {

            yield return null;

            CalculateAndSetPositionAndRotationForSrcObject();
            
        }
        Initialize(true);
    }

    /// <summary>
    /// Positions the object from the current angle and radius before advancing them. Height lerps
    /// from the object's current y toward the destination's y by
    /// (timer/Context_Time)*Context_HeightTargetMultipler, which Mathf.Lerp clamps to 0..1.
    /// Example: halfway through with a multiplier of 1, a frame closes half the remaining gap; with
    /// a multiplier of 2 the factor reaches 1 at the halfway point. The angle and local rotations
    /// advance by their totals times deltaTime/Context_Time.
    /// </summary>
    private void CalculateAndSetPositionAndRotationForSrcObject() {

        // set position
        currentSrcData.transform.position = new Vector3(
            centerPoint.x + radius * Mathf.Cos((float) (0.0174532924f * angle)),
            Mathf.Lerp(currentSrcData.transform.position.y, currentDestData.transform.position.y, (timer / Context_Time) * Context_HeightTargetMultipler),
            centerPoint.z + radius * Mathf.Sin((float)(0.0174532924f * angle)));

        // rotate object
        currentSrcData.transform.Rotate(
            Context_XLocalAngle * Time.deltaTime / Context_Time,
            Context_YLocalAngle * Time.deltaTime / Context_Time,
            Context_ZLocalAngle * Time.deltaTime / Context_Time,
            Space.Self);

        // increment angle from rotation values
        angle += Context_Angle * Time.deltaTime / Context_Time;

        // increase the timer
        timer += Time.deltaTime;

        //close the radius
        if (Mathf.RoundToInt(Context_CloseRadius) == 1)
        {
            // Example: startRadius 2, target 0.5, Context_Time 1 and deltaTime 0.02 shrink the
            // radius by 0.03 per frame, reaching about 0.5 after one second. The value is not
            // clamped, so a final frame can pass the target slightly.
            radius -= ((startRadius - Context_TargetRadius) * (Time.deltaTime / Context_Time));
        }
    }
}
