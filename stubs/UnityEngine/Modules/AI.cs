// Stand-in for the Unity engine: navigation without baked data (every point counts as walkable): paths are straight lines, and an agent walks straight to its destination at its speed on the player loop.
using System;
using System.Collections.Generic;

namespace UnityEngine.AI
{
	public enum NavMeshPathStatus
	{
		PathComplete,
		PathPartial,
		PathInvalid
	}

	public enum ObstacleAvoidanceType
	{
		NoObstacleAvoidance,
		LowQualityObstacleAvoidance,
		MedQualityObstacleAvoidance,
		GoodQualityObstacleAvoidance,
		HighQualityObstacleAvoidance
	}

	public enum NavMeshObstacleShape
	{
		Capsule,
		Box
	}

	public enum OffMeshLinkType
	{
		LinkTypeManual,
		LinkTypeDropDown,
		LinkTypeJumpAcross
	}

	public struct NavMeshHit
	{
		public Vector3 position { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public int mask { get; set; }
		public bool hit { get; set; }
	}

	public struct OffMeshLinkData
	{
		public bool valid { get; internal set; }
		public bool activated { get; internal set; }
		public OffMeshLinkType linkType { get; internal set; }
		public Vector3 startPos { get; internal set; }
		public Vector3 endPos { get; internal set; }
	}

	public sealed class NavMeshPath
	{
		internal Vector3[] points = new Vector3[0];

		public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;

		public Vector3[] corners
		{
			get { return (Vector3[])points.Clone(); }
		}

		public int GetCornersNonAlloc(Vector3[] results)
		{
			int count = Math.Min(results.Length, points.Length);
			Array.Copy(points, results, count);
			return count;
		}

		public void ClearCorners()
		{
			points = new Vector3[0];
			status = NavMeshPathStatus.PathInvalid;
		}

		internal float Length
		{
			get
			{
				float length = 0f;
				for (int i = 1; i < points.Length; i++)
				{
					length += (points[i] - points[i - 1]).magnitude;
				}
				return length;
			}
		}
	}

	public static class NavMesh
	{
		public const int AllAreas = -1;

		private static readonly List<string> areaNames = new List<string> { "Walkable", "Not Walkable", "Jump" };

		public static float avoidancePredictionTime { get; set; } = 2f;
		public static int pathfindingIterationsPerFrame { get; set; } = 100;

		/// There is no baked surface: the nearest walkable point is the point itself.
		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			hit = new NavMeshHit();
			if (areaMask == 0 || maxDistance < 0f)
			{
				return false;
			}
			hit.position = sourcePosition;
			hit.normal = Vector3.up;
			hit.distance = 0f;
			hit.mask = 1;
			hit.hit = true;
			return true;
		}

		public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
		{
			if (path == null)
			{
				throw new ArgumentNullException("path");
			}
			if (areaMask == 0)
			{
				path.ClearCorners();
				return false;
			}
			path.points = new[] { sourcePosition, targetPosition };
			path.status = NavMeshPathStatus.PathComplete;
			return true;
		}

		/// Nothing blocks a straight line without baked data.
		public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask)
		{
			hit = new NavMeshHit();
			hit.position = targetPosition;
			hit.normal = Vector3.up;
			hit.distance = (targetPosition - sourcePosition).magnitude;
			hit.mask = 1;
			return false;
		}

		/// <summary>
		/// Always false with an infinite distance, where Unity reports the nearest border of its
		/// baked surface; here no surface means no edge is ever found.
		/// </summary>
		public static bool FindClosestEdge(Vector3 sourcePosition, out NavMeshHit hit, int areaMask)
		{
			hit = new NavMeshHit();
			hit.position = sourcePosition;
			hit.distance = float.PositiveInfinity;
			return false;
		}

		public static int GetAreaFromName(string areaName)
		{
			return areaNames.IndexOf(areaName);
		}

