// Stands in for the Unity engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object
	{
		static int nextId;
		internal int instanceId = ++nextId;
		internal bool destroyed;
		internal bool destroyPending;
		string objectName;

		public string name { get { return GetName(); } set { SetName(value); } }
		internal virtual string GetName() { return objectName ?? ""; }
		internal virtual void SetName(string value) { objectName = value; }
		internal Object CloneShallow() { var o = (Object)MemberwiseClone(); o.instanceId = ++nextId; o.destroyPending = false; return o; }

		public override int GetHashCode() { return instanceId; }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
		public override string ToString() { return IsNull(this) ? "null" : name + " (" + GetType().FullName + ")"; }

		internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			if (t > 0f) { EngineHost.ScheduleDestroy(obj, t); return; }
			EngineHost.QueueDestroy(obj);
		}
		public static void DestroyObject(Object obj) { Destroy(obj, 0f); }
		public static void DestroyObject(Object obj, float t) { Destroy(obj, t); }
		public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) EngineHost.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (IsNull(go)) return;
			go.transform.root.gameObject.keepOnLoad = true;
		}

		public static Object Instantiate(Object original) { return EngineHost.Copy(original, null, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return EngineHost.Copy(original, position, rotation, null); }
		public static Object Instantiate(Object original, Transform parent) { return EngineHost.Copy(original, null, null, parent); }
		public static T Instantiate<T>(T original) where T : Object { return (T)EngineHost.Copy(original, null, null, null); }

		public static Object FindObjectOfType(Type type) { return EngineHost.FindObjects(type).FirstOrDefault(); }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = EngineHost.FindObjects(type).ToList();
			var arr = (Object[])Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) arr[i] = found[i];
			return arr;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		internal bool keepOnLoad;
		internal bool placeholder, asset;
		Transform tr;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			tr = new Transform();
			tr.go = this;
			components.Add(tr);
			EngineHost.Register(this);
		}

		public Transform transform { get { return tr; } }
		public GameObject gameObject { get { return this; } }
		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";
		public bool activeSelf { get { return activeSelfValue; } }
		public bool activeInHierarchy { get { return activeSelfValue && (tr.parentTr == null ? !asset : tr.parentTr.go.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (activeSelfValue == value || destroyed) return;
			bool before = activeInHierarchy;
			activeSelfValue = value;
			bool after = activeInHierarchy;
			if (before != after) EngineHost.HierarchyActiveChanged(this, after);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType) { return EngineHost.AddComponent(this, componentType, false); }

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			var kind = placeholder ? EngineHost.Answer(type) : null;
			return kind != null ? EngineHost.AddBlank(this, kind) : null;
		}
		public Component GetComponent(string type)
		{
			foreach (var c in components) if (!c.destroyed && c.GetType().Name == type) return c;
			if (!placeholder) return null;
			// A placeholder answers by name as by type: the game's class, else the engine's.
			var t = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(type) ?? a.GetType("UnityEngine." + type)).FirstOrDefault(x => x != null && typeof(Component).IsAssignableFrom(x));
			return t != null ? GetComponent(t) : null;
		}
		public T[] GetComponents<T>() { return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray(); }

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			var c = EngineHost.InTree(this, includeInactive).SelectMany(g => g.components).FirstOrDefault(x => !x.destroyed && x is T);
			// A class of the game that the scene holds is that object (a screen's root looked up from
			// a part), not a second copy.
			if (c == null && placeholder) c = EngineHost.Held(typeof(T)) ?? GetComponent(typeof(T));
			return (T)(object)c;
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return EngineHost.InTree(this, includeInactive).SelectMany(g => g.components).Where(c => !c.destroyed && c is T).Cast<T>().ToArray();
		}
		public T GetComponentInParent<T>()
		{
			for (var t = tr; t != null; t = t.parentTr)
				foreach (var c in t.go.components) if (!c.destroyed && c is T r) return r;
			return default(T);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!EngineHost.Message(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name) { return EngineHost.FindByPath(name); }
	}

	public class Component : Object
	{
		internal GameObject go;
		internal bool placeholderFilled;
		// Made by a placeholder on the first ask or for an empty field, not held by a scene or prefab.
		internal bool blank;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go?.transform; } }
		internal override string GetName() { return go != null ? go.name : base.GetName(); }
		internal override void SetName(string value) { if (go != null) go.name = value; else base.SetName(value); }
		public string tag { get { return go.tag; } set { go.tag = value; } }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public Component GetComponent(string type) { return go.GetComponent(type); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return go.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }

		public void SendMessage(string methodName) { go.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		internal bool enabledValue = true;
		public bool enabled
		{
			get { return enabledValue; }
			set
			{
				if (enabledValue == value) return;
				enabledValue = value;
				if (go != null && go.activeInHierarchy && !destroyed && this is MonoBehaviour mb && mb.awoken)
					EngineHost.Call(mb, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal readonly List<EngineHost.Timer> timers = new List<EngineHost.Timer>();

		public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = EngineHost.FindMethod(GetType(), methodName, value);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			var routine = m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }) as IEnumerator;
			return EngineHost.StartCoroutine(this, routine, methodName);
		}
		public void StopCoroutine(IEnumerator routine) { foreach (var c in coroutines.ToList()) if (c.root == routine) c.Stop(); }
		public void StopAllCoroutines() { foreach (var c in coroutines.ToList()) c.Stop(); }

		public void Invoke(string methodName, float time) { EngineHost.AddTimer(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineHost.AddTimer(this, methodName, time, repeatRate); }
		public void CancelInvoke() { timers.Clear(); }
		public bool IsInvoking() { return timers.Count > 0; }

	}

	public class Transform : Component, IEnumerable
	{
		internal Transform parentTr;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 localPos = Vector3.zero;
		Quaternion localRot = Quaternion.identity;
		Vector3 localScl = Vector3.one;

		public Transform parent { get { return parentTr; } set { SetParent(value, true); } }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, null) || p.destroyed) p = null;
			if (p == parentTr) return;
			for (var a = p; a != null; a = a.parentTr) if (a == this) return;
			Vector3 wp = position; Quaternion wr = rotation; Vector3 ws = lossyScale;
			bool before = go.activeInHierarchy;
			parentTr?.children.Remove(this);
			parentTr = p;
			p?.children.Add(this);
			if (worldPositionStays)
			{
				rotation = wr;
				position = wp;
				Vector3 ps = p != null ? p.lossyScale : Vector3.one;
				localScl = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
			}
			bool after = go.activeInHierarchy;
			if (before != after) EngineHost.HierarchyActiveChanged(go, after);
		}
		static float Div(float a, float b) { return b == 0f ? a : a / b; }

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
		public Vector3 localScale { get { return localScl; } set { localScl = value; } }
		public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRot = Quaternion.Euler(value); } }
		public Vector3 position
		{
			get { return parentTr == null ? localPos : parentTr.TransformPoint(localPos); }
			set { localPos = parentTr == null ? value : parentTr.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parentTr == null ? localRot : parentTr.rotation * localRot; }
			set { localRot = parentTr == null ? value : Quaternion.Inverse(parentTr.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale
		{
			get { var s = localScl; return parentTr == null ? s : Vector3.Scale(parentTr.lossyScale, s); }
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			var w = localRot * Vector3.Scale(localScl, p) + localPos;
			return parentTr == null ? w : parentTr.TransformPoint(w);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			var l = parentTr == null ? p : parentTr.InverseTransformPoint(p);
			var v = Quaternion.Inverse(localRot) * (l - localPos);
			return new Vector3(Div(v.x, localScl.x), Div(v.y, localScl.y), Div(v.z, localScl.z));
		}

		public void Translate(Vector3 translation) { position += rotation * translation; }
		public void Rotate(Vector3 axis, float angle) { localRot = localRot * Quaternion.AngleAxis(angle, axis); }

		public Transform root { get { var t = this; while (t.parentTr != null) t = t.parentTr; return t; } }
		public int childCount { get { return children.Count; } }
		public int GetChildCount() { return children.Count; }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
		void SetSiblingIndex(int index)
		{
			if (parentTr == null) return;
			var l = parentTr.children; l.Remove(this); l.Insert(Math.Max(0, Math.Min(index, l.Count)), this);
		}
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		public Transform Find(string name)
		{
			var t = this;
			foreach (var part in name.Split('/'))
			{
				if (part.Length == 0) continue;
				// ".." is the parent, as in the engine (a screen finds its siblings: "../popup(Clone)").
				if (part == "..") { t = t.parentTr; if (t == null) return null; continue; }
				var next = t.children.FirstOrDefault(c => !c.destroyed && c.go.name == part);
				// A copy ("(Clone)") is made by Instantiate alone: a placeholder has none it was not given.
				if (next == null && t.go.placeholder && !part.EndsWith("(Clone)")) next = EngineHost.Placeholder(part, t).transform;
				if (next == null) return null;
				t = next;
			}
			return t;
		}
	}
}
