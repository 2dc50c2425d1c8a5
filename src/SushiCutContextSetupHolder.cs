/*
 * Holds a cutting setup as plain properties: the product to cut, cut points, placement pose lists
 * for standard and sashimi pieces, and camera and knife holder orientations.
 */
using System.Collections.Generic;
using UnityEngine;

public class SushiCutContextSetupHolder : MonoBehaviour
{
    public ProductPart ProductToCut { get; set; }
    public List<Vector3> CutPoints { get; } = new List<Vector3>();
    public List<(Vector3 position, Quaternion rotation)> StandardCutPlacementSetups { get; } = new List<(Vector3 position, Quaternion rotation)>();
    public List<(Vector3 position, Quaternion rotation)> SashimiCutPlacementSetups { get; } = new List<(Vector3 position, Quaternion rotation)>();
    public Vector3 CameraPosition { get; set; }
    public Quaternion CameraRotation { get; set; }
    public Quaternion KnifeHolderRotation { get; set; }
}
