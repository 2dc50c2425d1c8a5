/*
 * One paint request: the surface hit, brush, ray origin and direction, plus an optional color and
 * an optional id, which both stay null when omitted.
 */
using UnityEngine;

public class PaintInfoData
{
    public RaycastHit RaycastHit;
    public BrushData BrushData;
    public Vector3 Origin;
    public Vector3 Direction;
    public Color? Color;
    public int? SpecificIdFeasibleToPaint;

    public PaintInfoData(RaycastHit raycastHit, BrushData brushData, Vector3 origin, Vector3 direction, Color? color = null, int? specificIdFeasibleToPaint = null)
    {
        RaycastHit = raycastHit;
        BrushData = brushData;
        Origin = origin;
        Direction = direction;
        Color = color;
        SpecificIdFeasibleToPaint = specificIdFeasibleToPaint;
    }
}
