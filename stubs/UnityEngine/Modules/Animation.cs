// Stand-in for the Unity engine: Animator and Animation keep their parameters and states and let state time run with the game clock (a state lasts its clip's length, 1 s without one, a layer starts in the controller's default state, and one that does not loop goes back to it at its end); a trigger that a controller's transition names starts its state, and the events of a playing state's clip are sent to the animator's object as its time passes them; no pose is applied.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public enum AnimatorUpdateMode
	{
		Normal = 0,
		AnimatePhysics = 1,
		UnscaledTime = 2
	}

	public enum AnimatorCullingMode
	{
		AlwaysAnimate = 0,
		CullUpdateTransforms = 1,
		CullCompletely = 2
	}

	public enum AnimatorControllerParameterType
	{
		Float = 1,
		Int = 3,
		Bool = 4,
		Trigger = 9
	}

	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4
	}

	public enum QueueMode
	{
		CompleteOthers = 0,
		PlayNow = 2
	}

	public enum AnimationBlendMode
	{
		Blend,
		Additive
	}

	public enum AnimatorRecorderMode
	{
		Offline,
		Playback,
		Record
	}

	public class AnimatorControllerParameter
	{
		public string name { get; set; } = string.Empty;
		public AnimatorControllerParameterType type { get; set; }
		public float defaultFloat { get; set; }
		public int defaultInt { get; set; }
		public bool defaultBool { get; set; }

		public int nameHash
		{
			get { return Animator.StringToHash(name); }
		}
	}

	public struct AnimatorStateInfo
	{
		internal int fullHash;
		internal int shortHash;
		internal int tag;
		internal float stateLength;
		internal float time;
		internal float stateSpeed;
		internal bool looping;

		public int fullPathHash
		{
			get { return fullHash; }
		}

		public int shortNameHash
		{
			get { return shortHash; }
		}

		public int nameHash
		{
			get { return fullHash; }
		}

		/// <summary>
		/// Always 0 because no state here carries a tag, where Unity gives the hash of the tag set
		/// on the state in the controller.
		/// </summary>
		public int tagHash
		{
			get { return tag; }
		}

		public float length
		{
			get { return stateLength; }
		}

		public float normalizedTime
		{
			get { return time; }
		}

		public float speed
		{
			get { return stateSpeed; }
		}

		/// <summary>
		/// Always 1, where Unity reports the value of the state's multiplier parameter.
		/// </summary>
		public float speedMultiplier
		{
			get { return 1f; }
		}

		public bool loop
		{
			get { return looping; }
		}

		public bool IsName(string name)
		{
			int hash = Animator.StringToHash(name);
			return hash != 0 && (hash == fullHash || hash == shortHash);
		}

		public bool IsTag(string tag)
		{
			return Animator.StringToHash(tag) == this.tag;
		}
	}

	public struct AnimatorTransitionInfo
	{
		internal int hash;
		internal float time;
		internal float length;

		public int fullPathHash
		{
			get { return hash; }
		}

		public int nameHash
		{
			get { return hash; }
		}

		public float normalizedTime
		{
			get { return time; }
		}

		public float duration
		{
			get { return length; }
		}

		public bool IsName(string name)
		{
			return Animator.StringToHash(name) == hash;
		}
	}

	public struct AnimatorClipInfo
	{
		internal AnimationClip clipValue;
		internal float weightValue;

		public AnimationClip clip
		{
			get { return clipValue; }
		}

		public float weight
		{
			get { return weightValue; }
		}
	}

	public class Motion : Object
	{
		public virtual float averageDuration
		{
			get { return 0f; }
		}

		public bool isLooping { get; set; }
		public bool legacy { get; set; }
	}

	public sealed class AnimationEvent
	{
		public string functionName { get; set; } = string.Empty;
		public string stringParameter { get; set; } = string.Empty;
		public float floatParameter { get; set; }
		public int intParameter { get; set; }
		public Object objectReferenceParameter { get; set; }
		public SendMessageOptions messageOptions { get; set; }
		public float time { get; set; }
		public AnimationState animationState { get; internal set; }
		public AnimatorStateInfo animatorStateInfo { get; internal set; }
		public AnimatorClipInfo animatorClipInfo { get; internal set; }
		public bool isFiredByAnimator { get; internal set; }
		public bool isFiredByLegacy { get; internal set; }
	}

	public sealed class AnimationClip : Motion
	{
		private List<AnimationEvent> clipEvents = new List<AnimationEvent>();
		private Dictionary<string, AnimationCurve> curves = new Dictionary<string, AnimationCurve>();

		/// Seconds; asset data or a caller sets it (Unity reads it from the clip's curves).
		public float length { get; set; }
		public float frameRate { get; set; } = 60f;
		public WrapMode wrapMode { get; set; }
		public Bounds localBounds { get; set; }
		public bool humanMotion
		{
			get { return false; }
		}

		public bool empty
		{
			get { return curves.Count == 0 && length <= 0f; }
		}

		public override float averageDuration
		{
			get { return length; }
		}

		public AnimationEvent[] events
		{
			get { return clipEvents.ToArray(); }
			set
			{
				clipEvents.Clear();
				if (value != null)
				{
					clipEvents.AddRange(value);
				}
				clipEvents.Sort((a, b) => a.time.CompareTo(b.time));
			}
		}

		public void AddEvent(AnimationEvent evt)
		{
			clipEvents.Add(evt);
			clipEvents.Sort((a, b) => a.time.CompareTo(b.time));
		}

		/// Keeps the curve; its last key sets the clip's length when that is longer.
		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			string key = relativePath + "|" + (type != null ? type.FullName : string.Empty) + "|" + propertyName;
			if (curve == null)
			{
				curves.Remove(key);
				return;
			}
			curves[key] = curve;
			if (curve.length > 0)
			{
				length = Math.Max(length, curve[curve.length - 1].time);
			}
		}

		public void ClearCurves()
		{
			curves.Clear();
		}

		public void EnsureQuaternionContinuity()
		{
		}

		/// The stand-in has no bound curves to apply to the object's properties.
		public void SampleAnimation(GameObject go, float time)
		{
			if (go == null)
			{
				throw new ArgumentNullException("go");
			}
		}
	}

	public class RuntimeAnimatorController : Object
	{
		private AnimationClip[] clips = new AnimationClip[0];
		private List<AnimatorControllerParameter> declared = new List<AnimatorControllerParameter>();
		private Dictionary<int, string> triggerStates = new Dictionary<int, string>();

		public virtual AnimationClip[] animationClips
		{
			get { return (AnimationClip[])clips.Clone(); }
			set { clips = value != null ? (AnimationClip[])value.Clone() : new AnimationClip[0]; }
		}

		/// Layers the controller has (1 unless its data says more).
		public int layerCount { get; set; } = 1;

		/// The layers' entry state: a state whose clip does not loop goes back to it at the clip's end (without one, states stay).
		public string defaultState { get; set; }

		internal List<AnimatorControllerParameter> Parameters
		{
			get { return declared; }
		}

		/// What the controller asset declares; an Animator starts with these.
		public void AddParameter(string name, AnimatorControllerParameterType type)
		{
			AnimatorControllerParameter p = new AnimatorControllerParameter();
			p.name = name;
			p.type = type;
			declared.Add(p);
		}

		/// A transition from any state on a trigger: setting the trigger starts the state and uses the trigger up.
		public void AddTransition(string trigger, string stateName)
		{
			triggerStates[Animator.StringToHash(trigger)] = stateName;
		}

		internal string StateForTrigger(int hash)
		{
			string state;
			return triggerStates.TryGetValue(hash, out state) ? state : null;
		}

		/// <summary>
		/// A state is matched to a controller clip by name hash, so a state plays the clip whose
		/// name equals its short name; a Unity state names its own motion whatever that clip is
		/// called.
		/// </summary>
		internal AnimationClip FindClip(int hash)
		{
			foreach (AnimationClip clip in animationClips)
			{
				if (clip != null && (Animator.StringToHash(clip.name) == hash))
				{
					return clip;
				}
			}
			return null;
		}
	}

	public class AnimatorOverrideController : RuntimeAnimatorController
	{
		private Dictionary<AnimationClip, AnimationClip> overrides = new Dictionary<AnimationClip, AnimationClip>();

		public AnimatorOverrideController()
		{
		}

		public AnimatorOverrideController(RuntimeAnimatorController controller)
		{
			runtimeAnimatorController = controller;
		}

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		public int overridesCount
		{
			get { return runtimeAnimatorController != null ? runtimeAnimatorController.animationClips.Length : 0; }
		}

		public override AnimationClip[] animationClips
		{
			get
			{
				if (runtimeAnimatorController == null)
				{
					return new AnimationClip[0];
				}
				AnimationClip[] result = runtimeAnimatorController.animationClips;
				for (int i = 0; i < result.Length; i++)
				{
					AnimationClip replacement;
					if (result[i] != null && overrides.TryGetValue(result[i], out replacement) && replacement != null)
					{
						result[i] = replacement;
					}
				}
				return result;
			}
			set { throw new NotSupportedException("An override controller's clips come from its controller"); }
		}

		public AnimationClip this[string name]
		{
			get
			{
				AnimationClip original = FindOriginal(name);
				return original != null ? this[original] : null;
			}
			set
			{
				AnimationClip original = FindOriginal(name);
				if (original != null)
				{
					this[original] = value;
				}
			}
		}

		public AnimationClip this[AnimationClip clip]
		{
			get
			{
				AnimationClip replacement;
				return clip != null && overrides.TryGetValue(clip, out replacement) && replacement != null ? replacement : clip;
			}
			set
			{
				if (clip != null)
				{
					overrides[clip] = value;
				}
			}
		}

		private AnimationClip FindOriginal(string name)
		{
			if (runtimeAnimatorController == null)
			{
				return null;
			}
			foreach (AnimationClip clip in runtimeAnimatorController.animationClips)
			{
				if (clip != null && clip.name == name)
				{
					return clip;
				}
			}
			return null;
		}

		public void GetOverrides(List<KeyValuePair<AnimationClip, AnimationClip>> overrides)
		{
			overrides.Clear();
			if (runtimeAnimatorController == null)
			{
				return;
			}
			foreach (AnimationClip clip in runtimeAnimatorController.animationClips)
			{
				AnimationClip replacement;
				this.overrides.TryGetValue(clip, out replacement);
				overrides.Add(new KeyValuePair<AnimationClip, AnimationClip>(clip, replacement));
			}
		}

		public void ApplyOverrides(IList<KeyValuePair<AnimationClip, AnimationClip>> overrides)
		{
			foreach (KeyValuePair<AnimationClip, AnimationClip> pair in overrides)
			{
				this[pair.Key] = pair.Value;
			}
		}
	}

	public class Avatar : Object
	{
		public bool isValid
		{
			get { return true; }
		}

		public bool isHuman { get; set; }
	}

	/// Parameters live in dictionaries; each layer has a current state (and a next one during a cross-fade) whose time runs with the clock.
	public class Animator : Behaviour
	{
		private sealed class StateRun
		{
			public int fullHash;
			public int shortHash;
			public float length = 1f;
			public float start;
			// State time up to which the clip's events have been sent.
			public float eventsSent = -1f;
		}

		private sealed class Layer
		{
			public StateRun current;
			public StateRun next;
			public float transitionStart;
			public float transitionEnd;
			public float weight;
		}

		private readonly Dictionary<string, AnimatorControllerParameter> parameterInfo = new Dictionary<string, AnimatorControllerParameter>();
		private readonly Dictionary<int, string> parameterNames = new Dictionary<int, string>();
		private readonly Dictionary<int, float> floats = new Dictionary<int, float>();
		private readonly Dictionary<int, int> ints = new Dictionary<int, int>();
		private readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
		private readonly List<Layer> layers = new List<Layer>();
		private RuntimeAnimatorController controller;
		private float playbackSpeed = 1f;
		private float timeBase;
		private float clockBase;
		private bool clockStarted;
		private static readonly List<WeakReference<Animator>> withEvents = new List<WeakReference<Animator>>();
		private static bool hooked;

		public bool applyRootMotion { get; set; }
		public AnimatorUpdateMode updateMode { get; set; }
		public AnimatorCullingMode cullingMode { get; set; }
		public Avatar avatar { get; set; }
		public bool fireEvents { get; set; } = true;
		public bool keepAnimatorStateOnDisable { get; set; }
		public bool logWarnings { get; set; } = true;
		public bool stabilizeFeet { get; set; }
		public bool layersAffectMassCenter { get; set; }
		public float feetPivotActive { get; set; }
		public float playbackTime { get; set; } = -1f;
		public float recorderStartTime { get; set; } = -1f;
		public float recorderStopTime { get; set; } = -1f;
		public AnimatorRecorderMode recorderMode { get; private set; }

		public bool isHuman
		{
			get { return avatar != null && avatar.isHuman; }
		}

		public bool hasBoundPlayables
		{
			get { return controller != null; }
		}

		public bool isInitialized
		{
			get { return controller != null && this.gameObject != null && this.gameObject.activeInHierarchy; }
		}

		public bool isOptimizable
		{
			get { return false; }
		}

		/// <summary>
		/// This and the root-motion values below are fixed (false, zero, identity) since no clip is
		/// evaluated, where Unity derives them from the playing clips.
		/// </summary>
		public bool hasRootMotion
		{
			get { return false; }
		}

		public bool hasTransformHierarchy
		{
			get { return true; }
		}

		public float humanScale
		{
			get { return 1f; }
		}

		public Vector3 deltaPosition
		{
			get { return Vector3.zero; }
		}

		public Quaternion deltaRotation
		{
			get { return Quaternion.identity; }
		}

		public Vector3 velocity
		{
			get { return Vector3.zero; }
		}

		public Vector3 angularVelocity
		{
			get { return Vector3.zero; }
		}

		public Vector3 rootPosition
		{
			get { return this.transform.position; }
			set { this.transform.position = value; }
		}

		public Quaternion rootRotation
		{
			get { return this.transform.rotation; }
			set { this.transform.rotation = value; }
		}

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return controller; }
			set
			{
				controller = value;
				ResetStates();
				if (value != null)
				{
					foreach (AnimatorControllerParameter p in value.Parameters)
					{
						Declare(p.name, p.type);
					}
				}
			}
		}

		public float speed
		{
			get { return playbackSpeed; }
			set
			{
				timeBase = StateTime();
				clockBase = Clock();
				playbackSpeed = value;
			}
		}

		public int layerCount
		{
			get { return Math.Max(Math.Max(controller != null ? controller.layerCount : 1, layers.Count), 1); }
		}

		public int parameterCount
		{
			get { return parameterInfo.Count; }
		}

		public AnimatorControllerParameter[] parameters
		{
			get
			{
				AnimatorControllerParameter[] result = new AnimatorControllerParameter[parameterInfo.Count];
				parameterInfo.Values.CopyTo(result, 0);
				return result;
			}
		}

		public AnimatorControllerParameter GetParameter(int index)
		{
			AnimatorControllerParameter[] all = parameters;
			if (index < 0 || index >= all.Length)
			{
				throw new IndexOutOfRangeException("Index must be between 0 and " + all.Length);
			}
			return all[index];
		}

		/// CRC-32 of the name: stable, and the same for Play, IsName and parameters.
		public static int StringToHash(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return 0;
			}
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in Encoding.UTF8.GetBytes(name))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
				{
					crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
				}
			}
			return (int)(crc ^ 0xFFFFFFFFu);
		}

		// ---- clock ----

		private float Clock()
		{
			return updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledTime : Time.time;
		}

		private float StateTime()
		{
			if (!clockStarted)
			{
				clockStarted = true;
				clockBase = Clock();
				timeBase = 0f;
			}
			return timeBase + (Clock() - clockBase) * playbackSpeed;
		}

		/// Moves the animator's time forward by deltaTime (scaled by speed), as a manual update does.
		public void Update(float deltaTime)
		{
			// Starts the clock first so the added step is kept; the game clock keeps running as
			// well, and nothing is evaluated here, where Unity samples the controller at once.
			StateTime();
			timeBase += deltaTime * playbackSpeed;
		}

		public void Rebind()
		{
			ResetStates();
		}

		public void WriteDefaultValues()
		{
		}

		private void ResetStates()
		{
			layers.Clear();
		}

		// ---- parameters ----

		private void Declare(string name, AnimatorControllerParameterType type)
		{
			// An unknown name passes this check and is declared on first set, where Unity logs
			// that the parameter does not exist and stores nothing.
			if (string.IsNullOrEmpty(name) || parameterInfo.ContainsKey(name))
			{
				return;
			}
			AnimatorControllerParameter p = new AnimatorControllerParameter();
			p.name = name;
			p.type = type;
			parameterInfo[name] = p;
			parameterNames[StringToHash(name)] = name;
		}

		private void DeclareId(int id, AnimatorControllerParameterType type)
		{
			if (!parameterNames.ContainsKey(id))
			{
				AnimatorControllerParameter p = new AnimatorControllerParameter();
				p.name = "Parameter " + id;
				p.type = type;
				parameterInfo[p.name] = p;
				parameterNames[id] = p.name;
			}
		}

		public void SetFloat(string name, float value)
		{
			Declare(name, AnimatorControllerParameterType.Float);
			floats[StringToHash(name)] = value;
		}

		public void SetFloat(string name, float value, float dampTime, float deltaTime)
		{
			float current = GetFloat(name);
			// Moves deltaTime / dampTime of the way, capped at all of it: from 0 toward 10 with
			// dampTime 0.5 and deltaTime 0.1 it sets 2. Unity damps along a smoothing curve
			// instead, so the values differ.
			SetFloat(name, dampTime > 0f ? current + (value - current) * Math.Min(1f, deltaTime / dampTime) : value);
		}

		public void SetFloat(int id, float value)
		{
			DeclareId(id, AnimatorControllerParameterType.Float);
			floats[id] = value;
		}

		public void SetFloat(int id, float value, float dampTime, float deltaTime)
		{
			float current = GetFloat(id);
			SetFloat(id, dampTime > 0f ? current + (value - current) * Math.Min(1f, deltaTime / dampTime) : value);
		}

		public float GetFloat(string name)
		{
			return GetFloat(StringToHash(name));
		}

		public float GetFloat(int id)
		{
			float value;
			return floats.TryGetValue(id, out value) ? value : 0f;
		}

		public void SetInteger(string name, int value)
		{
			Declare(name, AnimatorControllerParameterType.Int);
			ints[StringToHash(name)] = value;
		}

		public void SetInteger(int id, int value)
		{
			DeclareId(id, AnimatorControllerParameterType.Int);
			ints[id] = value;
		}

		public int GetInteger(string name)
		{
			return GetInteger(StringToHash(name));
		}

		public int GetInteger(int id)
		{
			int value;
			return ints.TryGetValue(id, out value) ? value : 0;
		}

		public void SetBool(string name, bool value)
		{
			Declare(name, AnimatorControllerParameterType.Bool);
			bools[StringToHash(name)] = value;
		}

		public void SetBool(int id, bool value)
		{
			DeclareId(id, AnimatorControllerParameterType.Bool);
			bools[id] = value;
		}

		public bool GetBool(string name)
		{
			return GetBool(StringToHash(name));
		}

		public bool GetBool(int id)
		{
			bool value;
			return bools.TryGetValue(id, out value) && value;
		}

		/// A trigger stays set until ResetTrigger or a transition of the controller on it starts its state.
		public void SetTrigger(string name)
		{
			Declare(name, AnimatorControllerParameterType.Trigger);
			SetTrigger(StringToHash(name));
		}

		public void SetTrigger(int id)
		{
			DeclareId(id, AnimatorControllerParameterType.Trigger);
			bools[id] = true;
			string state = controller != null ? controller.StateForTrigger(id) : null;
			if (state != null)
			{
				bools[id] = false;
				Play(state, 0);
			}
		}

		public void ResetTrigger(string name)
		{
			bools[StringToHash(name)] = false;
		}

		public void ResetTrigger(int id)
		{
			bools[id] = false;
		}

		public bool IsParameterControlledByCurve(string name)
		{
			return false;
		}

		public bool IsParameterControlledByCurve(int id)
		{
			return false;
		}

		// ---- layers and states ----

		private Layer LayerAt(int index)
		{
			if (index < 0)
			{
				index = 0;
			}
			while (layers.Count <= index)
			{
				Layer layer = new Layer();
				layer.weight = layers.Count == 0 ? 1f : 0f;
				layer.current = controller != null && !string.IsNullOrEmpty(controller.defaultState) ? NewRun(controller.defaultState, 0, layers.Count) : new StateRun();
				layer.current.start = StateTime();
				layers.Add(layer);
			}
			Layer result = layers[index];
			if (result.next != null && StateTime() >= result.transitionEnd)
			{
				result.current = result.next;
				result.next = null;
			}
			if (result.next == null && controller != null && !string.IsNullOrEmpty(controller.defaultState) && result.current.shortHash != StringToHash(controller.defaultState))
			{
				AnimatorStateInfo state = Info(result.current);
				if (!state.looping && state.normalizedTime >= 1f)
				{
					SendEvents(result.current, result.current.length);
					StateRun entry = NewRun(controller.defaultState, 0, index);
					entry.start = result.current.start + result.current.length;
					result.current = entry;
				}
			}
			return result;
		}

		public string GetLayerName(int layerIndex)
		{
			// Names are made up from the index, where Unity returns the layer names set in the
			// controller, so GetLayerIndex only finds these made-up names.
			return layerIndex == 0 ? "Base Layer" : "Layer " + layerIndex;
		}

		public int GetLayerIndex(string layerName)
		{
			for (int i = 0; i < layerCount; i++)
			{
				if (GetLayerName(i) == layerName)
				{
					return i;
				}
			}
			return -1;
		}

		public float GetLayerWeight(int layerIndex)
		{
			return LayerAt(layerIndex).weight;
		}

		public void SetLayerWeight(int layerIndex, float weight)
		{
			LayerAt(layerIndex).weight = weight;
		}

		private StateRun NewRun(string stateName, int hash, int layerIndex)
		{
			StateRun run = new StateRun();
			if (!string.IsNullOrEmpty(stateName))
			{
				int dot = stateName.LastIndexOf('.');
				string shortName = dot >= 0 ? stateName.Substring(dot + 1) : stateName;
				run.shortHash = StringToHash(shortName);
				run.fullHash = dot >= 0 ? StringToHash(stateName) : StringToHash(GetLayerName(layerIndex) + "." + shortName);
			}
			else
			{
				run.shortHash = hash;
				run.fullHash = hash;
			}
			// A state the controller lacks is still played, lasting 1 s, where Unity warns that
			// the state could not be found and keeps the current one.
			AnimationClip clip = controller != null ? controller.FindClip(run.shortHash) : null;
			run.length = clip != null && clip.length > 0f ? clip.length : 1f;
			return run;
		}

		private void Start(StateRun run, int layer, float normalizedTime)
		{
			Layer l = LayerAt(layer);
			float now = StateTime();
			run.start = float.IsNegativeInfinity(normalizedTime) || float.IsNaN(normalizedTime) ? now : now - normalizedTime * run.length;
			l.current = run;
			l.next = null;
			WatchEvents(run);
		}

		// An animator whose state has a clip with events is looked at each frame to send them.
		private void WatchEvents(StateRun run)
		{
			AnimationClip clip = controller != null ? controller.FindClip(run.shortHash) : null;
			if (clip == null || clip.events.Length == 0)
			{
				return;
			}
			lock (withEvents)
			{
				withEvents.Add(new WeakReference<Animator>(this));
				if (!hooked)
				{
					hooked = true;
					EngineLoop.OnUpdate += SendAllEvents;
				}
			}
		}

		private static void SendAllEvents()
		{
			List<Animator> live = new List<Animator>();
			lock (withEvents)
			{
				withEvents.RemoveAll(w =>
				{
					Animator a;
					if (!w.TryGetTarget(out a) || a == null || live.Contains(a))
					{
						return true;
					}
					live.Add(a);
					return false;
				});
			}
			foreach (Animator a in live)
			{
				foreach (Layer l in a.layers.ToArray())
				{
					if (l.current != null)
					{
						a.SendEvents(l.current, a.StateTime() - l.current.start);
					}
				}
			}
		}

		// Sends the events of the state's clip whose time lies after what was sent and up to the state time;
		// a looping clip sends them again on each pass.
		private void SendEvents(StateRun run, float upTo)
		{
			AnimationClip clip = controller != null ? controller.FindClip(run.shortHash) : null;
			if (clip == null || !fireEvents || !isActiveAndEnabled)
			{
				run.eventsSent = upTo;
				return;
			}
			bool looping = clip.isLooping || clip.wrapMode == WrapMode.Loop;
			if (!looping)
			{
				upTo = Math.Min(upTo, run.length);
			}
			float from = run.eventsSent;
			run.eventsSent = upTo;
			for (float pass = looping ? (float)Math.Floor(Math.Max(from, 0f) / run.length) * run.length : 0f; pass <= upTo; pass += run.length)
			{
				foreach (AnimationEvent e in clip.events)
				{
					if (pass + e.time > from && pass + e.time <= upTo)
					{
						Send(e);
					}
				}
				if (!looping)
				{
					break;
				}
			}
		}

		// The event's function is called on the object's scripts with the parameter its signature takes.
		private void Send(AnimationEvent e)
		{
			object[] values = { e, e.floatParameter, e.intParameter, e.stringParameter, e.objectReferenceParameter };
			bool received = false;
			foreach (MonoBehaviour script in GetComponents<MonoBehaviour>())
			{
				foreach (object value in values)
				{
					if (Messages.SendTo(script, e.functionName, value))
					{
						received = true;
						break;
					}
				}
			}
			if (!received)
			{
				Debug.LogError("AnimationEvent '" + e.functionName + "' has no receiver! Are you missing a component?");
			}
		}

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			// A layer of -1 means layer 0 here, where Unity plays the state on the first layer
			// that has it.
			int index = Math.Max(0, layer);
			Start(NewRun(stateName, 0, index), index, normalizedTime);
		}

		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			int index = Math.Max(0, layer);
			Start(NewRun(null, stateNameHash, index), index, normalizedTime);
		}

		public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = float.NegativeInfinity)
		{
			int index = Math.Max(0, layer);
			StateRun run = NewRun(stateName, 0, index);
			Start(run, index, float.IsNegativeInfinity(fixedTime) ? fixedTime : fixedTime / run.length);
		}

		public void PlayInFixedTime(int stateNameHash, int layer = -1, float fixedTime = float.NegativeInfinity)
		{
			int index = Math.Max(0, layer);
			StateRun run = NewRun(null, stateNameHash, index);
			Start(run, index, float.IsNegativeInfinity(fixedTime) ? fixedTime : fixedTime / run.length);
		}

		private void Fade(StateRun run, float seconds, int layer, float normalizedTimeOffset)
		{
			Layer l = LayerAt(layer);
			float now = StateTime();
			run.start = float.IsNegativeInfinity(normalizedTimeOffset) ? now : now - normalizedTimeOffset * run.length;
			WatchEvents(run);
			if (l.current == null || seconds <= 0f)
			{
				l.current = run;
				l.next = null;
				return;
			}
			l.next = run;
			l.transitionStart = now;
			l.transitionEnd = now + seconds;
		}

		/// normalizedTransitionDuration is a fraction of the current state's length.
		public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity, float normalizedTransitionTime = 0f)
		{
			// normalizedTransitionTime is ignored, and the fade only delays the switch: the old
			// state stays current until the transition ends, with no blending of the two as in
			// Unity.
			int index = Math.Max(0, layer);
			Layer l = LayerAt(index);
			float currentLength = l.current != null ? l.current.length : 1f;
			Fade(NewRun(stateName, 0, index), normalizedTransitionDuration * currentLength, index, normalizedTimeOffset);
		}

		public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity, float normalizedTransitionTime = 0f)
		{
			int index = Math.Max(0, layer);
			Layer l = LayerAt(index);
			float currentLength = l.current != null ? l.current.length : 1f;
			Fade(NewRun(null, stateHashName, index), normalizedTransitionDuration * currentLength, index, normalizedTimeOffset);
		}

		public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f, float normalizedTransitionTime = 0f)
		{
			int index = Math.Max(0, layer);
			StateRun run = NewRun(stateName, 0, index);
			Fade(run, fixedTransitionDuration, index, fixedTimeOffset / run.length);
		}

		public void CrossFadeInFixedTime(int stateHashName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f, float normalizedTransitionTime = 0f)
		{
			int index = Math.Max(0, layer);
			StateRun run = NewRun(null, stateHashName, index);
			Fade(run, fixedTransitionDuration, index, fixedTimeOffset / run.length);
		}

		private AnimatorStateInfo Info(StateRun run)
		{
			AnimatorStateInfo info = new AnimatorStateInfo();
			if (run == null)
			{
				return info;
			}
			info.fullHash = run.fullHash;
			info.shortHash = run.shortHash;
			info.stateLength = run.length;
			info.stateSpeed = playbackSpeed;
			info.time = (StateTime() - run.start) / run.length;
			AnimationClip clip = controller != null ? controller.FindClip(run.shortHash) : null;
			info.looping = clip != null && (clip.isLooping || clip.wrapMode == WrapMode.Loop);
			return info;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return Info(LayerAt(layerIndex).current);
		}

		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
		{
			return Info(LayerAt(layerIndex).next);
		}

		public bool IsInTransition(int layerIndex)
		{
			return LayerAt(layerIndex).next != null;
		}

		public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex)
		{
			Layer l = LayerAt(layerIndex);
			AnimatorTransitionInfo info = new AnimatorTransitionInfo();
			if (l.next != null)
			{
				info.hash = l.next.fullHash;
				info.length = l.transitionEnd - l.transitionStart;
				info.time = info.length > 0f ? (StateTime() - l.transitionStart) / info.length : 1f;
			}
			return info;
		}

		private AnimatorClipInfo[] Clips(StateRun run, float weight)
		{
			AnimationClip clip = run != null && controller != null ? controller.FindClip(run.shortHash) : null;
			if (clip == null)
			{
				return new AnimatorClipInfo[0];
			}
			AnimatorClipInfo info = new AnimatorClipInfo();
			info.clipValue = clip;
			info.weightValue = weight;
			return new AnimatorClipInfo[] { info };
		}

		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
		{
			// The weight is 1 even during a cross-fade, where Unity splits it between the current
			// and next state.
			return Clips(LayerAt(layerIndex).current, 1f);
		}

		public void GetCurrentAnimatorClipInfo(int layerIndex, List<AnimatorClipInfo> clips)
		{
			clips.Clear();
			clips.AddRange(GetCurrentAnimatorClipInfo(layerIndex));
		}

		public AnimatorClipInfo[] GetNextAnimatorClipInfo(int layerIndex)
		{
			return Clips(LayerAt(layerIndex).next, 1f);
		}

		public int GetCurrentAnimatorClipInfoCount(int layerIndex)
		{
			return GetCurrentAnimatorClipInfo(layerIndex).Length;
		}

		public bool HasState(int layerIndex, int stateID)
		{
			// layerIndex is ignored, and true only when a controller clip's name hashes to
			// stateID, where Unity checks the states of that layer whatever clip they hold.
			return controller != null && controller.FindClip(stateID) != null;
		}

		public void StartPlayback()
		{
			recorderMode = AnimatorRecorderMode.Playback;
		}

		public void StopPlayback()
		{
			recorderMode = AnimatorRecorderMode.Offline;
		}

		public void StartRecording(int frameCount)
		{
			recorderMode = AnimatorRecorderMode.Record;
		}

		public void StopRecording()
		{
			recorderMode = AnimatorRecorderMode.Offline;
		}

		public Transform GetBoneTransform(HumanBodyBones humanBoneId)
		{
			// Always null, where Unity returns the bone's transform on a humanoid.
			return null;
		}
	}

	public enum HumanBodyBones
	{
		Hips = 0,
		LeftUpperLeg,
		RightUpperLeg,
		LeftLowerLeg,
		RightLowerLeg,
		LeftFoot,
		RightFoot,
		Spine,
		Chest,
		Neck,
		Head,
		LeftShoulder,
		RightShoulder,
		LeftUpperArm,
		RightUpperArm,
		LeftLowerArm,
		RightLowerArm,
		LeftHand,
		RightHand
	}

	public sealed class AnimationState
	{
		private readonly Animation owner;
		private float startClock;
		private float pausedTime;

		internal AnimationState(Animation owner, AnimationClip clip, string name)
		{
			this.owner = owner;
			this.clip = clip;
			this.name = name;
			wrapMode = clip != null ? clip.wrapMode : WrapMode.Default;
		}

		public AnimationClip clip { get; private set; }
		public string name { get; set; }
		public float speed { get; set; } = 1f;
		public float weight { get; set; } = 1f;
		public int layer { get; set; }
		public WrapMode wrapMode { get; set; }
		public AnimationBlendMode blendMode { get; set; }
		internal bool playing;

		public bool enabled
		{
			get { return playing; }
			set
			{
				if (value && !playing)
				{
					Begin(time);
				}
				else if (!value && playing)
				{
					pausedTime = time;
					playing = false;
				}
			}
		}

		public float length
		{
			get { return clip != null ? clip.length : 0f; }
		}

		internal void Begin(float from)
		{
			pausedTime = from;
			startClock = Time.time;
			playing = true;
		}

		public float time
		{
			get { return playing ? pausedTime + (Time.time - startClock) * speed : pausedTime; }
			set
			{
				pausedTime = value;
				startClock = Time.time;
			}
		}

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}

		/// Playing until the clip's end unless it loops (the owner's wrap mode applies when the state has none).
		internal bool Finished
		{
			get
			{
				WrapMode mode = wrapMode != WrapMode.Default ? wrapMode : owner.wrapMode;
				if (mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever)
				{
					return false;
				}
				return speed >= 0f ? time >= length : time <= 0f;
			}
		}

		internal void Stop()
		{
			playing = false;
			pausedTime = 0f;
		}
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		[NonSerialized]
		private readonly List<AnimationState> states = new List<AnimationState>();

		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }
		public bool animatePhysics { get; set; }
		public AnimationCullingType cullingType { get; set; }
		public Bounds localBounds { get; set; }

		public AnimationState this[string name]
		{
			get
			{
				EnsureDefault();
				return states.Find(s => s.name == name);
			}
		}

		private void EnsureDefault()
		{
			if (clip != null && states.Find(s => s.clip == clip) == null)
			{
				states.Add(new AnimationState(this, clip, clip.name));
			}
		}

		public bool isPlaying
		{
			get
			{
				EnsureDefault();
				foreach (AnimationState s in states)
				{
					if (Playing(s))
					{
						return true;
					}
				}
				return false;
			}
		}

		private static bool Playing(AnimationState s)
		{
			if (s.playing && s.Finished)
			{
				s.Stop();
			}
			return s.playing;
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = this[name];
			return s != null && Playing(s);
		}

		public bool Play()
		{
			return clip != null && Play(clip.name);
		}

		public bool Play(PlayMode mode)
		{
			// The mode is ignored: this plays the default clip with StopSameLayer.
			return Play();
		}

		public bool Play(string animation)
		{
			return Play(animation, PlayMode.StopSameLayer);
		}

		public bool Play(string animation, PlayMode mode)
		{
			AnimationState target = this[animation];
			if (target == null)
			{
				return false;
			}
			foreach (AnimationState s in states)
			{
				if (s != target && (mode == PlayMode.StopAll || s.layer == target.layer))
				{
					s.Stop();
				}
			}
			target.Begin(target.speed >= 0f ? 0f : target.length);
			return true;
		}

		public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer)
		{
			// fadeLength is ignored: other states stop and the new one starts at once, where Unity
			// fades their weights over fadeLength.
			Play(animation, mode);
		}

		public void Blend(string animation, float targetWeight = 1f, float fadeLength = 0.3f)
		{
			AnimationState s = this[animation];
			if (s != null)
			{
				// The weight is set at once rather than faded over fadeLength as in Unity.
				s.weight = targetWeight;
				if (!s.playing)
				{
					s.Begin(0f);
				}
			}
		}

		public AnimationState PlayQueued(string animation, QueueMode queue = QueueMode.CompleteOthers, PlayMode mode = PlayMode.StopSameLayer)
		{
			// Plays at once and ignores queue, where Unity starts a copy of the state only once
			// the others finish (with CompleteOthers) and returns that copy.
			Play(animation, mode);
			return this[animation];
		}

		public AnimationState CrossFadeQueued(string animation, float fadeLength = 0.3f, QueueMode queue = QueueMode.CompleteOthers, PlayMode mode = PlayMode.StopSameLayer)
		{
			return PlayQueued(animation, queue, mode);
		}

		public void Stop()
		{
			foreach (AnimationState s in states)
			{
				s.Stop();
			}
		}

		public void Stop(string name)
		{
			AnimationState s = this[name];
			if (s != null)
			{
				s.Stop();
			}
		}

		public void Rewind()
		{
			foreach (AnimationState s in states)
			{
				s.time = 0f;
			}
		}

		public void Rewind(string name)
		{
			AnimationState s = this[name];
			if (s != null)
			{
				s.time = 0f;
			}
		}

		public void Sample()
		{
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			RemoveClip(newName);
			states.Add(new AnimationState(this, clip, newName));
		}

		public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame, bool addLoopFrame = false)
		{
			// firstFrame, lastFrame and addLoopFrame are ignored, so the whole clip is added,
			// where Unity builds a clip of just those frames.
			AddClip(clip, newName);
		}

		public void RemoveClip(string clipName)
		{
			states.RemoveAll(s => s.name == clipName);
		}

		public void RemoveClip(AnimationClip clip)
		{
			states.RemoveAll(s => s.clip == clip);
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState s = this[name];
			return s != null ? s.clip : null;
		}

		public int GetClipCount()
		{
			EnsureDefault();
			return states.Count;
		}

		/// <summary>
		/// Does nothing, where Unity matches the playback of the animations on that layer.
		/// </summary>
		public void SyncLayer(int layer)
		{
		}

		public IEnumerator GetEnumerator()
		{
			EnsureDefault();
			return states.ToArray().GetEnumerator();
		}
	}

	public interface IAnimationClipSource
	{
		void GetAnimationClips(List<AnimationClip> results);
	}

	public enum AnimationCullingType
	{
		AlwaysAnimate,
		BasedOnRenderers
	}

}