		public static void RemoveAllNavMeshData()
		{
		}
	}

	/// <summary>
	/// Its settings are only stored: nothing in this stub carves the paths or makes an agent steer
	/// around the obstacle, where Unity's obstacle does one or the other.
	/// </summary>
	public sealed class NavMeshObstacle : Behaviour
	{
		public NavMeshObstacleShape shape { get; set; } = NavMeshObstacleShape.Box;
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public Vector3 velocity { get; set; }
		public bool carving { get; set; }
		public bool carveOnlyStationary { get; set; } = true;
		public float carvingMoveThreshold { get; set; } = 0.1f;
		public float carvingTimeToStationary { get; set; } = 0.5f;
	}

	public sealed class NavMeshAgent : Behaviour
	{
		private static readonly List<WeakReference<NavMeshAgent>> agents = new List<WeakReference<NavMeshAgent>>();
		private static bool hooked;

		private NavMeshPath currentPath = new NavMeshPath();
		private Vector3 target;
		private bool hasTarget;
		private Vector3 currentVelocity;
		private Vector3? simulatedPosition;

		public NavMeshAgent()
		{
			lock (agents)
			{
				agents.Add(new WeakReference<NavMeshAgent>(this));
				if (!hooked)
				{
					hooked = true;
					EngineLoop.OnUpdate += UpdateAll;
				}
			}
		}

		public float speed { get; set; } = 3.5f;
		public float angularSpeed { get; set; } = 120f;
		public float acceleration { get; set; } = 8f;
		public float stoppingDistance { get; set; }
		public bool autoBraking { get; set; } = true;
		public bool autoRepath { get; set; } = true;
		public bool autoTraverseOffMeshLink { get; set; } = true;
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public float baseOffset { get; set; }
		public bool updatePosition { get; set; } = true;
		public bool updateRotation { get; set; } = true;
		public bool updateUpAxis { get; set; } = true;
		public bool isStopped { get; set; }
		public int areaMask { get; set; } = NavMesh.AllAreas;
		public int agentTypeID { get; set; }
		public int avoidancePriority { get; set; } = 50;
		public ObstacleAvoidanceType obstacleAvoidanceType { get; set; } = ObstacleAvoidanceType.HighQualityObstacleAvoidance;

		public Vector3 destination
		{
			get { return hasTarget ? target : Position; }
			set { SetDestination(value); }
		}

		private Vector3 Position
		{
			get { return simulatedPosition ?? this.transform.position; }
		}

		public Vector3 nextPosition
		{
			get { return Position; }
			set { simulatedPosition = updatePosition ? (Vector3?)null : value; }
		}

		public Vector3 velocity
		{
			get { return currentVelocity; }
			set { currentVelocity = value; }
		}

		public Vector3 desiredVelocity
		{
			get
			{
				if (!hasTarget || isStopped)
				{
					return Vector3.zero;
				}
				Vector3 d = target - Position;
				return d.magnitude > 1e-5f ? d.normalized * speed : Vector3.zero;
			}
		}

		public Vector3 steeringTarget
		{
			get { return hasTarget ? target : Position; }
		}

		/// Straight-line distance left to the destination (Infinity without a path, as Unity answers).
		public float remainingDistance
		{
			get { return hasTarget ? (target - Position).magnitude : float.PositiveInfinity; }
		}

		public bool hasPath
		{
			get { return hasTarget; }
		}

		/// <summary>
		/// Always false because SetDestination builds the path at once, where Unity may spread path
		/// finding over several frames and reports true meanwhile.
		/// </summary>
		public bool pathPending
		{
			get { return false; }
		}

		public bool isPathStale
		{
			get { return false; }
		}

		public NavMeshPathStatus pathStatus
		{
			get { return currentPath.status; }
		}

		public bool isOnNavMesh
		{
			get { return isActiveAndEnabled; }
		}

		public bool isOnOffMeshLink
		{
			get { return false; }
		}

		public OffMeshLinkData currentOffMeshLinkData
		{
			get { return new OffMeshLinkData(); }
		}

		public OffMeshLinkData nextOffMeshLinkData
		{
			get { return new OffMeshLinkData(); }
		}

		public NavMeshPath path
		{
			get
			{
				NavMeshPath copy = new NavMeshPath();
				copy.points = hasTarget ? new[] { Position, target } : new Vector3[0];
				copy.status = currentPath.status;
				return copy;
			}
			set { SetPath(value); }
		}

		public bool SetDestination(Vector3 target)
		{
			if (!isActiveAndEnabled)
			{
				Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh.");
				return false;
			}
			this.target = target;
			hasTarget = true;
			NavMesh.CalculatePath(Position, target, areaMask, currentPath);
			return true;
		}

		public bool SetPath(NavMeshPath path)
		{
			if (path == null || path.points.Length == 0)
			{
				ResetPath();
				return false;
			}
			target = path.points[path.points.Length - 1];
			hasTarget = true;
			currentPath.points = (Vector3[])path.points.Clone();
			currentPath.status = path.status;
			return true;
		}

		public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
		{
			return NavMesh.CalculatePath(Position, targetPosition, areaMask, path);
		}

		public void ResetPath()
		{
			hasTarget = false;
			currentVelocity = Vector3.zero;
			currentPath.ClearCorners();
		}

		/// <summary>
		/// Takes any point and always returns true, where Unity returns false when the position is
		/// not near its baked surface.
		/// </summary>
		public bool Warp(Vector3 newPosition)
		{
			this.transform.position = newPosition;
			simulatedPosition = null;
			ResetPath();
			return true;
		}

		public void Move(Vector3 offset)
		{
			if (updatePosition)
			{
				this.transform.position += offset;
			}
			else
			{
				simulatedPosition = Position + offset;
			}
		}

		public void Stop()
		{
			isStopped = true;
		}

		public void Resume()
		{
			isStopped = false;
		}

		public void CompleteOffMeshLink()
		{
		}

		public void ActivateCurrentOffMeshLink(bool activated)
		{
		}

		public bool Raycast(Vector3 targetPosition, out NavMeshHit hit)
		{
			return NavMesh.Raycast(Position, targetPosition, out hit, areaMask);
		}

		public bool FindClosestEdge(out NavMeshHit hit)
		{
			return NavMesh.FindClosestEdge(Position, out hit, areaMask);
		}

		private static void UpdateAll()
		{
			List<NavMeshAgent> live = new List<NavMeshAgent>();
			lock (agents)
			{
				for (int i = agents.Count - 1; i >= 0; i--)
				{
					NavMeshAgent a;
					if (!agents[i].TryGetTarget(out a) || a.isDestroyed)
					{
						agents.RemoveAt(i);
						continue;
					}
					live.Add(a);
				}
			}
			foreach (NavMeshAgent a in live)
			{
				if (a.gameObject != null && !a.gameObject.isAsset && a.isActiveAndEnabled)
				{
					a.Tick(Time.deltaTime);
				}
			}
		}

		/// Walks straight toward the destination; it stops on it (or at stoppingDistance when braking).
		private void Tick(float dt)
		{
			if (!hasTarget || isStopped || dt <= 0f)
			{
				currentVelocity = Vector3.zero;
				return;
			}
			Vector3 position = Position;
			Vector3 toTarget = target - position;
			float distance = toTarget.magnitude;
			if (distance <= 1e-5f)
			{
				currentVelocity = Vector3.zero;
				return;
			}
			// Velocity jumps straight to speed and the rotation below snaps to the heading:
			// acceleration, angularSpeed, avoidancePriority and obstacleAvoidanceType are never
			// read here, unlike Unity's agent, and agents pass through one another.
			float step = Math.Min(speed * dt, distance);
			Vector3 direction = toTarget / distance;
			Vector3 next = position + direction * step;
			currentVelocity = direction * (step / dt);
			if (updatePosition)
			{
				this.transform.position = next;
				simulatedPosition = null;
			}
			else
			{
				simulatedPosition = next;
			}
			if (updateRotation)
			{
				Vector3 flat = new Vector3(direction.x, 0f, direction.z);
				if (flat.sqrMagnitude > 1e-8f)
				{
					this.transform.rotation = Quaternion.LookRotation(flat, Vector3.up);
				}
			}
		}
	}
}
