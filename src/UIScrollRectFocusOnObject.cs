/*
 * Scrolls a ScrollRect so a given RectTransform comes into a focus area, which is either a custom
 * RectTransform or the viewport. FocusOnObject compares the world-space rectangles of the object
 * and the area, and returns early if the object already fits. Otherwise, on each axis it takes the
 * edge offset of smaller magnitude and turns it into a change of normalized scroll position by
 * dividing by the content's scrollable range. It then runs one coroutine, replacing any running
 * one, that lerps both normalized positions toward the targets each frame. The coroutine ends when
 * both are approximately reached or when the user scrolls in between.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

public class UIScrollRectFocusOnObject : MonoBehaviour
{
    [SerializeField] private ScrollRect targetScrollRect;
    
    [SerializeField] private RectTransform customFocusArea;
    
    /// <summary>
    /// Multiplies deltaTime to form the per-frame lerp fraction, so larger values reach the target
    /// faster.
    /// </summary>
    [SerializeField] private float smoothFactor = 1f;

    private IEnumerator SmoothFocusCoroutineHandler { get; set; }
    
    /// <summary>
    /// Uses the viewport whenever no custom focus area is assigned.
    /// </summary>
    private RectTransform FocusAreaRectTransform => customFocusArea != null ? customFocusArea : 
        targetScrollRect.viewport;


    public void FocusOnObject(RectTransform focusOnObject)
    {
        Rect objectToFocusOnWorldRect = GetRectTransformWorldRect(focusOnObject);
        Rect focusAreaWorldRect = GetRectTransformWorldRect(FocusAreaRectTransform);
        // Local corners give the content's size independent of its current scroll position.
        Rect contentLocalRect = GetRectTransformLocalRect(targetScrollRect.content);
        
        // Do not adjust scrollbars if object can fully fit inside the viewport.
        if (RectIsCompletelyInside(objectToFocusOnWorldRect, focusAreaWorldRect)) return;
        
        // The scrollable range is the content size minus the area size. Example: content height
        // 1000 and area 400 leave 600.
        float fullVerticalMovement = contentLocalRect.height - focusAreaWorldRect.height;
        float fullHorizontalMovement = contentLocalRect.width - focusAreaWorldRect.width;

        GetOffsetsToEdges(
            objectToFocusOnWorldRect,
            focusAreaWorldRect,
            out Vector2 horizontalOffsets,
            out Vector2 verticalOffsets);

        Vector2 localContentPosition = targetScrollRect.content.position;
        Vector2 offsetVector = Vector2.zero;
        // Keeps whichever offset has the smaller magnitude, sign included. Offsets 30 and -120
        // give 30.
        offsetVector.x = GetMinimumValueUsingUnsignedCheck(horizontalOffsets.x, horizontalOffsets.y);
        offsetVector.y =GetMinimumValueUsingUnsignedCheck(verticalOffsets.x, verticalOffsets.y);
        
        Vector2 contentWorldSpacePosition = FocusAreaRectTransform.TransformPoint(localContentPosition);

        // Example: position 0.5, offset 150 and range 600 give a target of 0.5 - 0.25 = 0.25.
        float targetVerticalNormalizedPosition = targetScrollRect.verticalNormalizedPosition - offsetVector.y / fullVerticalMovement;
        float targetHorizontalNormalizedPosition = targetScrollRect.horizontalNormalizedPosition - offsetVector.x / fullHorizontalMovement;


        if (SmoothFocusCoroutineHandler != null)
        {
            // Only one focus animation runs at a time; a new request replaces the old one.
            StopCoroutine(SmoothFocusCoroutineHandler);
        }

        SmoothFocusCoroutineHandler = SmoothFocusCoroutine(
                                        targetVerticalNormalizedPosition,
                                        targetHorizontalNormalizedPosition
                                      );

        StartCoroutine(SmoothFocusCoroutineHandler);
    }

    private bool RectIsCompletelyInside(Rect insideRect, Rect rectToCheck)
    {
        // Both the min and max corners must lie in the area for the object to count as inside.
        return rectToCheck.Contains(insideRect.min) && rectToCheck.Contains(insideRect.max);
    }

    /// <summary>
    /// Horizontal or vertical offsets require to focus clicked object and scrollbars reaches their edges. Value
    /// could be positive or negative depending on side, which shouldn't be "extended" (hidden zone) in order
    /// for object to become focused. Right and left side offsets produce horizontal offset. Top and bottom - vertica.
    /// </summary>
    /// <param name="objectToFocusOnWorldRect">Object to focus on.</param>
    /// <param name="viewportWorldRect">Visible area (viewport/custom area).</param>
    /// <param name="horizontalOffsets">X - right side offset. Y - left side offset.</param>
    /// <param name="verticalOffsets">X - top side offset. Y - bottom side offset.</param>
    private void GetOffsetsToEdges(
        Rect objectToFocusOnWorldRect,
        Rect viewportWorldRect,
        out Vector2 horizontalOffsets,
        out Vector2 verticalOffsets)
    {
        // Top offset is negative when the object sticks out above the area. Bottom offset reduces
        // to area yMin minus object yMin, so it is positive when the object sticks out below.
        float topOffset = viewportWorldRect.yMax - objectToFocusOnWorldRect.yMax;
        float bottomOffset = viewportWorldRect.yMin + objectToFocusOnWorldRect.height - objectToFocusOnWorldRect.yMax;
        
        // Horizontal offsets are measured to the area's centre, not its edges. Example: area x 0
        // to 400 (centre 200) and object x 300 to 350 give left -100 and right -150.
        float leftOffset = viewportWorldRect.xMin + viewportWorldRect.width * 0.5f - objectToFocusOnWorldRect.xMin;
        float rightOffset = viewportWorldRect.xMax - viewportWorldRect.width * 0.5f - objectToFocusOnWorldRect.width - objectToFocusOnWorldRect.xMin;

        horizontalOffsets = new Vector2(rightOffset, leftOffset);
        verticalOffsets = new Vector2(topOffset, bottomOffset);
    }

    private float GetMinimumValueUsingUnsignedCheck(params float[] values)
    {
        // A single value is returned unchanged. An empty array skips the loop and returns 0, and
        // on equal magnitudes the first value is kept.
        if (values.Length == 1) return values[0];
        
        float minimumValue = Single.MaxValue;
        float cachedAbsoluteValue = 0f;
        float absoluteMinimumValue = 0f; // Value to return
        
        for (int i = 0; i < values.Length; i++)
        {
            cachedAbsoluteValue = Mathf.Abs(values[i]);
            
            if (cachedAbsoluteValue < minimumValue)
            {
                minimumValue = cachedAbsoluteValue;
                absoluteMinimumValue = values[i];
            }
        }
        return absoluteMinimumValue;
    }
    
    #region RectTransform Utilities
    
    private Rect GetRectTransformWorldRect(RectTransform rectTransform)
    {
        // GetWorldCorners fills exactly four corners, which are then bounded by an axis-aligned
        // rectangle.
        Vector3[] corners = new Vector3[4];
        rectTransform.GetWorldCorners(corners);
        return GetRectContainingPoints(corners);
    }
    private Rect GetRectTransformLocalRect(RectTransform rectTransform)
    {
        Vector3[] corners = new Vector3[4];
        rectTransform.GetLocalCorners(corners);
        return GetRectContainingPoints(corners);
    }

    private Rect GetRectContainingPoints(Vector3[] points)
    {
        Rect resultRect = new Rect();
        
        // No points yields an all-zero rectangle.
        if (points.Length == 0) return resultRect;
        
        // Seeded with opposite extremes so the first point replaces every bound.
        resultRect.xMin = float.MaxValue;
        resultRect.xMax = float.MinValue;
        resultRect.yMin = float.MaxValue;
        resultRect.yMax = float.MinValue;
        
        for (int i = 0; i < points.Length; i++)
        {
            resultRect.xMin = Mathf.Min(resultRect.xMin, points[i].x);
            resultRect.xMax = Mathf.Max(resultRect.xMax, points[i].x);
            resultRect.yMin = Mathf.Min(resultRect.yMin, points[i].y);
            resultRect.yMax = Mathf.Max(resultRect.yMax, points[i].y);
        }

        return resultRect;
    }

    #endregion RectTransform Utilities

    #region Coroutine

    private IEnumerator SmoothFocusCoroutine(
        float targetVerticalNormalizedPosition,
        float targetHorizontalNormalizedPosition)
    {
        float lastSetVerticalPosition = targetScrollRect.verticalNormalizedPosition;
        float lastSetHorizontalPosition = targetScrollRect.horizontalNormalizedPosition;

        // Runs until both axes are approximately at their targets, a tolerance far tighter than
        // one pixel.
        while (!IsScrollRectInVerticalNormalizedPosition(targetVerticalNormalizedPosition) ||
               !IsScrollRectInHorizontalNormalizedPosition(targetHorizontalNormalizedPosition))
        {
            // Player could break animation by manually scrolling using touchpad/wheel.
            if (targetScrollRect.verticalNormalizedPosition != lastSetVerticalPosition ||
                targetScrollRect.horizontalNormalizedPosition != lastSetHorizontalPosition)
            {
                yield break;
            }
            
            float currentVerticalPosition = targetScrollRect.verticalNormalizedPosition;
            float currentHorizontalPosition = targetScrollRect.horizontalNormalizedPosition;
            
            // Each frame moves a fixed fraction of the remaining distance, so the approach slows
            // as it nears the target. At 60 fps with smoothFactor 1 that is about 1.7 percent per
            // frame.
            targetScrollRect.verticalNormalizedPosition = Mathf.Lerp(currentVerticalPosition,
                                                                     targetVerticalNormalizedPosition,
                                                                     Time.deltaTime * smoothFactor);

            targetScrollRect.horizontalNormalizedPosition = Mathf.Lerp(currentHorizontalPosition,
                                                                       targetHorizontalNormalizedPosition,
                                                                       Time.deltaTime * smoothFactor);

            // Records the values the ScrollRect reports after setting, so the next comparison
            // reacts only to changes made elsewhere.
            lastSetVerticalPosition = targetScrollRect.verticalNormalizedPosition;
            lastSetHorizontalPosition = targetScrollRect.horizontalNormalizedPosition;
            
            yield return null;
        }
    }

    #endregion Coroutine

    #region Helpers

    private bool IsScrollRectInVerticalNormalizedPosition(float normalizedPosition)
    {
        return Mathf.Approximately(
            targetScrollRect.verticalNormalizedPosition,
            normalizedPosition
        );
    }
    
    private bool IsScrollRectInHorizontalNormalizedPosition(float normalizedPosition)
    {
        return Mathf.Approximately(
            targetScrollRect.horizontalNormalizedPosition,
            normalizedPosition
        );
    }

    #endregion Helpers
}
