// Stands in for the Unity player loop, scene loading and the small static services: EngineHost (the start's
// handle, not a Unity API), Application, Resources, Time, Debug, Random, Input, Screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	/// <summary>
	/// Imitates the Unity player loop by frame steps. EngineHost registers scenes and prefabs and
	/// drives World. Each World.Frame moves a fixed 1/30 s clock, then calls Start, Update, due
	/// coroutines, Invoke timers, queued phone answers, tweens and LateUpdate. It then carries out
	/// queued destroys and any pending level load. While a scene is built or a tree is
	/// instantiated, Awake and OnEnable wait until the whole tree exists.
	/// </summary>
	public enum RuntimePlatform { WindowsEditor, Android }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	// The start's handle on the engine stand-in (not a Unity API).
	public static class EngineHost {
		public static string PersistentDataPath;
		public static RuntimePlatform Platform = RuntimePlatform.WindowsEditor;
		public static string Account;
		public static bool Log;
		public static Action<string> DeviceLog = s => Console.Error.WriteLine(s);
		internal static readonly List<(string name, Action build)> scenes = new();
		internal static readonly Dictionary<string, Action<GameObject>> prefabs = new();

		public static void RegisterScene(string name, Action build) { scenes.RemoveAll(s => s.name == name); scenes.Add((name, build)); }
		public static void RegisterPrefab(string path, Action<GameObject> fill) => prefabs[path] = fill;
		public static void LoadScene(string name) { if (World.inFrame) World.LoadLevel(name, null); else World.Load(name); }
		public static void Frame() => World.Frame();
		public static void Reset() => World.Reset();
		public static GameObject[] Roots() => World.roots.Where(g => !g.dead).ToArray();
		public static void SetPointer(Vector3 screenPos, bool down) => Input.Set(screenPos, down);
	}

	// The life cycle and the frame loop behind EngineHost.
	internal static class World {
		internal static int assetDepth, deferDepth;
		internal static bool inFrame;
		internal static readonly List<GameObject> roots = new();
		internal static readonly List<MonoBehaviour> behaviours = new();
		internal static readonly List<Coroutine> coroutines = new();
		internal static readonly List<Timer> invokes = new();
		static readonly List<MonoBehaviour> deferred = new();
		internal static readonly List<Object> destroys = new();
		static readonly Dictionary<(string, Type), Object> assets = new();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new();
		static string pendingLevel, asyncLevel;
		static AsyncOperation pendingOp;
		internal sealed class Timer { public MonoBehaviour owner; public string method; public double at; }

		internal static void AddRoot(GameObject g) {
			int i = roots.Count;
			while (i > 0 && roots[i - 1].id > g.id) i--;
			roots.Insert(i, g);
		}

		internal static MethodInfo Method(Type t, string name, int argc) {
			if (methods.TryGetValue((t, name, argc), out var m)) return m;
			for (var b = t; b != null && m == null; b = b.BaseType)
				m = b.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argc);
			return methods[(t, name, argc)] = m;
		}
		internal static void Report(Exception e) {
			if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
			Console.Error.WriteLine(e);
		}
		internal static object Call(MonoBehaviour mb, string name, params object[] args) {
			var m = Method(mb.GetType(), name, args.Length);
			if (m == null) return null;
			try { return m.Invoke(mb, args); } catch (Exception e) { Report(e); return null; }
		}

		// Life cycle
		internal static void Added(MonoBehaviour mb) {
			if (mb.go.asset) return;
			behaviours.Add(mb);
			if (deferDepth > 0) { mb.pending = true; deferred.Add(mb); } else if (mb.go.activeInHierarchy) Activate(mb);
		}
		internal static void BeginDefer() => deferDepth++;
		internal static void EndDefer() {
			if (--deferDepth > 0) return;
			var list = deferred.ToArray();
			deferred.Clear();
			foreach (var m in list) m.pending = false;
			foreach (var m in list) if (!m.dead && m.go.activeInHierarchy) Activate(m);
		}
		internal static void Activate(MonoBehaviour mb) {
			if (mb.pending || mb.dead) return;
			if (!mb.awoke) {
				mb.awoke = true;
				Call(mb, "Awake");
				if (mb.dead || !mb.go.activeInHierarchy) return;
			}
			if (mb.en && !mb.onEn) { mb.onEn = true; mb.enFrame = Time.frameCount; Call(mb, "OnEnable"); }
		}
		internal static void Deactivate(MonoBehaviour mb, bool objectOff) {
			if (mb.onEn) { mb.onEn = false; Call(mb, "OnDisable"); }
			if (objectOff) StopCoroutines(mb);
		}
		// The object's active-in-hierarchy state turned to `on`: tell its components and the active children.
		internal static void Propagate(GameObject g, bool on) {
			if (g.asset || g.activeInHierarchy != on) return;
			foreach (var c in g.comps.ToArray())
				if (c is MonoBehaviour mb && g.activeInHierarchy == on) { if (on) Activate(mb); else Deactivate(mb, true); }
			foreach (var k in g.tr.kids.ToArray()) if (k.go.self) Propagate(k.go, on);
		}

		internal static IEnumerable<Component> FindAll(Type t) {
			foreach (var r in roots.ToArray())
				if (r.activeInHierarchy)
					foreach (var tr in r.GetComponentsInChildren<Transform>())
						foreach (var c in tr.go.comps) if (!c.dead && t.IsInstanceOfType(c)) yield return c;
		}

		// Destroy
		internal static void Kill(Object o) {
			if (o is null || o.dead) return;
			if (o is GameObject g) {
				bool was = !g.asset && g.activeInHierarchy;
				g.self = false;
				if (was) Propagate(g, false);
				var all = g.GetComponentsInChildren<Transform>(true);
				foreach (var t in all) foreach (var c in t.go.comps.ToArray()) if (c is MonoBehaviour mb && mb.awoke && !mb.dead) Call(mb, "OnDestroy");
				foreach (var t in all) { t.go.dead = true; foreach (var c in t.go.comps) { c.dead = true; if (c is MonoBehaviour mb) StopCoroutines(mb); } }
				if (g.tr.up is null) roots.Remove(g); else g.tr.up.kids.Remove(g.tr);
			} else if (o is Transform) {
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			} else if (o is Component c) {
				if (c is MonoBehaviour mb) { Deactivate(mb, true); if (mb.awoke) Call(mb, "OnDestroy"); }
				c.dead = true;
				c.go?.comps.Remove(c);
			} else o.dead = true;
		}

		// Instantiate: copy the tree, then its components' fields (references inside the tree re-pointed), then
		// run the life cycle of the copy once it is complete.
		internal static Object Clone(Object original) {
			if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
			var src = original as GameObject ?? (original as Component)?.go;
			if (src == null) { var o = original.Copy(); o.name = original.name + "(Clone)"; return o; }
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<(Component from, Component to)>();
			GameObject Tree(GameObject g, Transform up) {
				var n = new GameObject(g.name) { self = g.self };
				if (up != null) { if (!n.asset) roots.Remove(n); n.tr.up = up; up.kids.Add(n.tr); }
				map[g] = n; map[g.tr] = n.tr;
				n.tr.lp = g.tr.lp; n.tr.ls = g.tr.ls; n.tr.lr = g.tr.lr; n.tr.size = g.tr.size;
				n.layer = g.layer; n.tag = g.tag;
				foreach (var c in g.comps) {
					if (c is Transform || c.dead) continue;
					var k = (Component)Activator.CreateInstance(c.GetType(), true);
					k.go = n; n.comps.Add(k); map[c] = k; pairs.Add((c, k));
				}
				foreach (var t in g.tr.kids) if (!t.dead) Tree(t.go, n.tr);
				return n;
			}
			BeginDefer();
			try {
				var root = Tree(src, null);
				root.name = src.name + "(Clone)";
				foreach (var (from, to) in pairs) CopyFields(from, to, map);
				foreach (var (_, to) in pairs) if (to is MonoBehaviour mb) Added(mb);
				return (Object)map[original];
			} finally { EndDefer(); }
		}
		static readonly Assembly engine = typeof(Object).Assembly;
		static void CopyFields(Component from, Component to, Dictionary<object, object> map) {
			for (var t = from.GetType(); t != typeof(Component); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
					if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (t.Assembly != engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (Copyable(f.FieldType)) f.SetValue(to, Remap(f.GetValue(from), map));
				}
		}
		static bool Plain(Type t) => t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t);
		static bool Copyable(Type t) => Plain(t) || t.IsArray && Plain(t.GetElementType())
			|| t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Plain(t.GetGenericArguments()[0]);
		static object Remap(object v, Dictionary<object, object> map) {
			switch (v) {
				case Object o: return map.TryGetValue(o, out var n) ? n : o;
				case Array a:
					var b = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) b.SetValue(Remap(a.GetValue(i), map), i);
					return b;
				case IList l when v.GetType().IsGenericType:
					var m = (IList)Activator.CreateInstance(v.GetType());
					foreach (var x in l) m.Add(Remap(x, map));
					return m;
				default: return v;
			}
		}

		// Coroutines: run at once to the first yield, then resume in a later frame, after Update, once the wait is over
		// (null, WWW and WaitForEndOfFrame: the next frame).
		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine) {
			if (routine == null) return null;
			if (mb.go == null || !mb.go.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = mb, routine = routine };
			coroutines.Add(c);
			Advance(c);
			return c;
		}
		internal static void StopCoroutines(MonoBehaviour mb) { foreach (var c in coroutines) if (c.owner == (object)mb) c.done = true; }
		static bool Ready(Coroutine c) => c.wait switch {
			WaitForSeconds => Time.now >= c.until - 1e-6,
			AsyncOperation a => a.isDone,
			_ => true,
		};
		static void Advance(Coroutine c) {
			c.frame = Time.frameCount;
			bool more;
			try { more = c.routine.MoveNext(); } catch (Exception x) { Report(x); more = false; }
			if (!more) { c.done = true; return; }
			c.wait = c.routine.Current;
			if (c.wait is WaitForSeconds w) c.until = Time.now + w.seconds;
		}

		internal static void Frame() {
			inFrame = true;
			try { Step(); } finally { inFrame = false; }
			// a background load climbs 0.3 a frame to 0.9, then comes in at the end of the frame after
			if (pendingOp != null && pendingLevel == null) { if (pendingOp.read >= 0.9f) pendingLevel = asyncLevel; else pendingOp.read = Math.Min(0.9f, pendingOp.read + 0.3f); }
			if (pendingLevel != null) { var n = pendingLevel; pendingLevel = null; Load(n); }
			Input.Tick();
		}
		static void Step() {
			Time.frameCount++;
			Time.now += Time.step;
			behaviours.RemoveAll(m => m.dead);
			var list = behaviours.ToArray();
			foreach (var m in list)
				if (!m.dead && m.onEn && !m.started && m.enFrame < Time.frameCount) { m.started = true; Call(m, "Start"); }
			foreach (var m in list) if (!m.dead && m.onEn && m.started) Call(m, "Update");
			foreach (var c in coroutines.ToArray()) {
				if (c.done) continue;
				if (c.owner.dead || !c.owner.go.activeInHierarchy) c.done = true;
				else if (c.frame < Time.frameCount && Ready(c)) Advance(c);
			}
			coroutines.RemoveAll(c => c.done);
			foreach (var t in invokes.Where(t => t.at <= Time.now + 1e-6).ToArray()) {
				invokes.Remove(t);
				if (!t.owner.dead) Call(t.owner, t.method);
			}
			AndroidJavaObject.Step();
			try { DG.Tweening.DOTween.Step(Time.step); } catch (Exception e) { Report(e); }
			foreach (var m in list) if (!m.dead && m.onEn && m.started) Call(m, "LateUpdate");
			while (destroys.Count > 0) {
				var due = destroys.ToArray();
				destroys.Clear();
				foreach (var o in due) Kill(o);
			}
		}

		internal static void LoadLevel(string name, AsyncOperation op) { if (op == null) pendingLevel = name; else asyncLevel = name; pendingOp = op; }
		internal static void Load(string name) {
			int level = EngineHost.scenes.FindIndex(s => s.name == name);
			if (level < 0) { Debug.LogError("Level '" + name + "' couldn't be loaded because it is not registered."); return; }
			foreach (var r in roots.ToArray()) if (!r.kept) Kill(r);
			var kept = behaviours.ToArray();
			BeginDefer();
			try { EngineHost.scenes[level].build(); } finally { EndDefer(); }
			if (pendingOp != null) { pendingOp.ready = true; pendingOp = null; }
			foreach (var m in kept) if (!m.dead && m.awoke && m.go.activeInHierarchy) Call(m, "OnLevelWasLoaded", level);
		}

		internal static Object Asset(string path, Type type) {
			if (assets.TryGetValue((path, type), out var a) && a) return a;
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if (type == typeof(GameObject)) {
				assetDepth++;
				try {
					var g = new GameObject(name);
					if (EngineHost.prefabs.TryGetValue(path, out var fill)) fill(g);
					a = g;
				} finally { assetDepth--; }
			} else {
				a = (Object)Activator.CreateInstance(type, true);
				a.name = name;
			}
			return assets[(path, type)] = a;
		}

		internal static void Reset() {
			foreach (var r in roots.ToArray()) Kill(r);
			roots.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); deferred.Clear(); destroys.Clear();
			pendingLevel = null; pendingOp = null;
			assetDepth = deferDepth = 0;
			Time.now = 0; Time.frameCount = 0;
			Input.Set(Vector3.zero, false); Input.Tick();
			Application.targetFrameRate = 0;
			DG.Tweening.DOTween.Clear();
		}
	}

	public static class Application {
		public static string persistentDataPath => EngineHost.PersistentDataPath;
		public static RuntimePlatform platform => EngineHost.Platform;
		/// <summary>
		/// Always reports a local-network connection, unlike Unity, which reports the device's real
		/// reachability.
		/// </summary>
		public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
		/// <summary>
		/// Only stored here, and each frame still moves the clock by a fixed 1/30 s, whereas Unity
		/// uses it to cap the frame rate.
		/// </summary>
		public static int targetFrameRate { get; set; }
		// The level loads at the end of the current frame.
		public static void LoadLevel(string name) => World.LoadLevel(name, null);
		public static AsyncOperation LoadLevelAsync(string name) { var op = new AsyncOperation(); World.LoadLevel(name, op); return op; }
	}

	// No art here: an asset is a blank placeholder named after the last part of its path; a GameObject
	// prefab is filled by the filler the start registered for the path.
	public static class Resources {
		/// <summary>
		/// A path with nothing registered still gives a blank placeholder, never null as in Unity,
		/// and the same path and type return the cached object.
		/// </summary>
		public static T Load<T>(string path) where T : Object => (T)World.Asset(path, typeof(T));
		/// <summary>
		/// Always an empty array here, unlike Unity, which returns every asset found under the
		/// path.
		/// </summary>
		public static T[] LoadAll<T>(string path) where T : Object => new T[0];
	}

	public static class Time {
		internal const float step = 1f / 30;
		internal static double now;
		internal static int frameCount;
		/// <summary>
		/// Fixed at 1/30 s, whereas Unity gives the measured length of the last frame.
		/// </summary>
		public static float deltaTime => step;
		/// <summary>
		/// Simulated seconds (frames times 1/30), not wall-clock time as in Unity.
		/// </summary>
		public static float realtimeSinceStartup => (float)now;
	}

	public static class Debug {
		/// <summary>
		/// Printed only when EngineHost.Log is set, and the same holds for warnings, while Unity
		/// always logs them.
		/// </summary>
		public static void Log(object message) { if (EngineHost.Log) Console.Error.WriteLine(message); }
		public static void LogWarning(object message) { if (EngineHost.Log) Console.Error.WriteLine("Warning: " + message); }
		public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
	}

	public static class Random {
		static readonly System.Random rng = new();
		// reversed bounds give a value in (max, min], as the engine's does
		public static int Range(int min, int max) => max < min ? min - rng.Next(min - max) : max == min ? min : rng.Next(min, max);
		/// <summary>
		/// max itself is never returned here because NextDouble stays below 1, while Unity's float
		/// Range can return max.
		/// </summary>
		public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
	}

	public struct Touch {
		public Vector2 position { get; internal set; }
		public Vector2 deltaPosition { get; internal set; }
	}

	// Driven by EngineHost.SetPointer: one finger (touchCount 0 or 1) that is also the mouse.
	public static class Input {
		static Vector3 pos, last;
		static bool down;
		internal static void Set(Vector3 p, bool d) { pos = p; down = d; }
		internal static void Tick() => last = pos;
		public static Vector3 mousePosition => pos;
		public static int touchCount => down ? 1 : 0;
		public static Touch GetTouch(int index) {
			if (index >= touchCount) throw new ArgumentException("Index out of bounds.");
			return new Touch { position = pos, deltaPosition = (Vector2)pos - (Vector2)last };
		}
	}

	public struct Resolution { public int width, height; }

	// The screen is a fixed 1280x720.
	public static class Screen {
		/// <summary>
		/// Always 1280x720 whatever the display, unlike Unity, which reports the monitor's current
		/// mode.
		/// </summary>
		public static Resolution currentResolution => new Resolution { width = 1280, height = 720 };
		/// <summary>
		/// Does nothing here, while Unity changes the screen resolution.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen) { }
	}
}
