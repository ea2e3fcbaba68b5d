// Stands in for the Unity engine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform/RectTransform, coroutines and the MonoBehaviour life cycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }

	public class MissingReferenceException : Exception {
		public MissingReferenceException(string message) : base(message) { }
	}

	public class Object {
		static int nextId;
		[NonSerialized] internal int id = ++nextId;
		[NonSerialized] internal bool dead;
		[NonSerialized] string _name;
		public virtual string name { get => _name; set => _name = value; }

		// Destroyed objects compare equal to null, as in Unity.
		public static bool operator ==(Object a, Object b) {
			bool an = a is null || a.dead, bn = b is null || b.dead;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => o is Object x ? this == x : o == null && dead;
		public override int GetHashCode() => id;
		public static implicit operator bool(Object o) => o != null;
		public override string ToString() => (this ? name : "null") + " (" + GetType().FullName + ")";
		// A destroyed object's engine side is gone: using it throws, as in Unity.
		internal void Alive() { if (dead) throw new MissingReferenceException("The object of type '" + GetType().Name + "' has been destroyed but you are still trying to access it."); }
		internal Object Copy() { var o = (Object)MemberwiseClone(); o.id = ++nextId; return o; }

		public static void Destroy(Object o) { if (!(o is null)) World.destroys.Add(o); }
		public static void DontDestroyOnLoad(Object o) {
			var go = o as GameObject ?? (o as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.kept = true;
		}
		public static T Instantiate<T>(T original) where T : Object => (T)World.Clone(original);
		public static Object Instantiate(Object original) => World.Clone(original);
		public static Object FindObjectOfType(Type t) => World.FindAll(t).FirstOrDefault();
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> comps = new();
		internal readonly RectTransform tr;
		internal bool self = true, asset, kept;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) {
			this.name = name;
			asset = World.assetDepth > 0;
			// Every object gets a RectTransform here, even outside a canvas, whereas Unity gives
			// an ordinary GameObject a plain Transform and a RectTransform only to UI objects.
			tr = new RectTransform { go = this };
			comps.Add(tr);
			if (!asset) World.AddRoot(this);
		}

		public Transform transform { get { Alive(); return tr; } }
		public bool activeSelf => self;
		public bool activeInHierarchy => !dead && self && (tr.parent is null || tr.parent.go.activeInHierarchy);
		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";

		public void SetActive(bool value) {
			Alive();
			if (self == value) return;
			bool was = activeInHierarchy;
			self = value;
			if (was != activeInHierarchy) World.Propagate(this, !was);
		}

		public Component AddComponent(Type t) {
			Alive();
			if (typeof(Transform).IsAssignableFrom(t)) return tr;
			var c = (Component)Activator.CreateInstance(t, true);
			c.go = this;
			comps.Add(c);
			if (c is MonoBehaviour mb) World.Added(mb);
			return c;
		}
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component GetComponent(Type t) { Alive(); return comps.FirstOrDefault(c => !c.dead && t.IsInstanceOfType(c)); }
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public T[] GetComponents<T>() => comps.Where(c => !c.dead).OfType<T>().ToArray();
		public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
			var r = new List<T>();
			void Walk(Transform t) {
				if (t.dead || !includeInactive && !t.go.activeInHierarchy) return;
				r.AddRange(t.go.comps.Where(c => !c.dead).OfType<T>());
				foreach (var k in t.kids) Walk(k);
			}
			Walk(tr);
			return r.ToArray();
		}

		// "a/b/c" is a path from an active root object to an active object.
		public static GameObject Find(string path) {
			var parts = path.Split('/', 2);
			foreach (var r in World.roots.ToArray()) {
				if (r.dead) continue;
				if (r.name == parts[0]) {
					// A name with no slash matches root objects only in this stub, whereas Unity's
					// GameObject.Find also finds an active object of that name at any depth of the
					// hierarchy.
					var t = parts.Length == 1 ? r.tr : r.tr.Find(parts[1]);
					if (t != null && t.go.activeInHierarchy) return t.go;
				}
			}
			return null;
		}
	}

	public class Component : Object {
		[NonSerialized] internal GameObject go;
		public GameObject gameObject => go;
		public Transform transform => go?.tr;
		public override string name { get => go?.name; set { if (go != null) go.name = value; } }
		public T GetComponent<T>() => go.GetComponent<T>();
		public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
	}

	public class Behaviour : Component {
		internal bool en = true;
		public bool enabled {
			get => en;
			set {
				if (en == value) return;
				en = value;
				if (this is MonoBehaviour mb && go != null && !go.asset && go.activeInHierarchy) { if (value) World.Activate(mb); else World.Deactivate(mb, false); }
			}
		}
		public bool isActiveAndEnabled => en && go != null && go.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour {
		[NonSerialized] internal bool awoke, onEn, started, pending;
		[NonSerialized] internal int enFrame;

		public Coroutine StartCoroutine(IEnumerator routine) => World.StartCoroutine(this, routine);
		public Coroutine StartCoroutine(string methodName) {
			var m = World.Method(GetType(), methodName, 0);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			return World.StartCoroutine(this, (IEnumerator)m.Invoke(this, null));
		}

		public void Invoke(string methodName, float time) => World.invokes.Add(new World.Timer { owner = this, method = methodName, at = Time.now + time });
		public void CancelInvoke(string methodName) => World.invokes.RemoveAll(t => t.owner == this && t.method == methodName);
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object wait;
		internal double until;
		internal int frame;
		internal bool done;
	}

	// A scene loaded in the background: progress climbs to 0.9 while it reads, then it comes in (1, isDone).
	public class AsyncOperation : YieldInstruction {
		internal bool ready;
		internal float read;
		public bool isDone => ready;
		public float progress => ready ? 1 : read;
	}

	// Positions ignore rotation: a point maps through each parent by scale, then translation.
	public class Transform : Component {
		[NonSerialized] internal Transform up;
		[NonSerialized] internal readonly List<Transform> kids = new();
		internal Vector3 lp, ls = Vector3.one;
		internal Quaternion lr = Quaternion.identity;

		public Transform parent { get => up; set => SetParent(value, true); }
		internal Transform root { get { var t = this; while (t.up != null) t = t.up; return t; } }
		public int childCount => kids.Count;
		public Transform GetChild(int index) => kids[index];

		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays) {
			if (p == up) return;
			var wp = position; var ws = lossyScale;
			bool was = go.activeInHierarchy;
			if (up is null) World.roots.Remove(go); else up.kids.Remove(this);
			up = p;
			if (p is null) { if (!go.asset) World.AddRoot(go); } else p.kids.Add(this);
			if (worldPositionStays) {
				var ps = p is null ? Vector3.one : p.lossyScale;
				if (ps.x != 0 && ps.y != 0 && ps.z != 0) { ls = new Vector3(ws.x / ps.x, ws.y / ps.y, ws.z / ps.z); position = wp; }
			}
			if (was != go.activeInHierarchy) World.Propagate(go, !was);
		}

		// Strict path lookup through children by name: null when a part is missing.
		public Transform Find(string path) {
			var t = this;
			foreach (var part in path.Split('/')) {
				t = t.kids.FirstOrDefault(k => !k.dead && k.name == part);
				if (t is null) return null;
			}
			return t;
		}
		public Transform FindChild(string path) => Find(path);

		public Vector3 localPosition { get => lp; set => lp = value; }
		public Vector3 localScale { get => ls; set => ls = value; }
		public Vector3 lossyScale => up is null ? ls : Vector3.Scale(up.lossyScale, ls);
		public Quaternion localRotation { get => lr; set => lr = value; }
		public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
		public Vector3 position {
			get => up is null ? lp : up.TransformPoint(lp);
			set => lp = up is null ? value : up.InverseTransformPoint(value);
		}
		public Vector3 TransformPoint(Vector3 p) {
			var q = lp + Vector3.Scale(ls, p);
			return up is null ? q : up.TransformPoint(q);
		}
		public Vector3 InverseTransformPoint(Vector3 w) {
			var q = (up is null ? w : up.InverseTransformPoint(w)) - lp;
			return new Vector3(q.x / ls.x, q.y / ls.y, q.z / ls.z);
		}
	}

	// anchoredPosition is the local position (anchors and pivot at the parent's centre); rect is centred on the pivot.
	public sealed class RectTransform : Transform {
		internal Vector2 size = new Vector2(100, 100);
		public Vector2 sizeDelta { get => size; set => size = value; }
		public Vector2 anchoredPosition { get => lp; set => lp = new Vector3(value.x, value.y, lp.z); }
		public Rect rect => new Rect(-size.x / 2, -size.y / 2, size.x, size.y);
	}
}
