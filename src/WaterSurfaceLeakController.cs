/*
 * Moves a leak spout along the lowest edge of a tilted fluid container and drives its particle
 * stream. Each LateUpdate picks the lowest leak point and its lowest neighbour. Once the tilt
 * passes a threshold, it places this object where the edge between them crosses the vertical plane
 * the container leans in. LeakFluid hands product amounts to the VirtualProductTransporter. The
 * first call starts a tinted stream, and later calls refresh the quantity and restart a short stop
 * timer.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;

[RequireComponent(typeof(VirtualProductTransporter))]
public class WaterSurfaceLeakController : MonoBehaviour
{
	/// <summary>
	/// This is the minimum tilt, as the sine computed in LateUpdate, before the spout follows; 0.05
	/// is about 2.9 degrees.
	/// </summary>
	private const float LeakThreshold = 0.05f;

	[SerializeField]
	private VFXType customParticleType;

	private Container container;

	private VirtualProductTransporter transporter;

	private QualityVFXController qualityVFXController;

	private ParticleSystem leakParticleSystem;

	private WaterSurfaceLeakPoint srcLeakPoint;

	private WaterSurfaceLeakPoint destLeakPoint;

	private Coroutine stopLeakParticlesAfterTimeCoroutine;

	private SightController sightController;
	
	private List<WaterSurfaceLeakPoint> leakPoints = new List<WaterSurfaceLeakPoint>();

	private Brush leakParticleSystemBrush;

	private IMovable movable;

	private IFluidContainer fluidContainer;

	public WaterSurfaceLeakPoint DestinationLeakPoint
	{
		get
		{
			return destLeakPoint;
		}
	}

	public VirtualProductTransporter Transporter
	{
		get
		{
			return transporter;
		}
	}

	private void Awake()
	{
		container = GetComponentInParent<Container>();
		movable = GetComponentInParent<IMovable>();
		fluidContainer = GetComponentInParent<IFluidContainer>();
		sightController = GetComponentInChildren<SightController>();
		if (fluidContainer != null && fluidContainer.WaterSurface != null)
		{
			// Without a water surface the list stays empty and LateUpdate returns at once.
			leakPoints = fluidContainer.WaterSurface.leakPoints;
		}
		transporter = base.gameObject.GetComponent<VirtualProductTransporter>();
		if (transporter == null)
		{
			transporter = base.gameObject.AddComponent<VirtualProductTransporter>();
		}
		if (transporter != null)
		{
			transporter.recursiveParticles = true;
			transporter.dontWorkWithThis = container;
		}
		// OnQuantityEnd schedules the same delayed particle removal that LeakFluid uses.
		transporter.QuantityEnd += OnQuantityEnd;
		if (sightController != null)
		{
			sightController.Initialize(movable, 0.15f);
		}
	}

	private void LateUpdate()
	{
		if (leakPoints.Count == 0)
		{
			return;
		}
		float lowestY = float.MaxValue;
		// The source is the lowest leak point in world space; on ties, the first one found wins.
		foreach (WaterSurfaceLeakPoint leakPoint in leakPoints)
		{
			if (leakPoint.transform.position.y < lowestY)
			{
				lowestY = leakPoint.transform.position.y;
				srcLeakPoint = leakPoint;
			}
		}
		float lowestNeighbourY = float.MaxValue;
		// The destination is the lowest neighbour of that source; if the source has no neighbours,
		// the destination keeps its value from an earlier frame.
		foreach (WaterSurfaceLeakPoint neighnourLeakPoint in srcLeakPoint.NeighnourLeakPoints)
		{
			if (neighnourLeakPoint.transform.position.y < lowestNeighbourY)
			{
				lowestNeighbourY = neighnourLeakPoint.transform.position.y;
				destLeakPoint = neighnourLeakPoint;
			}
		}
		Vector3 position = movable.gameObject.transform.position;
		Vector3 point = movable.gameObject.transform.position + Vector3.up;
		Vector3 point2 = movable.gameObject.transform.position + movable.gameObject.transform.up;
		Vector3 srcPosition = srcLeakPoint.transform.position;
		Vector3 edge = destLeakPoint.transform.position - srcPosition;
		// This is the normal of the vertical plane through the movable that holds both world up
		// and its own up, which is the plane it leans in; when the movable is upright, the normal
		// is zero.
		Vector3 normal = Vector3.Cross(point - position, point2 - position);
		// Plane offset d in n·x + d = 0; the normal's length, the sine of the tilt, gates movement
		// below.
		float planeOffset = 0f - (normal.x * position.x + normal.y * position.y + normal.z * position.z);
		float edgeAlongNormal = normal.x * edge.x + normal.y * edge.y + normal.z * edge.z;
		// An edge parallel to the plane gives a zero dot product. Using 1 instead avoids dividing
		// by zero, and the clamp below keeps the result in range.
		edgeAlongNormal = (Mathf.Approximately(edgeAlongNormal, 0f) ? 1f : edgeAlongNormal);
		// This is the fraction t along the edge where it crosses the plane, clamped to 0..1. For
		// example, if n·src + d is -0.2 and n·edge is 0.4, then t is 0.5 and the spout sits
		// midway.
		float value01 = Mathf.Clamp01(-(normal.x * srcPosition.x + normal.y * srcPosition.y + normal.z * srcPosition.z + planeOffset) / edgeAlongNormal);
		Vector3 spoutPosition = srcPosition + value01 * edge;
		// Rotation is blended by the same fraction, so the spout turns from the source's
		// orientation to the destination's as it slides.
		Quaternion rotation = Quaternion.Lerp(srcLeakPoint.transform.rotation, destLeakPoint.transform.rotation, value01);
		if (normal.magnitude > LeakThreshold)
		{
			transform.position = spoutPosition;
			transform.rotation = rotation;
		}
	}

	public void DrawFluidStains(Vector3 position, Vector3 direction)
	{
		if (leakParticleSystemBrush == null)
		{
			// The brush is taken lazily from the PourWater effect unless LeakFluid has already set
			// it.
			leakParticleSystemBrush = Singleton<QualityManager>.Me.GetVFX(VFXType.PourWater).GetComponentInChildren<Brush>();
		}
		if (leakParticleSystemBrush != null)
		{
			// Instantiate clones the brush data, so tinting the copy with the liquid colour leaves
			// the original unchanged.
			BrushData brushData = Instantiate(leakParticleSystemBrush.Data);
			brushData.BrushColor = fluidContainer.WaterSurface.LiquidVisualsData.Color;
			Singleton<PaintManager>.Me.CreateStainParticles(position, direction, brushData, ParticlesType.Fluid, true);
		}
	}

	public void LeakFluid(Dictionary<ProductPartStats, float> leakInfo, float quantity, Configuration.StandsConfiguration.VirtualProductSphereDataCell.VirtualSphereTypes virtualSphereType)
	{
		// An empty leak map returns before the transporter or any effect is touched.
		if (!leakInfo.Any())
		{
			return;
		}
		transporter.currentProducts = leakInfo;
		if (qualityVFXController == null)
		{
			// The effect is resolved once and reused; None falls back to PourWater.
			if (customParticleType != VFXType.None)
			{
				qualityVFXController = Singleton<QualityManager>.Me.GetVFX(customParticleType);
			}
			else
			{
				qualityVFXController = Singleton<QualityManager>.Me.GetVFX(VFXType.PourWater);
			}
			leakParticleSystemBrush = leakParticleSystemBrush ?? qualityVFXController.GetComponentInChildren<Brush>();
		}
		Color liquidColor;
		if (fluidContainer != null && fluidContainer.WaterSurface != null)
		{
			liquidColor = fluidContainer.WaterSurface.LiquidVisualsData.Color;
		}
		else
		{
			liquidColor = (fluidContainer as Container).LiquidColor;
		}
		// On the first leak of a stream, this creates the particle system with quantity as both
		// amounts and tints it. It picks the water brush only when the leak is pure water.
		if (!transporter.Active)
		{
			leakParticleSystem = transporter.SetParticle(qualityVFXController, base.transform, quantity, quantity, fluidContainer.FluidsTemperature, virtualSphereType, container);
			QualityVFXController vfxController = leakParticleSystem.GetComponent<QualityVFXController>();
			vfxController.SetupParticleSystemColor(liquidColor);
			vfxController.SetupPaintingParticle(liquidColor, (IsLeakedOnlyWater(leakInfo) ? BrushType.Water : BrushType.MapaPasta));
			if (leakParticleSystem != null)
			{
				leakParticleSystem.EnableEmission(true, true);
			}
		}
		else
		{
			// An ongoing stream gets the new quantity and a restarted stop timer, so particles are
			// removed 0.25 s after the last call in a run of leaks.
			transporter.RefreshQuantity(quantity, virtualSphereType);
			if (stopLeakParticlesAfterTimeCoroutine != null)
			{
				StopCoroutine(stopLeakParticlesAfterTimeCoroutine);
				stopLeakParticlesAfterTimeCoroutine = null;
			}
			stopLeakParticlesAfterTimeCoroutine = StartCoroutine(StopLeakParticlesAfterTime());
		}
	}

	private IEnumerator StopLeakParticlesAfterTime()
	{
		yield return new WaitForSeconds(0.25f);
		if (transporter.currentVisualParticle != null)
		{
			transporter.RemoveParticles(false);
		}
	}

	private void OnQuantityEnd()
	{
		// This coroutine is not stored in the field, so a later LeakFluid call does not cancel it.
		StartCoroutine(StopLeakParticlesAfterTime());
	}

	private bool IsLeakedOnlyWater(Dictionary<ProductPartStats, float> info)
	{
		// Returns true only for a single entry whose product is the mixture with exactly one
		// flavour, and that flavour's id depends on the game mode. Pizza is checked before
		// Shelter.
		int mixtureId = Constants.Me.fluidInfos.MixtureID;
		if (Singleton<GameManager>.Me.GameState.HasFlag(GameState.Pizza))
		{
			return info.Count == 1 && info.Any((KeyValuePair<ProductPartStats, float> stats) => stats.Key.productID == mixtureId && stats.Key.takenFlavours.Count == 1 && stats.Key.takenFlavours.Any((KeyValuePair<int, float> x) => x.Key == 4009));
		}
		if (Singleton<GameManager>.Me.GameState.HasFlag(GameState.Shelter))
		{
			return info.Count == 1 && info.Any((KeyValuePair<ProductPartStats, float> stats) => stats.Key.productID == mixtureId && stats.Key.takenFlavours.Count == 1 && stats.Key.takenFlavours.Any((KeyValuePair<int, float> x) => x.Key == 5031));
		}
		return info.Count == 1 && info.Any((KeyValuePair<ProductPartStats, float> stats) => stats.Key.productID == mixtureId && stats.Key.takenFlavours.Count == 1 && stats.Key.takenFlavours.Any((KeyValuePair<int, float> x) => x.Key == 1));
	}

	private void OnDrawGizmos()
	{
		Gizmos.DrawRay(base.transform.position, base.transform.up * 0.2f);
	}

}
