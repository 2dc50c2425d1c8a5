// Stand-in for the Unity engine: ParticleSystem keeps its modules' values and the particles emitted (they age and die with the clock); playing state follows Play/Stop and the duration of non-looping systems. Particles move only in systems whose collision module is on: each fixed step they fall by the gravity modifier and die on the first collider of the module's layers they meet, which the system's scripts hear of through OnParticleCollision when the module sends collision messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ParticleSystemCurveMode
	{
		Constant,
		Curve,
		TwoCurves,
		TwoConstants
	}

	public enum ParticleSystemGradientMode
	{
		Color,
		Gradient,
		TwoColors,
		TwoGradients,
		RandomColor
	}

	public enum ParticleSystemSimulationSpace
	{
		Local,
		World,
		Custom
	}

	public enum ParticleSystemScalingMode
	{
		Hierarchy,
		Local,
		Shape
	}

	public enum ParticleSystemStopBehavior
	{
		StopEmittingAndClear,
		StopEmitting
	}

	public enum ParticleSystemStopAction
	{
		None,
		Disable,
		Destroy,
		Callback
	}

	public enum ParticleSystemCullingMode
	{
		Automatic,
		PauseAndCatchup,
		Pause,
		AlwaysSimulate
	}

	public enum ParticleSystemShapeType
	{
		Sphere = 0,
		Hemisphere = 2,
		Cone = 4,
		Box = 5,
		Mesh = 6,
		ConeVolume = 8,
		Circle = 10,
		SingleSidedEdge = 12,
		MeshRenderer = 13,
		SkinnedMeshRenderer = 14,
		BoxShell = 15,
		BoxEdge = 16,
		Donut = 17,
		Rectangle = 18,
		Sprite = 19,
		SpriteRenderer = 20
	}

	public enum ParticleSystemRenderMode
	{
		Billboard,
		Stretch,
		HorizontalBillboard,
		VerticalBillboard,
		Mesh,
		None
	}

	public enum ParticleSystemSortMode
	{
		None,
		Distance,
		OldestInFront,
		YoungestInFront
	}

	public enum ParticleSystemRenderSpace
	{
		View,
		World,
		Local,
		Facing,
		Velocity
	}

	public struct ParticleCollisionEvent
	{
		internal Vector3 hitPoint;
		internal Vector3 hitNormal;
		internal Vector3 hitVelocity;
		internal Component hitComponent;

		public Vector3 intersection
		{
			get { return hitPoint; }
		}

		public Vector3 normal
		{
			get { return hitNormal; }
		}

		public Vector3 velocity
		{
			get { return hitVelocity; }
		}

		public Component colliderComponent
		{
			get { return hitComponent; }
		}
	}

	public static class ParticlePhysicsExtensions
	{
		/// The collisions of the system's particles with the colliders of the given object in the last fixed step.
		public static int GetCollisionEvents(this ParticleSystem ps, GameObject go, List<ParticleCollisionEvent> collisionEvents)
		{
			collisionEvents.Clear();
			List<ParticleCollisionEvent> events;
			if (go != null && ps.collisionEvents.TryGetValue(go, out events))
			{
				collisionEvents.AddRange(events);
			}
			return collisionEvents.Count;
		}

		public static int GetCollisionEvents(this ParticleSystem ps, GameObject go, ParticleCollisionEvent[] collisionEvents)
		{
			List<ParticleCollisionEvent> events = new List<ParticleCollisionEvent>();
			GetCollisionEvents(ps, go, events);
			int count = Math.Min(events.Count, collisionEvents.Length);
			events.CopyTo(0, collisionEvents, 0, count);
			return count;
		}

		public static int GetSafeCollisionEventSize(this ParticleSystem ps)
		{
			int count = 0;
			foreach (List<ParticleCollisionEvent> events in ps.collisionEvents.Values)
			{
				count += events.Count;
			}
			return count;
		}
	}

	public sealed class ParticleSystem : Component
	{
		[Serializable]
		public struct MinMaxCurve
		{
			public ParticleSystemCurveMode mode;
			public float curveMultiplier;
			public AnimationCurve curveMin;
			public AnimationCurve curveMax;
			public float constantMin;
			public float constantMax;

			public MinMaxCurve(float constant)
			{
				mode = ParticleSystemCurveMode.Constant;
				curveMultiplier = 0f;
				curveMin = null;
				curveMax = null;
				constantMin = 0f;
				constantMax = constant;
			}

			public MinMaxCurve(float min, float max)
			{
				mode = ParticleSystemCurveMode.TwoConstants;
				curveMultiplier = 0f;
				curveMin = null;
				curveMax = null;
				constantMin = min;
				constantMax = max;
			}

			public MinMaxCurve(float multiplier, AnimationCurve curve)
			{
				mode = ParticleSystemCurveMode.Curve;
				curveMultiplier = multiplier;
				curveMin = null;
				curveMax = curve;
				constantMin = 0f;
				constantMax = 0f;
			}

			public MinMaxCurve(float multiplier, AnimationCurve min, AnimationCurve max)
			{
				mode = ParticleSystemCurveMode.TwoCurves;
				curveMultiplier = multiplier;
				curveMin = min;
				curveMax = max;
				constantMin = 0f;
				constantMax = 0f;
			}

			public float constant
			{
				get { return constantMax; }
				set { constantMax = value; }
			}

			public AnimationCurve curve
			{
				get { return curveMax; }
				set { curveMax = value; }
			}

			public float Evaluate(float time)
			{
				return Evaluate(time, 1f);
			}

			public float Evaluate(float time, float lerpFactor)
			{
				switch (mode)
				{
					case ParticleSystemCurveMode.Constant:
						return constantMax;
					case ParticleSystemCurveMode.TwoConstants:
						return constantMin + (constantMax - constantMin) * lerpFactor;
					case ParticleSystemCurveMode.Curve:
						return curveMax != null ? curveMax.Evaluate(time) * curveMultiplier : 0f;
					default:
					{
						float min = curveMin != null ? curveMin.Evaluate(time) : 0f;
						float max = curveMax != null ? curveMax.Evaluate(time) : 0f;
						return (min + (max - min) * lerpFactor) * curveMultiplier;
					}
				}
			}

			/// The largest value the curve can give (for lifetimes).
			internal float Max
			{
				get
				{
					switch (mode)
					{
						case ParticleSystemCurveMode.Constant:
							return constantMax;
						case ParticleSystemCurveMode.TwoConstants:
							return Math.Max(constantMin, constantMax);
						default:
						{
							float max = 0f;
							foreach (AnimationCurve c in new[] { curveMin, curveMax })
							{
								if (c == null)
								{
									continue;
								}
								for (int i = 0; i < c.length; i++)
								{
									max = Math.Max(max, c[i].value);
								}
							}
							return max * curveMultiplier;
						}
					}
				}
			}

			public static implicit operator MinMaxCurve(float constant)
			{
				return new MinMaxCurve(constant);
			}
		}

		[Serializable]
		public struct MinMaxGradient
		{
			public ParticleSystemGradientMode mode;
			public Gradient gradientMin;
			public Gradient gradientMax;
			public Color colorMin;
			public Color colorMax;

			public MinMaxGradient(Color color)
			{
				mode = ParticleSystemGradientMode.Color;
				gradientMin = null;
				gradientMax = null;
				colorMin = new Color(0f, 0f, 0f, 0f);
				colorMax = color;
			}

			public MinMaxGradient(Color min, Color max)
			{
				mode = ParticleSystemGradientMode.TwoColors;
				gradientMin = null;
				gradientMax = null;
				colorMin = min;
				colorMax = max;
			}

			public MinMaxGradient(Gradient gradient)
			{
				mode = ParticleSystemGradientMode.Gradient;
				gradientMin = null;
				gradientMax = gradient;
				colorMin = new Color(0f, 0f, 0f, 0f);
				colorMax = new Color(0f, 0f, 0f, 0f);
			}

			public MinMaxGradient(Gradient min, Gradient max)
			{
				mode = ParticleSystemGradientMode.TwoGradients;
				gradientMin = min;
				gradientMax = max;
				colorMin = new Color(0f, 0f, 0f, 0f);
				colorMax = new Color(0f, 0f, 0f, 0f);
			}

			public Color color
			{
				get { return colorMax; }
				set { colorMax = value; }
			}

			public Gradient gradient
			{
				get { return gradientMax; }
				set { gradientMax = value; }
			}

			public Color Evaluate(float time)
			{
				return Evaluate(time, 1f);
			}

			public Color Evaluate(float time, float lerpFactor)
			{
				switch (mode)
				{
					case ParticleSystemGradientMode.Color:
						return colorMax;
					case ParticleSystemGradientMode.TwoColors:
						return Color.Lerp(colorMin, colorMax, lerpFactor);
					case ParticleSystemGradientMode.TwoGradients:
					{
						Color a = gradientMin != null ? gradientMin.Evaluate(time) : Color.white;
						Color b = gradientMax != null ? gradientMax.Evaluate(time) : Color.white;
						return Color.Lerp(a, b, lerpFactor);
					}
					default:
						return gradientMax != null ? gradientMax.Evaluate(time) : Color.white;
				}
			}

			public static implicit operator MinMaxGradient(Color color)
			{
				return new MinMaxGradient(color);
			}

			public static implicit operator MinMaxGradient(Gradient gradient)
			{
				return new MinMaxGradient(gradient);
			}
		}

		[Serializable]
		public struct Burst
		{
			private MinMaxCurve burstCount;

			public Burst(float time, short count) : this(time, new MinMaxCurve(count), 1, 0.01f)
			{
			}

			public Burst(float time, short minCount, short maxCount) : this(time, new MinMaxCurve(minCount, maxCount), 1, 0.01f)
			{
			}

			public Burst(float time, MinMaxCurve count) : this(time, count, 1, 0.01f)
			{
			}

			public Burst(float time, MinMaxCurve count, int cycleCount, float repeatInterval)
			{
				this.time = time;
				burstCount = count;
				this.cycleCount = cycleCount;
				this.repeatInterval = repeatInterval;
				probability = 1f;
			}

			public float time { get; set; }
			public int cycleCount { get; set; }
			public float repeatInterval { get; set; }
			public float probability { get; set; }

			public MinMaxCurve count
			{
				get { return burstCount; }
				set { burstCount = value; }
			}

			public short minCount
			{
				get { return (short)burstCount.constantMin; }
				set { burstCount.constantMin = value; }
			}

			public short maxCount
			{
				get { return (short)burstCount.constantMax; }
				set { burstCount.constantMax = value; }
			}
		}

		public struct Particle
		{
			internal float emitTime;

			public Vector3 position { get; set; }
			public Vector3 velocity { get; set; }
			/// <summary>
			/// Always zero here, while in Unity it holds the velocity added by the velocity- and
			/// force-over-lifetime modules, and totalVelocity includes it.
			/// </summary>
			public Vector3 animatedVelocity
			{
				get { return Vector3.zero; }
			}
			public Vector3 totalVelocity
			{
				get { return velocity; }
			}
			public float startLifetime { get; set; }
			public float remainingLifetime { get; set; }
			public float startSize { get; set; }
			public Vector3 startSize3D { get; set; }
			public Color32 startColor { get; set; }
			public float rotation { get; set; }
			public Vector3 rotation3D { get; set; }
			public float angularVelocity { get; set; }
			public Vector3 angularVelocity3D { get; set; }
			public Vector3 axisOfRotation { get; set; }
			public uint randomSeed { get; set; }

			/// <summary>
			/// Returns the start value unchanged here, as GetCurrentSize3D and GetCurrentColor
			/// below also do, while Unity applies the size and colour modules over the particle's
			/// life.
			/// </summary>
			public float GetCurrentSize(ParticleSystem system)
			{
				return startSize;
			}

			public Vector3 GetCurrentSize3D(ParticleSystem system)
			{
				return startSize3D;
			}

			public Color32 GetCurrentColor(ParticleSystem system)
			{
				return startColor;
			}
		}

		public struct EmitParams
		{
			internal bool hasPosition;
			internal bool hasVelocity;
			internal bool hasLifetime;
			internal bool hasSize;
			internal bool hasColor;
			internal bool hasRotation;
			internal Vector3 positionValue;
			internal Vector3 velocityValue;
			internal float lifetimeValue;
			internal float sizeValue;
			internal Color32 colorValue;
			internal float rotationValue;

			public Vector3 position
			{
				get { return positionValue; }
				set
				{
					positionValue = value;
					hasPosition = true;
				}
			}

			public Vector3 velocity
			{
				get { return velocityValue; }
				set
				{
					velocityValue = value;
					hasVelocity = true;
				}
			}

			public float startLifetime
			{
				get { return lifetimeValue; }
				set
				{
					lifetimeValue = value;
					hasLifetime = true;
				}
			}

			public float startSize
			{
				get { return sizeValue; }
				set
				{
					sizeValue = value;
					hasSize = true;
				}
			}

			public Color32 startColor
			{
				get { return colorValue; }
				set
				{
					colorValue = value;
					hasColor = true;
				}
			}

			public float rotation
			{
				get { return rotationValue; }
				set
				{
					rotationValue = value;
					hasRotation = true;
				}
			}

			public bool applyShapeToPosition { get; set; }
			public Vector3 axisOfRotation { get; set; }
			public float angularVelocity { get; set; }
			public uint randomSeed { get; set; }

			public void ResetPosition()
			{
				hasPosition = false;
			}

			public void ResetVelocity()
			{
				hasVelocity = false;
			}

			public void ResetStartLifetime()
			{
				hasLifetime = false;
			}

			public void ResetStartColor()
			{
				hasColor = false;
			}

			public void ResetStartSize()
			{
				hasSize = false;
			}
		}

		internal sealed class Settings
		{
			public float duration = 5f;
			public bool loop = true;
			public bool prewarm;
			public MinMaxCurve startDelay = 0f;
			public MinMaxCurve startLifetime = 5f;
			public MinMaxCurve startSpeed = 5f;
			public MinMaxCurve startSize = 1f;
			public MinMaxCurve startRotation = 0f;
			public MinMaxGradient startColor = Color.white;
			public MinMaxCurve gravityModifier = 0f;
			public ParticleSystemSimulationSpace simulationSpace;
			public Transform customSimulationSpace;
			public float simulationSpeed = 1f;
			public bool useUnscaledTime;
			public ParticleSystemScalingMode scalingMode = ParticleSystemScalingMode.Local;
			public bool playOnAwake = true;
			public int maxParticles = 1000;
			public ParticleSystemStopAction stopAction;
			public ParticleSystemCullingMode cullingMode;
			public bool emissionEnabled = true;
			public MinMaxCurve rateOverTime = 10f;
			public MinMaxCurve rateOverDistance = 0f;
			public List<Burst> bursts = new List<Burst>();
			public bool shapeEnabled = true;
			public ParticleSystemShapeType shapeType = ParticleSystemShapeType.Cone;
			public float radius = 1f;
			public float radiusThickness = 1f;
			public float angle = 25f;
			public float arc = 360f;
			public float length = 5f;
			public Vector3 position;
			public Vector3 rotation;
			public Vector3 scale = Vector3.one;
			public Mesh mesh;
			public MeshRenderer meshRenderer;
			public SkinnedMeshRenderer skinnedMeshRenderer;
			public bool startSize3D;
			public Dictionary<string, bool> moduleEnabled = new Dictionary<string, bool>();
			public Dictionary<string, object> moduleValues = new Dictionary<string, object>();
		}

		public struct MainModule
		{
			private readonly Settings s;

			internal MainModule(Settings s)
			{
				this.s = s;
			}

			public float duration
			{
				get { return s.duration; }
				set { s.duration = value; }
			}

			public bool loop
			{
				get { return s.loop; }
				set { s.loop = value; }
			}

			public bool prewarm
			{
				get { return s.prewarm; }
				set { s.prewarm = value; }
			}

			public MinMaxCurve startDelay
			{
				get { return s.startDelay; }
				set { s.startDelay = value; }
			}

			public float startDelayMultiplier
			{
				get { return s.startDelay.constant; }
				set { s.startDelay.constant = value; }
			}

			public MinMaxCurve startLifetime
			{
				get { return s.startLifetime; }
				set { s.startLifetime = value; }
			}

			public float startLifetimeMultiplier
			{
				get { return s.startLifetime.mode == ParticleSystemCurveMode.Constant ? s.startLifetime.constant : s.startLifetime.curveMultiplier; }
				set
				{
					if (s.startLifetime.mode == ParticleSystemCurveMode.Constant)
					{
						s.startLifetime.constant = value;
					}
					else
					{
						s.startLifetime.curveMultiplier = value;
					}
				}
			}

			public MinMaxCurve startSpeed
			{
				get { return s.startSpeed; }
				set { s.startSpeed = value; }
			}

			public float startSpeedMultiplier
			{
				get { return s.startSpeed.constant; }
				set { s.startSpeed.constant = value; }
			}

			public MinMaxCurve startSize
			{
				get { return s.startSize; }
				set { s.startSize = value; }
			}

			public float startSizeMultiplier
			{
				get { return s.startSize.constant; }
				set { s.startSize.constant = value; }
			}

			public bool startSize3D
			{
				get { return s.startSize3D; }
				set { s.startSize3D = value; }
			}

			public MinMaxCurve startRotation
			{
				get { return s.startRotation; }
				set { s.startRotation = value; }
			}

			public MinMaxGradient startColor
			{
				get { return s.startColor; }
				set { s.startColor = value; }
			}

			public MinMaxCurve gravityModifier
			{
				get { return s.gravityModifier; }
				set { s.gravityModifier = value; }
			}

			public float gravityModifierMultiplier
			{
				get { return s.gravityModifier.mode == ParticleSystemCurveMode.Constant ? s.gravityModifier.constant : s.gravityModifier.curveMultiplier; }
				set
				{
					if (s.gravityModifier.mode == ParticleSystemCurveMode.Constant)
					{
						s.gravityModifier.constant = value;
					}
					else
					{
						s.gravityModifier.curveMultiplier = value;
					}
				}
			}

			public ParticleSystemSimulationSpace simulationSpace
			{
				get { return s.simulationSpace; }
				set { s.simulationSpace = value; }
			}

			public Transform customSimulationSpace
			{
				get { return s.customSimulationSpace; }
				set { s.customSimulationSpace = value; }
			}

			public float simulationSpeed
			{
				get { return s.simulationSpeed; }
				set { s.simulationSpeed = value; }
			}

			public bool useUnscaledTime
			{
				get { return s.useUnscaledTime; }
				set { s.useUnscaledTime = value; }
			}

			public ParticleSystemScalingMode scalingMode
			{
				get { return s.scalingMode; }
				set { s.scalingMode = value; }
			}

			public bool playOnAwake
			{
				get { return s.playOnAwake; }
				set { s.playOnAwake = value; }
			}

			public int maxParticles
			{
				get { return s.maxParticles; }
				set { s.maxParticles = value; }
			}

			public ParticleSystemStopAction stopAction
			{
				get { return s.stopAction; }
				set { s.stopAction = value; }
			}

			public ParticleSystemCullingMode cullingMode
			{
				get { return s.cullingMode; }
				set { s.cullingMode = value; }
			}
		}

		public struct EmissionModule
		{
			private readonly Settings s;

			internal EmissionModule(Settings s)
			{
				this.s = s;
			}

			public bool enabled
			{
				get { return s.emissionEnabled; }
				set { s.emissionEnabled = value; }
			}

			public MinMaxCurve rateOverTime
			{
				get { return s.rateOverTime; }
				set { s.rateOverTime = value; }
			}

			public float rateOverTimeMultiplier
			{
				get { return s.rateOverTime.mode == ParticleSystemCurveMode.Constant ? s.rateOverTime.constant : s.rateOverTime.curveMultiplier; }
				set
				{
					if (s.rateOverTime.mode == ParticleSystemCurveMode.Constant)
					{
						s.rateOverTime.constant = value;
					}
					else
					{
						s.rateOverTime.curveMultiplier = value;
					}
				}
			}

			public MinMaxCurve rateOverDistance
			{
				get { return s.rateOverDistance; }
				set { s.rateOverDistance = value; }
			}

			public float rateOverDistanceMultiplier
			{
				get { return s.rateOverDistance.constant; }
				set { s.rateOverDistance.constant = value; }
			}

			public int burstCount
			{
				get { return s.bursts.Count; }
				set
				{
					while (s.bursts.Count < value)
					{
						s.bursts.Add(new Burst(0f, 30));
					}
					if (s.bursts.Count > value)
					{
						s.bursts.RemoveRange(value, s.bursts.Count - value);
					}
				}
			}

			public void SetBursts(Burst[] bursts)
			{
				SetBursts(bursts, bursts.Length);
			}

			public void SetBursts(Burst[] bursts, int size)
			{
				s.bursts.Clear();
				for (int i = 0; i < size; i++)
				{
					s.bursts.Add(bursts[i]);
				}
			}

			public int GetBursts(Burst[] bursts)
			{
				int count = Math.Min(bursts.Length, s.bursts.Count);
				s.bursts.CopyTo(0, bursts, 0, count);
				return count;
			}

			public void SetBurst(int index, Burst burst)
			{
				s.bursts[index] = burst;
			}

			public Burst GetBurst(int index)
			{
				return s.bursts[index];
			}
		}

		public struct ShapeModule
		{
			private readonly Settings s;

			internal ShapeModule(Settings s)
			{
				this.s = s;
			}

			public bool enabled
			{
				get { return s.shapeEnabled; }
				set { s.shapeEnabled = value; }
			}

			public ParticleSystemShapeType shapeType
			{
				get { return s.shapeType; }
				set { s.shapeType = value; }
			}

			public float radius
			{
				get { return s.radius; }
				set { s.radius = value; }
			}

			public float radiusThickness
			{
				get { return s.radiusThickness; }
				set { s.radiusThickness = value; }
			}

			public float angle
			{
				get { return s.angle; }
				set { s.angle = value; }
			}

			public float arc
			{
				get { return s.arc; }
				set { s.arc = value; }
			}

			public float length
			{
				get { return s.length; }
				set { s.length = value; }
			}

			public Vector3 position
			{
				get { return s.position; }
				set { s.position = value; }
			}

			public Vector3 rotation
			{
				get { return s.rotation; }
				set { s.rotation = value; }
			}

			public Vector3 scale
			{
				get { return s.scale; }
				set { s.scale = value; }
			}

			public Mesh mesh
			{
				get { return s.mesh; }
				set { s.mesh = value; }
			}

			public MeshRenderer meshRenderer
			{
				get { return s.meshRenderer; }
				set { s.meshRenderer = value; }
			}

			public SkinnedMeshRenderer skinnedMeshRenderer
			{
				get { return s.skinnedMeshRenderer; }
				set { s.skinnedMeshRenderer = value; }
			}
		}

		public struct ColorOverLifetimeModule
		{
			private GenericModule module;

			internal ColorOverLifetimeModule(Settings s)
			{
				module = new GenericModule(s, "colorOverLifetime");
			}

			public bool enabled
			{
				get { return module.enabled; }
				set { module.enabled = value; }
			}

			public MinMaxGradient color
			{
				get { return module.color; }
				set { module.color = value; }
			}
		}

		public struct ColorBySpeedModule
		{
			private GenericModule module;

			internal ColorBySpeedModule(Settings s)
			{
				module = new GenericModule(s, "colorBySpeed");
			}

			public bool enabled
			{
				get { return module.enabled; }
				set { module.enabled = value; }
			}

			public MinMaxGradient color
			{
				get { return module.color; }
				set { module.color = value; }
			}

			public Vector2 range
			{
				get { return module.range; }
				set { module.range = value; }
			}
		}

		/// A module known here only by its switch and the curves or colours callers set on it.
		public struct GenericModule
		{
			private readonly Settings s;
			private readonly string key;

			internal GenericModule(Settings s, string key)
			{
				this.s = s;
				this.key = key;
			}

			public bool enabled
			{
				get
				{
					bool value;
					return s.moduleEnabled.TryGetValue(key, out value) && value;
				}
				set { s.moduleEnabled[key] = value; }
			}

			private T Get<T>(string name, T fallback)
			{
				object value;
				return s.moduleValues.TryGetValue(key + "." + name, out value) && value is T ? (T)value : fallback;
			}

			private void Set(string name, object value)
			{
				s.moduleValues[key + "." + name] = value;
			}

			public MinMaxGradient color
			{
				get { return Get("color", new MinMaxGradient(Color.white)); }
				set { Set("color", value); }
			}

			/// Collision module: whether the system's scripts hear of collisions through OnParticleCollision.
			public bool sendCollisionMessages
			{
				get { return Get("sendCollisionMessages", false); }
				set { Set("sendCollisionMessages", value); }
			}

			/// Collision module: the layers particles collide with.
			public LayerMask collidesWith
			{
				get { return Get<LayerMask>("collidesWith", -1); }
				set { Set("collidesWith", value); }
			}

			public MinMaxCurve size
			{
				get { return Get("size", new MinMaxCurve(1f)); }
				set { Set("size", value); }
			}

			public float sizeMultiplier
			{
				get { return size.constant; }
				set
				{
					MinMaxCurve c = size;
					c.constant = value;
					size = c;
				}
			}

			public Vector2 range
			{
				get { return Get("range", new Vector2(0f, 1f)); }
				set { Set("range", value); }
			}

			public MinMaxCurve x
			{
				get { return Get("x", new MinMaxCurve(0f)); }
				set { Set("x", value); }
			}

			public MinMaxCurve y
			{
				get { return Get("y", new MinMaxCurve(0f)); }
				set { Set("y", value); }
			}

			public MinMaxCurve z
			{
				get { return Get("z", new MinMaxCurve(0f)); }
				set { Set("z", value); }
			}

			public MinMaxCurve strength
			{
				get { return Get("strength", new MinMaxCurve(1f)); }
				set { Set("strength", value); }
			}

			public ParticleSystemSimulationSpace space
			{
				get { return Get("space", ParticleSystemSimulationSpace.Local); }
				set { Set("space", value); }
			}
		}

		private static readonly List<ParticleSystem> colliding = new List<ParticleSystem>();

		private Settings settings = new Settings();
		private readonly List<Particle> particles = new List<Particle>();
		internal readonly Dictionary<GameObject, List<ParticleCollisionEvent>> collisionEvents = new Dictionary<GameObject, List<ParticleCollisionEvent>>();

		static ParticleSystem()
		{
			EngineLoop.OnFixedUpdate += StepCollisions;
			EngineLoop.OnReset += colliding.Clear;
		}

		/// Moves the particles of the systems whose collision module is on by one fixed step.
		private static void StepCollisions()
		{
			foreach (ParticleSystem ps in colliding.ToArray())
			{
				if (ps == null || !ps.collision.enabled)
				{
					colliding.Remove(ps);
					continue;
				}
				ps.StepParticles(Time.fixedDeltaTime * ps.settings.simulationSpeed);
			}
		}

		private void StepParticles(float dt)
		{
			Prune();
			collisionEvents.Clear();
			bool world = settings.simulationSpace == ParticleSystemSimulationSpace.World;
			int layers = collision.collidesWith;
			float gravity = settings.gravityModifier.Evaluate(0f);
			for (int i = particles.Count - 1; i >= 0; i--)
			{
				Particle p = particles[i];
				Vector3 position = world ? p.position : transform.TransformPoint(p.position);
				Vector3 velocity = (world ? p.velocity : transform.TransformDirection(p.velocity)) + Physics.gravity * gravity * dt;
				Vector3 step = velocity * dt;
				RaycastHit hit;
				if (step != Vector3.zero && Physics.Raycast(position, step.normalized, out hit, step.magnitude, layers, QueryTriggerInteraction.Ignore))
				{
					List<ParticleCollisionEvent> events;
					if (!collisionEvents.TryGetValue(hit.collider.gameObject, out events))
					{
						events = new List<ParticleCollisionEvent>();
						collisionEvents[hit.collider.gameObject] = events;
					}
					events.Add(new ParticleCollisionEvent { hitPoint = hit.point, hitNormal = hit.normal, hitVelocity = velocity, hitComponent = hit.collider });
					// Unity's collision module by default bounces the particle and keeps it alive
					// (bounce 1, lifetime loss 0).
					particles.RemoveAt(i);
					continue;
				}
				p.position = world ? position + step : transform.InverseTransformPoint(position + step);
				p.velocity = world ? velocity : transform.InverseTransformDirection(velocity);
				particles[i] = p;
			}
			if (collision.sendCollisionMessages)
			{
				foreach (GameObject other in new List<GameObject>(collisionEvents.Keys))
				{
					// Only the system's own object gets the message here, while Unity also sends
					// OnParticleCollision to scripts on the object of the collider that was hit.
					gameObject.SendMessage("OnParticleCollision", other, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		private float playClock;
		private float pausedAt;
		private bool playing;
		private bool paused;
		private bool emitting;
		private bool everPlayed;

		public MainModule main
		{
			get { return new MainModule(settings); }
		}

		public EmissionModule emission
		{
			get { return new EmissionModule(settings); }
		}

		public ShapeModule shape
		{
			get { return new ShapeModule(settings); }
		}

		public ColorOverLifetimeModule colorOverLifetime
		{
			get { return new ColorOverLifetimeModule(settings); }
		}

		public ColorBySpeedModule colorBySpeed
		{
			get { return new ColorBySpeedModule(settings); }
		}

		public GenericModule sizeOverLifetime
		{
			get { return new GenericModule(settings, "sizeOverLifetime"); }
		}

		public GenericModule sizeBySpeed
		{
			get { return new GenericModule(settings, "sizeBySpeed"); }
		}

		public GenericModule velocityOverLifetime
		{
			get { return new GenericModule(settings, "velocityOverLifetime"); }
		}

		public GenericModule forceOverLifetime
		{
			get { return new GenericModule(settings, "forceOverLifetime"); }
		}

		public GenericModule rotationOverLifetime
		{
			get { return new GenericModule(settings, "rotationOverLifetime"); }
		}

		public GenericModule noise
		{
			get { return new GenericModule(settings, "noise"); }
		}

		public GenericModule collision
		{
			get { return new GenericModule(settings, "collision"); }
		}

		public GenericModule trails
		{
			get { return new GenericModule(settings, "trails"); }
		}

		public GenericModule textureSheetAnimation
		{
			get { return new GenericModule(settings, "textureSheetAnimation"); }
		}

		public GenericModule subEmitters
		{
			get { return new GenericModule(settings, "subEmitters"); }
		}

		public GenericModule lights
		{
			get { return new GenericModule(settings, "lights"); }
		}

		public bool useAutoRandomSeed { get; set; } = true;

		/// The old single-colour form of main.startColor.
		public Color startColor
		{
			get { return settings.startColor.color; }
			set { settings.startColor = new MinMaxGradient(value); }
		}
		public uint randomSeed { get; set; }

		private float Clock()
		{
			return settings.useUnscaledTime ? Time.unscaledTime : Time.time;
		}

		private float Elapsed()
		{
			if (paused)
			{
				return pausedAt;
			}
			return (Clock() - playClock) * settings.simulationSpeed;
		}

		/// The longest a particle can live, which is how long a stopped system keeps playing.
		private float MaxLifetime
		{
			get { return Math.Max(0f, settings.startLifetime.Max); }
		}

		private void Refresh()
		{
			if (!playing)
			{
				return;
			}
			float elapsed = Elapsed();
			if (emitting && !settings.loop && elapsed > settings.duration)
			{
				emitting = false;
			}
			if (!emitting && !paused)
			{
				Prune();
				if (particles.Count == 0 && (settings.loop || elapsed > settings.duration + MaxLifetime))
				{
					playing = false;
				}
			}
		}

		private void Prune()
		{
			float now = Clock();
			particles.RemoveAll(p => (now - p.emitTime) * settings.simulationSpeed >= p.startLifetime);
		}

		private IEnumerable<ParticleSystem> Systems(bool withChildren)
		{
			if (!withChildren)
			{
				return new[] { this };
			}
			return GetComponentsInChildren<ParticleSystem>(true);
		}

		public bool isPlaying
		{
			get
			{
				Refresh();
				return playing && !paused;
			}
		}

		public bool isEmitting
		{
			get
			{
				Refresh();
				return playing && emitting && !paused;
			}
		}

		public bool isStopped
		{
			get
			{
				Refresh();
				return !playing;
			}
		}

		public bool isPaused
		{
			get { return paused; }
		}

		public int particleCount
		{
			get
			{
				Prune();
				return particles.Count;
			}
		}

		public float time
		{
			get
			{
				if (!everPlayed)
				{
					return 0f;
				}
				float elapsed = Elapsed();
				if (settings.loop && settings.duration > 0f)
				{
					return elapsed % settings.duration;
				}
				return Math.Min(elapsed, settings.duration);
			}
			set
			{
				playClock = Clock() - value / Math.Max(1e-6f, settings.simulationSpeed);
				pausedAt = value;
			}
		}

		public float totalTime
		{
			get { return everPlayed ? Elapsed() : 0f; }
		}

		public void Play()
		{
			Play(true);
		}

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				ps.PlaySelf();
			}
		}

		/// <summary>
		/// Playing spawns nothing here, since particles come only from Emit, while Unity emits on
		/// its own from rateOverTime and bursts after startDelay.
		/// </summary>
		private void PlaySelf()
		{
			if (paused)
			{
				playClock = Clock() - pausedAt / Math.Max(1e-6f, settings.simulationSpeed);
				paused = false;
			}
			else if (!playing || !emitting)
			{
				playClock = Clock();
			}
			playing = true;
			emitting = true;
			everPlayed = true;
		}

		public void Stop()
		{
			Stop(true, ParticleSystemStopBehavior.StopEmitting);
		}

		public void Stop(bool withChildren)
		{
			Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
		}

		/// StopEmitting lets the living particles run out; StopEmittingAndClear ends at once.
		public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				ps.emitting = false;
				ps.paused = false;
				if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear)
				{
					ps.particles.Clear();
					ps.playing = false;
				}
				else
				{
					ps.Prune();
					ps.playing = ps.particles.Count > 0;
				}
			}
		}

		public void Pause()
		{
			Pause(true);
		}

		public void Pause(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				if (!ps.paused)
				{
					ps.pausedAt = ps.Elapsed();
					ps.paused = true;
				}
			}
		}

		public void Clear()
		{
			Clear(true);
		}

		public void Clear(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				ps.particles.Clear();
			}
		}

		public bool IsAlive()
		{
			return IsAlive(true);
		}

		public bool IsAlive(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				if (ps.isPlaying || ps.particleCount > 0)
				{
					return true;
				}
			}
			return false;
		}

		/// Moves the system's time (particles age; none move).
		public void Simulate(float t, bool withChildren = true, bool restart = true, bool fixedTimeStep = true)
		{
			// No particles are emitted over t here, while Unity's Simulate emits them as playing
			// would.
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				if (restart)
				{
					ps.particles.Clear();
					ps.playClock = ps.Clock();
					ps.everPlayed = true;
				}
				ps.pausedAt = restart ? t : ps.Elapsed() + t;
				ps.playClock -= t / Math.Max(1e-6f, ps.settings.simulationSpeed);
				for (int i = 0; i < ps.particles.Count; i++)
				{
					Particle p = ps.particles[i];
					p.emitTime -= t / Math.Max(1e-6f, ps.settings.simulationSpeed);
					ps.particles[i] = p;
				}
				ps.paused = true;
				ps.playing = true;
				ps.Prune();
			}
		}

		public void Emit(int count)
		{
			for (int i = 0; i < count; i++)
			{
				EmitOne(new EmitParams());
			}
		}

		public void Emit(EmitParams emitParams, int count)
		{
			for (int i = 0; i < count; i++)
			{
				EmitOne(emitParams);
			}
		}

		private void EmitOne(EmitParams e)
		{
			Prune();
			if (particles.Count >= settings.maxParticles)
			{
				return;
			}
			float t = totalTime;
			// randomSeed and useAutoRandomSeed are not consulted here, so a fixed seed does not
			// repeat a run as it does in Unity.
			float lerp = Random.value;
			Particle p = new Particle();
			p.emitTime = Clock();
			// The shape module is not applied here, so particles start at the system's origin and
			// fly along forward, while Unity picks a start point and direction from the shape.
			Vector3 origin = settings.simulationSpace == ParticleSystemSimulationSpace.World && this.transform != null ? this.transform.position : Vector3.zero;
			p.position = e.hasPosition ? e.positionValue : origin;
			Vector3 direction = this.transform != null && settings.simulationSpace == ParticleSystemSimulationSpace.World ? this.transform.forward : Vector3.forward;
			p.velocity = e.hasVelocity ? e.velocityValue : direction * settings.startSpeed.Evaluate(t, lerp);
			p.startLifetime = e.hasLifetime ? e.lifetimeValue : settings.startLifetime.Evaluate(t, lerp);
			p.remainingLifetime = p.startLifetime;
			p.startSize = e.hasSize ? e.sizeValue : settings.startSize.Evaluate(t, lerp);
			p.startSize3D = Vector3.one * p.startSize;
			p.startColor = e.hasColor ? e.colorValue : Texture2D.ToColor32(settings.startColor.Evaluate(t, lerp));
			p.rotation = e.hasRotation ? e.rotationValue : settings.startRotation.Evaluate(t, lerp) * Mathf.Rad2Deg;
			p.randomSeed = (uint)Random.Range(0, int.MaxValue);
			particles.Add(p);
			if (collision.enabled && !colliding.Contains(this))
			{
				colliding.Add(this);
			}
		}

		public int GetParticles(Particle[] particles)
		{
			return GetParticles(particles, particles.Length, 0);
		}

		public int GetParticles(Particle[] particles, int size)
		{
			return GetParticles(particles, size, 0);
		}

		public int GetParticles(Particle[] particles, int size, int offset)
		{
			Prune();
			float now = Clock();
			int count = Math.Max(0, Math.Min(Math.Min(size, particles.Length), this.particles.Count - offset));
			for (int i = 0; i < count; i++)
			{
				Particle p = this.particles[offset + i];
				p.remainingLifetime = p.startLifetime - (now - p.emitTime) * settings.simulationSpeed;
				particles[i] = p;
			}
			return count;
		}

		public void SetParticles(Particle[] particles)
		{
			SetParticles(particles, particles.Length, 0);
		}

		public void SetParticles(Particle[] particles, int size)
		{
			SetParticles(particles, size, 0);
		}

		/// Replaces the particles from offset on; a remainingLifetime of 0 or less removes a particle.
		public void SetParticles(Particle[] particles, int size, int offset)
		{
			float now = Clock();
			if (offset < this.particles.Count)
			{
				this.particles.RemoveRange(offset, this.particles.Count - offset);
			}
			for (int i = 0; i < Math.Min(size, particles.Length); i++)
			{
				Particle p = particles[i];
				if (p.remainingLifetime <= 0f)
				{
					continue;
				}
				p.emitTime = now - (p.startLifetime - p.remainingLifetime) / Math.Max(1e-6f, settings.simulationSpeed);
				this.particles.Add(p);
			}
		}

		/// <summary>
		/// Empty here, while in Unity it spawns particles from the sub-emitter at that index.
		/// </summary>
		public void TriggerSubEmitter(int subEmitterIndex)
		{
		}
	}

	public sealed class ParticleSystemRenderer : Renderer
	{
		private Mesh[] meshes = new Mesh[0];

		public ParticleSystemRenderMode renderMode { get; set; }
		public ParticleSystemSortMode sortMode { get; set; }
		public ParticleSystemRenderSpace alignment { get; set; }
		public Material trailMaterial { get; set; }
		public float lengthScale { get; set; } = 2f;
		public float velocityScale { get; set; }
		public float cameraVelocityScale { get; set; }
		public float normalDirection { get; set; } = 1f;
		public float sortingFudge { get; set; }
		public float minParticleSize { get; set; }
		public float maxParticleSize { get; set; } = 0.5f;
		public Vector3 pivot { get; set; }
		public Vector3 flip { get; set; }
		public bool enableGPUInstancing { get; set; } = true;
		public bool allowRoll { get; set; } = true;

		public Mesh mesh
		{
			get { return meshes.Length > 0 ? meshes[0] : null; }
			set { meshes = value != null ? new[] { value } : new Mesh[0]; }
		}

		public int meshCount
		{
			get { return meshes.Length; }
		}

		public int GetMeshes(Mesh[] meshes)
		{
			int count = Math.Min(meshes.Length, this.meshes.Length);
			Array.Copy(this.meshes, meshes, count);
			return count;
		}

		public void SetMeshes(Mesh[] meshes)
		{
			this.meshes = (Mesh[])meshes.Clone();
		}

		public void SetMeshes(Mesh[] meshes, int size)
		{
			this.meshes = new Mesh[size];
			Array.Copy(meshes, this.meshes, size);
		}

		internal override Bounds LocalBounds()
		{
			ParticleSystem ps = GetComponent<ParticleSystem>();
			if (ps == null || ps.particleCount == 0)
			{
				return new Bounds(Vector3.zero, Vector3.zero);
			}
			ParticleSystem.Particle[] all = new ParticleSystem.Particle[ps.particleCount];
			int count = ps.GetParticles(all);
			bool world = ps.main.simulationSpace == ParticleSystemSimulationSpace.World;
			Vector3 first = world ? this.transform.InverseTransformPoint(all[0].position) : all[0].position;
			Bounds b = new Bounds(first, Vector3.one * all[0].startSize);
			for (int i = 1; i < count; i++)
			{
				Vector3 p = world ? this.transform.InverseTransformPoint(all[i].position) : all[i].position;
				b.Encapsulate(new Bounds(p, Vector3.one * all[i].startSize));
			}
			return b;
		}
	}
}
