/*
 * Serializable list of transport steps, editable in the Unity inspector.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TransportPath
{
	public List<TransportStep> steps = new List<TransportStep>();
}
