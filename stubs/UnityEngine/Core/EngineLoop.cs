// Stand-in for the Unity engine: the player loop. Not a Unity API; the start program and the tests drive it.
// EngineLoop.Start(assemblies) runs [RuntimeInitializeOnLoadMethod] methods around the first scene load;
// EngineLoop.Step() runs one frame (Time, Start, FixedUpdate, Update, coroutines, Invoke, LateUpdate,
// end of frame, destruction); EngineLoop.Reset() destroys everything and rewinds Time and scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
	public class RuntimeInitializeOnLoadMethodAttribute : Attribute
	{
		public RuntimeInitializeOnLoadMethodAttribute()
		{
			loadType = RuntimeInitializeLoadType.AfterSceneLoad;
		}

		public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType)
		{
			this.loadType = loadType;
		}

		public RuntimeInitializeLoadType loadType { get; private set; }
	}

	public enum RuntimeInitializeLoadType
	{
		AfterSceneLoad = 0,
		BeforeSceneLoad = 1,
		AfterAssembliesLoaded = 2,
		BeforeSplashScreen = 3,
		SubsystemRegistration = 4
	}

	public static class EngineLoop
	{
		private sealed class InvokeEntry
		{
			public MonoBehaviour target;
			public string method;
			public double due;
			public float repeat;
			public bool cancelled;
		}

		private sealed class DelayedDestroy
		{
			public Object target;
			public double due;
		}

		internal static int creatingAssets;
		private static readonly List<GameObject> gameObjects = new List<GameObject>();
		private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		private static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		private static readonly List<Object> pendingDestroy = new List<Object>();
		private static readonly List<DelayedDestroy> delayedDestroy = new List<DelayedDestroy>();
		private static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
		private static double timeD;
		private static double unscaledTimeD;
		private static double fixedTimeD;
		private static double fixedUnscaledTimeD;
		private static bool stepping;
		private static bool needsCompaction;

		/// <summary>Length of one frame in unscaled seconds (default 1/60 s).</summary>
		public static float FrameTime = 1f / 60f;

		/// <summary>When true, exceptions thrown by scripts' messages propagate instead of being logged.</summary>
		public static bool RethrowExceptions;

		/// <summary>Raised after all MonoBehaviour.Update calls of a frame (tweens and other per-frame stand-ins hook here).</summary>
		public static event Action OnUpdate;

		/// <summary>Raised after all LateUpdate calls of a frame.</summary>
		public static event Action OnLateUpdate;

		/// <summary>Raised after the FixedUpdate calls of each fixed step (physics stand-ins hook here).</summary>
		public static event Action OnFixedUpdate;

		/// <summary>Raised at the end of each frame, after WaitForEndOfFrame coroutines and before destruction.</summary>
		public static event Action OnEndOfFrame;

		/// <summary>Raised by Reset after every object is destroyed, so other stand-ins can clear their state.</summary>
		public static event Action OnReset;

		/// <summary>True while Step is running.</summary>
		public static bool IsStepping
		{
			get
			{
				return stepping;
			}
		}

		// ---- start ----

		public static void Start(params Assembly[] assemblies)
		{
			List<MethodInfo>[] groups = new List<MethodInfo>[5];
			for (int i = 0; i < groups.Length; i++)
			{
				groups[i] = new List<MethodInfo>();
			}
			foreach (Assembly assembly in assemblies ?? new Assembly[0])
			{
				Type[] types;
				try
				{
					types = assembly.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types.Where(t => t != null).ToArray();
				}
				foreach (Type type in types)
				{
					foreach (MethodInfo m in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						RuntimeInitializeOnLoadMethodAttribute a = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
						if (a != null && m.GetParameters().Length == 0 && !m.ContainsGenericParameters)
						{
							groups[(int)a.loadType].Add(m);
						}
					}
				}
			}
			RunInitializers(groups[(int)RuntimeInitializeLoadType.SubsystemRegistration]);
			RunInitializers(groups[(int)RuntimeInitializeLoadType.AfterAssembliesLoaded]);
			RunInitializers(groups[(int)RuntimeInitializeLoadType.BeforeSplashScreen]);
			RunInitializers(groups[(int)RuntimeInitializeLoadType.BeforeSceneLoad]);
			SceneManager.LoadFirstScene();
			RunInitializers(groups[(int)RuntimeInitializeLoadType.AfterSceneLoad]);
		}

		private static void RunInitializers(List<MethodInfo> methods)
		{
			foreach (MethodInfo m in methods)
			{
				Messages.Call(null, m);
			}
		}

		// ---- stepping ----

		public static void Step()
		{
			if (stepping)
			{
				throw new InvalidOperationException("EngineLoop.Step was called from inside a frame.");
			}
			stepping = true;
			try
			{
				RunFrame();
			}
			finally
			{
				stepping = false;
				Time.inFixedStep = false;
			}
		}

		public static void Step(int frames)
		{
			for (int i = 0; i < frames; i++)
			{
				Step();
			}
		}

		/// <summary>Steps until done() is true (checked before each frame); false if maxFrames passed first.</summary>
		public static bool StepUntil(Func<bool> done, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (done())
				{
					return true;
				}
				Step();
			}
			return done();
		}

		private static void RunFrame()
		{
			// Each frame here lasts a fixed time: 1/captureFramerate when that is set, otherwise
			// FrameTime, which is 1/60 s unless changed. Unity instead measures unscaledDeltaTime
			// as the real time elapsed between frames. For example, with captureFramerate 30 every
			// frame advances 1/30 s, and timeScale 0.5 makes deltaTime 1/60 s.
			float unscaled = Time.captureFramerate > 0 ? 1f / Time.captureFramerate : FrameTime;
			float scaled = Math.Min(unscaled, Time.maximumDeltaTime) * Time.timeScale;
			Time.frameCountValue++;
			Time.unscaledDeltaTimeValue = unscaled;
			Time.deltaTimeValue = scaled;
			unscaledTimeD += unscaled;
			timeD += scaled;
			Time.unscaledTimeValue = (float)unscaledTimeD;
			Time.timeValue = (float)timeD;
			// realtimeSinceStartup only advances by the simulated unscaled frame time, so it
			// stands still between Step calls. In Unity it reads the system clock and keeps moving
			// regardless of frames.
			Time.realtimeValue = (float)unscaledTimeD;

			PumpOperations();
			RunStarts();

			double fixedDelta = Time.fixedDeltaTime;
			while (fixedTimeD + fixedDelta <= timeD + 1e-9)
			{
				fixedTimeD += fixedDelta;
				fixedUnscaledTimeD += Time.fixedUnscaledDeltaTime;
				Time.fixedTimeValue = (float)fixedTimeD;
				Time.fixedUnscaledTimeValue = (float)fixedUnscaledTimeD;
				Time.inFixedStep = true;
				try
				{
					foreach (MonoBehaviour mb in behaviours.ToArray())
					{
						if (mb.started && mb.enableCalled && !mb.isDestroyed)
						{
							Messages.Call(mb, Messages.Of(mb.GetType()).FixedUpdate);
						}
					}
					Raise(OnFixedUpdate);
					ResumeCoroutines(WaitKind.FixedUpdate);
				}
				finally
				{
					Time.inFixedStep = false;
				}
			}

			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb.started && mb.enableCalled && !mb.isDestroyed)
				{
					Messages.Call(mb, Messages.Of(mb.GetType()).Update);
				}
			}
			Raise(OnUpdate);
			ResumeCoroutines(WaitKind.NextFrame);
			RunInvokes();
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb.started && mb.enableCalled && !mb.isDestroyed)
				{
					Messages.Call(mb, Messages.Of(mb.GetType()).LateUpdate);
				}
			}
			Raise(OnLateUpdate);
			ResumeCoroutines(WaitKind.EndOfFrame);
			Raise(OnEndOfFrame);
			RunDelayedDestroys();
			FlushDestroyed();
			SceneManager.RunPendingLoads();
		}

		private static void Raise(Action a)
		{
			if (a == null)
			{
				return;
			}
			foreach (Action h in a.GetInvocationList())
			{
				try
				{
					h();
				}
				catch (Exception e)
				{
					if (RethrowExceptions)
					{
						throw;
					}
					Debug.LogException(e);
				}
			}
		}

		private static void RunStarts()
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (!mb.started && mb.enableCalled && !mb.isDestroyed)
				{
					mb.started = true;
					object result = Messages.Call(mb, Messages.Of(mb.GetType()).Start);
					IEnumerator routine = result as IEnumerator;
					if (routine != null && !mb.isDestroyed && mb.gameObject.activeInHierarchy)
					{
						StartCoroutine(mb, routine, "Start");
					}
				}
			}
		}

		// ---- objects ----

		internal static void RegisterGameObject(GameObject go)
		{
			gameObjects.Add(go);
			go.sceneData?.roots.Add(go);
		}

		internal static List<GameObject> LiveGameObjects()
		{
			if (needsCompaction)
			{
				Compact();
			}
			return gameObjects;
		}

		private static void Compact()
		{
			needsCompaction = false;
			gameObjects.RemoveAll(g => g.isDestroyed);
			behaviours.RemoveAll(b => b.isDestroyed);
		}

		internal static List<Object> FindSceneObjects(Type type, bool includeInactive)
		{
			List<Object> result = new List<Object>();
			if (type == typeof(GameObject))
			{
				foreach (GameObject g in LiveGameObjects())
				{
					if (!g.isDestroyed && (includeInactive || g.activeInHierarchy))
					{
						result.Add(g);
					}
				}
				return result;
			}
			if (typeof(Component).IsAssignableFrom(type) || type.IsInterface)
			{
				foreach (GameObject g in LiveGameObjects())
				{
					if (g.isDestroyed || !includeInactive && !g.activeInHierarchy)
					{
						continue;
					}
					foreach (Component c in g.components)
					{
						if (!c.isDestroyed && type.IsInstanceOfType(c))
						{
							result.Add(c);
						}
					}
				}
				if (type.IsInterface || type != typeof(Object))
				{
					return result;
				}
			}
			foreach (Object o in Object.AllLiveObjects())
			{
				if (type.IsInstanceOfType(o) && !(o is GameObject) && !(o is Component))
				{
					result.Add(o);
				}
			}
			return result;
		}

		internal static void OnComponentAdded(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			GameObject go = c.gameObject;
			if (mb == null || go.isAsset)
			{
				return;
			}
			behaviours.Add(mb);
			if (go.activeInHierarchy)
			{
				AwakeAndEnable(mb);
			}
		}

		// A fresh clone enters the scene: registered, its MonoBehaviours join the loop.
		internal static void Materialize(GameObject root, SceneData scene)
		{
			SceneData target = scene ?? SceneManager.ActiveSceneData;
			foreach (GameObject g in root.SelfAndDescendants(true))
			{
				g.isAsset = false;
				g.sceneData = target;
				gameObjects.Add(g);
				foreach (Component c in g.components)
				{
					if (c is MonoBehaviour mb)
					{
						behaviours.Add(mb);
					}
				}
			}
			target?.roots.Add(root);
		}

		private static void AwakeAndEnable(MonoBehaviour mb)
		{
			if (!mb.awoken)
			{
				mb.awoken = true;
				Messages.Call(mb, Messages.Of(mb.GetType()).Awake);
			}
			if (mb.enabled && !mb.enableCalled && !mb.isDestroyed && mb.gameObject.activeInHierarchy)
			{
				mb.enableCalled = true;
				Messages.Call(mb, Messages.Of(mb.GetType()).OnEnable);
			}
		}

		private static void Disable(MonoBehaviour mb)
		{
			if (mb.enableCalled)
			{
				mb.enableCalled = false;
				Messages.Call(mb, Messages.Of(mb.GetType()).OnDisable);
			}
		}

		// Awake / OnEnable for every script under root that is now active in the hierarchy.
		internal static void Activate(GameObject root)
		{
			foreach (GameObject g in root.SelfAndDescendants(false).ToArray())
			{
				if (g.isAsset)
				{
					return;
				}
				foreach (Component c in g.components.ToArray())
				{
					if (!g.activeInHierarchy || g.isDestroyed)
					{
						break;
					}
					if (c is MonoBehaviour mb && !mb.isDestroyed)
					{
						AwakeAndEnable(mb);
					}
				}
			}
		}

		internal static void OnHierarchyActiveChanged(GameObject go, bool nowActive)
		{
			if (go.isAsset || go.isDestroyed)
			{
				return;
			}
			if (nowActive)
			{
				Activate(go);
				return;
			}
			foreach (GameObject g in go.SelfAndDescendants(true).ToArray())
			{
				foreach (Component c in g.components.ToArray())
				{
					if (c is MonoBehaviour mb)
					{
						Disable(mb);
						StopCoroutinesOf(mb);
					}
				}
			}
		}

		internal static void OnBehaviourEnabledChanged(Behaviour b, bool value)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || mb.isDestroyed || mb.gameObject == null || mb.gameObject.isAsset)
			{
				return;
			}
			if (value)
			{
				if (mb.gameObject.activeInHierarchy)
				{
					AwakeAndEnable(mb);
				}
			}
			else
			{
				Disable(mb);
			}
		}

		// ---- destruction ----

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			if (delay > 0f)
			{
				delayedDestroy.Add(new DelayedDestroy { target = obj, due = timeD + delay });
				return;
			}
			if (!obj.destroyPending)
			{
				obj.destroyPending = true;
				pendingDestroy.Add(obj);
			}
		}

		private static void RunDelayedDestroys()
		{
			for (int i = 0; i < delayedDestroy.Count; i++)
			{
				DelayedDestroy d = delayedDestroy[i];
				if (d.due <= timeD + 1e-9)
				{
					delayedDestroy.RemoveAt(i);
					i--;
					if (d.target)
					{
						ScheduleDestroy(d.target, 0f);
					}
				}
			}
		}

		/// <summary>Destroys now the objects that Destroy() marked this frame (Step does this at the end of each frame).</summary>
		public static void FlushDestroyed()
		{
			int guard = 0;
			while (pendingDestroy.Count > 0 && guard++ < 100)
			{
				Object[] batch = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object o in batch)
				{
					if (!o.isDestroyed)
					{
						DestroyNow(o);
					}
				}
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.isDestroyed)
			{
				return;
			}
			GameObject go = obj as GameObject;
			if (go != null)
			{
				DestroyGameObject(go);
				return;
			}
			Component c = obj as Component;
			if (c != null)
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null)
				{
					Disable(mb);
					if (mb.awoken)
					{
						Messages.Call(mb, Messages.Of(mb.GetType()).OnDestroy);
					}
					StopCoroutinesOf(mb);
				}
				c.isDestroyed = true;
				if (c.gameObject != null)
				{
					c.gameObject.components.Remove(c);
				}
				needsCompaction = true;
				return;
			}
			ScriptableObject so = obj as ScriptableObject;
			if (so != null)
			{
				if (so.enableCalled)
				{
					so.enableCalled = false;
					Messages.Call(so, Messages.Of(so.GetType()).OnDisable);
				}
				if (so.awoken)
				{
					Messages.Call(so, Messages.Of(so.GetType()).OnDestroy);
				}
			}
			obj.isDestroyed = true;
		}

		private static void DestroyGameObject(GameObject go)
		{
			GameObject[] all = go.SelfAndDescendants(true).ToArray();
			bool live = !go.isAsset;
			if (live)
			{
				foreach (GameObject g in all)
				{
					foreach (Component c in g.components.ToArray())
					{
						if (c is MonoBehaviour mb)
						{
							Disable(mb);
						}
					}
				}
				foreach (GameObject g in all)
				{
					foreach (Component c in g.components.ToArray())
					{
						if (c is MonoBehaviour mb && mb.awoken && !mb.isDestroyed)
						{
							Messages.Call(mb, Messages.Of(mb.GetType()).OnDestroy);
						}
					}
				}
			}
			Transform t = go.transform;
			if (t.parentRef != null)
			{
				t.parentRef.children.Remove(t);
				t.parentRef = null;
			}
			go.sceneData?.roots.Remove(go);
			foreach (GameObject g in all)
			{
				foreach (Component c in g.components)
				{
					if (c is MonoBehaviour mb)
					{
						StopCoroutinesOf(mb);
					}
					c.isDestroyed = true;
				}
				g.isDestroyed = true;
			}
			needsCompaction = true;
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine c = new Coroutine(owner, routine, methodName);
			owner.coroutines.Add(c);
			coroutines.Add(c);
			c.Advance();
			// As in Unity, a routine that ends without yielding gives no coroutine.
			return c.done ? null : c;
		}

		private static void StopCoroutinesOf(MonoBehaviour mb)
		{
			foreach (Coroutine c in mb.coroutines.ToArray())
			{
				c.Stop();
			}
		}

		private static void ResumeCoroutines(WaitKind phase)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.ReadyIn(phase))
				{
					c.Advance();
				}
			}
			coroutines.RemoveAll(c => c.done);
		}

		// ---- Invoke ----

		internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat)
		{
			invokes.Add(new InvokeEntry { target = target, method = method, due = timeD + Math.Max(0f, time), repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour target, string method)
		{
			foreach (InvokeEntry e in invokes)
			{
				if (e.target == target && (method == null || e.method == method))
				{
					e.cancelled = true;
				}
			}
			invokes.RemoveAll(e => e.cancelled);
		}

		internal static bool IsInvoking(MonoBehaviour target, string method)
		{
			return invokes.Any(e => !e.cancelled && ReferenceEquals(e.target, target) && (method == null || e.method == method));
		}

		private static void RunInvokes()
		{
			foreach (InvokeEntry e in invokes.ToArray())
			{
				if (e.cancelled)
				{
					continue;
				}
				if (e.target.isDestroyed)
				{
					e.cancelled = true;
					continue;
				}
				if (e.due > timeD + 1e-9)
				{
					continue;
				}
				if (e.repeat > 0f)
				{
					e.due += e.repeat;
				}
				else
				{
					e.cancelled = true;
				}
				Messages.CallByName(e.target, e.method);
			}
			invokes.RemoveAll(e => e.cancelled);
		}

		// ---- async operations ----

		internal static void ScheduleOperation(AsyncOperation op)
		{
			if (!operations.Contains(op))
			{
				operations.Add(op);
			}
		}

		private static void PumpOperations()
		{
			foreach (AsyncOperation op in operations.ToArray())
			{
				bool finished;
				try
				{
					finished = op.TryFinish();
				}
				catch (Exception e)
				{
					if (RethrowExceptions)
					{
						throw;
					}
					Debug.LogException(e);
					finished = true;
				}
				if (finished)
				{
					operations.Remove(op);
				}
			}
		}

		// ---- application messages ----

		internal static void SendApplicationQuit()
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (!mb.isDestroyed && mb.awoken)
				{
					Messages.Call(mb, Messages.Of(mb.GetType()).OnApplicationQuit);
				}
			}
		}

		/// <summary>Sends OnApplicationPause(paused) to every active script, as when the player is sent to the background.</summary>
		public static void SendApplicationPause(bool paused)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (!mb.isDestroyed && mb.enableCalled)
				{
					Messages.Call(mb, Messages.Of(mb.GetType()).OnApplicationPause, paused);
				}
			}
		}

		/// <summary>Sends OnApplicationFocus(focused) to every active script and raises Application.focusChanged.</summary>
		public static void SendApplicationFocus(bool focused)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (!mb.isDestroyed && mb.enableCalled)
				{
					Messages.Call(mb, Messages.Of(mb.GetType()).OnApplicationFocus, focused);
				}
			}
			Application.RaiseFocus(focused);
		}

		// ---- reset ----

		/// <summary>Destroys every object (OnDisable/OnDestroy run), drops coroutines, invokes and caches, rewinds Time and scenes.</summary>
		public static void Reset()
		{
			if (stepping)
			{
				throw new InvalidOperationException("EngineLoop.Reset was called from inside a frame.");
			}
			foreach (GameObject g in gameObjects.ToArray())
			{
				if (!g.isDestroyed && g.transform.parentRef == null)
				{
					DestroyNow(g);
				}
			}
			foreach (GameObject g in gameObjects.ToArray())
			{
				if (!g.isDestroyed)
				{
					DestroyNow(g);
				}
			}
			FlushDestroyed();
			gameObjects.Clear();
			behaviours.Clear();
			foreach (Coroutine c in coroutines.ToArray())
			{
				c.Stop();
			}
			coroutines.Clear();
			invokes.Clear();
			pendingDestroy.Clear();
			delayedDestroy.Clear();
			operations.Clear();
			timeD = 0;
			unscaledTimeD = 0;
			fixedTimeD = 0;
			fixedUnscaledTimeD = 0;
			needsCompaction = false;
			Time.ResetAll();
			Application.ResetQuit();
			Resources.ResetCache();
			AssetBundle.ResetAll();
			SceneManager.ResetAll();
			Raise(OnReset);
		}
	}
}
