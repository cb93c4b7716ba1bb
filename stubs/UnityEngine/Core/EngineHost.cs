// Stand-in for the Unity engine's player loop (engine API, stand-in only): the host calls RunFrame to run one frame
// (Time moves, FixedUpdate with the physics step, Start, Update, Invoke, coroutines, LateUpdate, OnGUI, then
// destroys and scene loads at the end of the frame). Scenes have no files: the host registers a builder per
// scene name that makes the scene's objects, as the scene file would hold them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal object waitFor;
		internal float resumeAt;
		internal int resumeFrame;
		internal bool done;
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	/// <summary>
	/// Unity resumes a coroutine waiting on this after the next fixed step. In this stub, Ready has
	/// no check for it, so it resumes like a plain yield: in the Update-phase pass of the next
	/// frame, even in a frame with no fixed step.
	/// </summary>
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float until;
		public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
		public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
	}
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public static class EngineHost
	{
		public const string DontDestroyScene = "DontDestroyOnLoad";
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<(MonoBehaviour owner, string method, float at, float repeat)> invokes = new List<(MonoBehaviour, string, float, float)>();
		static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
		static readonly List<(string name, LoadSceneMode mode)> pendingLoads = new List<(string, LoadSceneMode)>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();
		static List<Component> deferred;
		static int deferDepth;
		static float fixedAccumulator;

		/// <summary>Every scene loaded, in order.</summary>
		public static readonly List<string> ScenesLoaded = new List<string>();
		/// <summary>Exceptions thrown by scripts' messages (the engine logs them and goes on).</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();
		internal static string ActiveScene = "";
		internal static readonly List<string> LoadedScenes = new List<string>();
		internal static string SceneForNewObjects = "";

		/// <summary>Registers what a scene of that name holds; LoadScene runs it.</summary>
		public static void RegisterScene(string name, Action build) { sceneBuilders[name] = build; }

		/// <summary>Makes the first scene now: its objects all exist before their Awake runs, as in a loaded scene.</summary>
		public static void BuildScene(string name, Action build)
		{
			ActiveScene = name;
			if (!LoadedScenes.Contains(name))
				LoadedScenes.Add(name);
			ScenesLoaded.Add(name);
			RunBuilder(name, build);
		}

		/// <summary>Takes a hierarchy out of the scene, as a prefab asset: it gets no messages and is not found.</summary>
		public static GameObject MakePrefab(GameObject go)
		{
			MarkAsset(go);
			return go;
		}

		public static void Reset()
		{
			foreach (GameObject go in objects.ToList())
			{
				go.destroyed = true;
				// Scripts' static instances from the last run compare as null, as after a new start.
				foreach (Component c in go.components)
					c.destroyed = true;
			}
			objects.Clear();
			sceneBuilders.Clear();
			coroutines.Clear();
			invokes.Clear();
			destroyQueue.Clear();
			pendingLoads.Clear();
			ScenesLoaded.Clear();
			LoadedScenes.Clear();
			Exceptions.Clear();
			ActiveScene = SceneForNewObjects = "";
			deferred = null;
			deferDepth = 0;
			fixedAccumulator = 0f;
			Time.Reset();
			Input.Reset();
			PlayerPrefs.Reset();
			Screen.width = 1280;
			Screen.height = 720;
			Application.Reset();
		}

		public static void RunFrames(int count, float deltaTime = 1f / 60f) { for (int i = 0; i < count; i++) RunFrame(deltaTime); }
		public static void RunSeconds(float seconds, float deltaTime = 1f / 60f) { for (float t = 0f; t < seconds - 1e-5f; t += deltaTime) RunFrame(deltaTime); }

		public static void RunFrame(float deltaTime = 1f / 60f)
		{
			Time.frameCount++;
			Time.unscaledDeltaTime = deltaTime;
			Time.realtimeSinceStartup += deltaTime;
			Time.unscaledTime += deltaTime;
			float scaled = deltaTime * Time.timeScale;
			fixedAccumulator += scaled;
			// Unity limits a frame's catch-up with Time.maximumDeltaTime. This loop has no such
			// cap and runs as many fixed steps as the scaled time covers: deltaTime 0.1 with
			// fixedDeltaTime 0.02 gives five FixedUpdate calls and five physics steps in one
			// frame.
			while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
			{
				fixedAccumulator -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				Time.fixedTime += Time.fixedDeltaTime;
				ForEachLive(c => CallMessage(c, "FixedUpdate", null));
				Physics.Step(Time.fixedDeltaTime);
			}
			Time.deltaTime = scaled;
			Time.time += scaled;
			Time.timeSinceLevelLoad += scaled;

			// Every pending Start runs before any Update, as in the engine.
			ForEachLive(c => { });
			ForEachLive(c => CallMessage(c, "Update", null));
			RunInvokes();
			RunCoroutines(false);
			ForEachLive(c => CallMessage(c, "LateUpdate", null));
			// Unity calls OnGUI at least twice a frame (a layout and a repaint event) and again
			// for input events. Here it runs once per frame with no event, so each call counts as
			// one pass.
			ForEachLive(c => CallMessage(c, "OnGUI", null));
			RunCoroutines(true);

			foreach (var d in destroyQueue.Where(d => d.at <= Time.time).ToList())
			{
				destroyQueue.Remove(d);
				DestroyNow(d.obj);
			}
			// A scene that loads another in its Awake (an additive common scene) has it loaded before its Start.
			while (pendingLoads.Count > 0)
			{
				var load = pendingLoads[0];
				pendingLoads.RemoveAt(0);
				DoLoad(load.name, load.mode);
			}
			Input.EndFrame();
		}

		// Runs the action on each enabled component of each active object, calling Start first where it has not run.
		static void ForEachLive(Action<Component> action)
		{
			foreach (GameObject go in objects.ToList())
			{
				foreach (Component c in go.components.ToList())
				{
					if (c.destroyed || !c.awoken || !c.EnabledForMessages || !go.activeInHierarchy)
						continue;
					if (!c.started)
					{
						c.started = true;
						CallMessage(c, "Start", null);
						if (c.destroyed || !go.activeInHierarchy)
							continue;
					}
					action(c);
				}
			}
		}

		internal static IEnumerable<GameObject> LiveObjects() { return objects.Where(o => !o.destroyed).ToList(); }

		internal static void Register(GameObject go) { objects.Add(go); }

		internal static void MarkAsset(GameObject go)
		{
			go.isAsset = true;
			objects.Remove(go);
			foreach (Transform child in go.transform.children)
				MarkAsset(child.gameObject);
		}

		sealed class DeferScope : IDisposable
		{
			public void Dispose()
			{
				if (--deferDepth > 0)
					return;
				var list = deferred;
				deferred = null;
				foreach (Component c in list)
					Activate(c);
			}
		}

		/// <summary>While the scope is open, added components wait for their Awake until it closes.</summary>
		internal static IDisposable DeferAwake()
		{
			if (deferDepth++ == 0)
				deferred = new List<Component>();
			return new DeferScope();
		}

		static void RunBuilder(string sceneName, Action build)
		{
			string previous = SceneForNewObjects;
			SceneForNewObjects = sceneName;
			try
			{
				using (DeferAwake())
					build?.Invoke();
			}
			finally
			{
				SceneForNewObjects = previous;
			}
		}

		internal static void ComponentAdded(Component c)
		{
			if (deferred != null)
				deferred.Add(c);
			else
				Activate(c);
		}

		// Awake, then OnEnable, when the component's object is active.
		static void Activate(Component c)
		{
			if (c.destroyed || !c.gameObject.activeInHierarchy)
				return;
			if (!c.awoken)
			{
				c.awoken = true;
				CallMessage(c, "Awake", null);
			}
			if (!c.destroyed && c.EnabledForMessages && !c.enabledState && c.gameObject.activeInHierarchy)
			{
				c.enabledState = true;
				CallMessage(c, "OnEnable", null);
			}
		}

		static void Deactivate(Component c)
		{
			if (c.enabledState)
			{
				c.enabledState = false;
				CallMessage(c, "OnDisable", null);
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (b.gameObject == null || !b.gameObject.activeInHierarchy)
				return;
			if (b.enabledValue)
				Activate(b);
			else
				Deactivate(b);
		}

		internal static List<(GameObject go, bool active)> ActiveStates(GameObject root)
		{
			var list = new List<(GameObject, bool)>();
			void Walk(Transform t)
			{
				list.Add((t.gameObject, t.gameObject.activeInHierarchy));
				foreach (Transform child in t.children)
					Walk(child);
			}
			Walk(root.transform);
			return list;
		}

		internal static void ApplyActivation(List<(GameObject go, bool active)> before)
		{
			foreach (var (go, wasActive) in before)
			{
				bool now = go.activeInHierarchy;
				if (now == wasActive)
					continue;
				foreach (Component c in go.components.ToList())
				{
					if (now)
					{
						if (deferred != null)
							deferred.Add(c);
						else
							Activate(c);
					}
					else
						Deactivate(c);
				}
				if (!now)
					coroutines.RemoveAll(co => co.owner.gameObject == go);
			}
		}

		internal static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			var key = (type, name, argCount);
			if (methodCache.TryGetValue(key, out MethodInfo m))
				return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argCount);
			methodCache[key] = m;
			return m;
		}

		/// <summary>Calls a message on a component the way the engine does (private methods too); true if it has it.</summary>
		internal static bool CallMessage(Component c, string name, object arg)
		{
			MethodInfo m = (arg != null ? FindMethod(c.GetType(), name, 1) : null) ?? FindMethod(c.GetType(), name, 0) ?? FindMethod(c.GetType(), name, 1);
			if (m == null)
				return false;
			object[] args = m.GetParameters().Length == 0 ? null : new[] { arg };
			try
			{
				object result = m.Invoke(c, args);
				if (result is IEnumerator routine && c is MonoBehaviour mb)
					StartCoroutine(mb, routine, null);
			}
			catch (TargetInvocationException e)
			{
				Exceptions.Add(e.InnerException);
				Debug.LogException(e.InnerException);
			}
			return true;
		}

		internal static void ScheduleDestroy(Object obj, float t)
		{
			destroyQueue.Add((obj, t <= 0f ? float.NegativeInfinity : Time.time + t));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed)
				return;
			if (obj is GameObject go)
			{
				foreach (Transform child in go.transform.children.ToList())
					DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToList())
					DestroyComponent(c);
				go.destroyed = true;
				go.transform.parentValue?.children.Remove(go.transform);
				objects.Remove(go);
			}
			else if (obj is Transform t)
				DestroyNow(t.gameObject);
			else if (obj is Component c)
			{
				DestroyComponent(c);
				c.gameObject.components.Remove(c);
			}
			else
				obj.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed)
				return;
			Deactivate(c);
			if (c.awoken)
				CallMessage(c, "OnDestroy", null);
			c.destroyed = true;
			coroutines.RemoveAll(co => co.owner == c);
			invokes.RemoveAll(i => i.owner == c);
		}

		internal static void LoadScene(string name, LoadSceneMode mode) { pendingLoads.Add((name, mode)); }

		static void DoLoad(string name, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
			{
				foreach (GameObject go in objects.Where(o => o.transform.parent == null && o.sceneName != DontDestroyScene).ToList())
					DestroyNow(go);
				LoadedScenes.Clear();
				ActiveScene = name;
				Time.timeSinceLevelLoad = 0f;
			}
			if (!LoadedScenes.Contains(name))
				LoadedScenes.Add(name);
			ScenesLoaded.Add(name);
			// Unity writes nothing to the log on a scene load; this stub adds the line.
			Debug.Log("[engine] scene loaded: " + name + (mode == LoadSceneMode.Additive ? " (additive)" : ""));
			sceneBuilders.TryGetValue(name, out Action build);
			RunBuilder(name, build);
			SceneManager.RaiseSceneLoaded(new Scene(name), mode);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
				return null;
			var co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			coroutines.Add(co);
			Step(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			bool moved;
			try
			{
				moved = co.routine.MoveNext();
			}
			catch (Exception e)
			{
				Exceptions.Add(e);
				Debug.LogException(e);
				moved = false;
			}
			if (!moved)
			{
				co.done = true;
				coroutines.Remove(co);
				return;
			}
			object current = co.routine.Current;
			co.waitFor = current;
			co.resumeFrame = Time.frameCount + 1;
			if (current is WaitForSeconds w)
				co.resumeAt = Time.time + w.seconds;
			else if (current is IEnumerator nested && !(current is CustomYieldInstruction))
				co.waitFor = StartCoroutine(co.owner, nested, null);
		}

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			object w = co.waitFor;
			if (w is WaitForEndOfFrame)
				return endOfFrame;
			if (endOfFrame)
				return false;
			if (w is WaitForSeconds)
				return Time.time >= co.resumeAt;
			if (w is Coroutine other)
				return other.done;
			if (w is CustomYieldInstruction custom)
				return !custom.keepWaiting;
			return Time.frameCount >= co.resumeFrame;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToList())
			{
				if (co.done || !coroutines.Contains(co))
					continue;
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
				{
					coroutines.Remove(co);
					continue;
				}
				if (Ready(co, endOfFrame))
					Step(co);
			}
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine co in coroutines.Where(c => c.owner == owner && which(c)).ToList())
			{
				co.done = true;
				coroutines.Remove(co);
			}
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat) { invokes.Add((owner, method, Time.time + time, repeat)); }
		internal static void CancelInvoke(MonoBehaviour owner, string method) { invokes.RemoveAll(i => i.owner == owner && (method == null || i.method == method)); }
		internal static bool IsInvoking(MonoBehaviour owner, string method) { return invokes.Any(i => i.owner == owner && (method == null || i.method == method)); }

		static void RunInvokes()
		{
			foreach (var inv in invokes.Where(i => i.at <= Time.time).ToList())
			{
				if (!invokes.Remove(inv))
					continue;
				if (inv.repeat > 0f)
					invokes.Add((inv.owner, inv.method, inv.at + inv.repeat, inv.repeat));
				if (!inv.owner.destroyed && inv.owner.gameObject.activeInHierarchy)
					CallMessage(inv.owner, inv.method, null);
			}
		}

		/// <summary>What the engine sends when a collider enters (or stays in, or leaves) a trigger: both sides get it.</summary>
		public static void Trigger(Collider trigger, Collider other, string message = "OnTriggerEnter")
		{
			trigger.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
			if (other != null && !other.destroyed)
				other.gameObject.SendMessage(message, trigger, SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>What the engine sends when two bodies collide: each side gets a Collision with the other.</summary>
		public static void Collide(Collider a, Collider b, Vector3 relativeVelocity, string message = "OnCollisionEnter")
		{
			a.gameObject.SendMessage(message, new Collision(b, relativeVelocity), SendMessageOptions.DontRequireReceiver);
			b.gameObject.SendMessage(message, new Collision(a, relativeVelocity), SendMessageOptions.DontRequireReceiver);
		}
	}
}
