// Stand-in of the Unity engine: Object, GameObject, Component, Transform, Behaviour, MonoBehaviour and coroutines.
// Not Unity: only what Matchiiz's scripts and its host call. The lifecycle is run by Host.Frame() (Host.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum Space { Self }

	public class Object
	{
		internal string m_Name = "";
		internal bool destroyed;

		public string name
		{
			get { Component c = this as Component; return c != null ? c.gameObject.m_Name : m_Name; }
			set { Component c = this as Component; if (c != null) c.gameObject.m_Name = value; else m_Name = value; }
		}

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object x, Object y) { bool xn = IsNull(x), yn = IsNull(y); return xn || yn ? xn && yn : ReferenceEquals(x, y); }
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && destroyed; }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

		internal Object ShallowCopy() { return (Object)MemberwiseClone(); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, position, rotation); }

		// Clones the whole hierarchy as Unity does: each component is new (its constructor runs) and gets the original's
		// serialized (public) fields; references to objects inside the hierarchy point to the clones.
		static Object Clone(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject srcGo = original is Component ? ((Component)original).gameObject : (GameObject)original;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<GameObject> made = new List<GameObject>();
			GameObject root = CloneObject(srcGo, null, map, made);
			root.m_Name = srcGo.m_Name + "(Clone)";
			root.transform.m_LocalPosition = position;
			root.transform.m_LocalRotation = rotation;
			foreach (KeyValuePair<Object, Object> kv in map)
				if (kv.Value is MonoBehaviour) CopyFields(kv.Key, kv.Value, map);
			foreach (GameObject g in made) Host.objects.Add(g);
			foreach (GameObject g in made)
				foreach (Component c in g.components)
					if (c is MonoBehaviour) Host.behaviours.Add((MonoBehaviour)c);
			root.Activated();
			return map[original];
		}

		static GameObject CloneObject(GameObject src, Transform parent, Dictionary<Object, Object> map, List<GameObject> made)
		{
			GameObject go = new GameObject(src.m_Name, false);
			go.m_ActiveSelf = src.m_ActiveSelf;
			map[src] = go;
			made.Add(go);
			foreach (Component c in src.components)
			{
				Component copy;
				if (c is Transform) { copy = go.transform; Transform t = (Transform)c; go.transform.m_LocalPosition = t.m_LocalPosition; go.transform.m_LocalRotation = t.m_LocalRotation; go.transform.m_LocalScale = t.m_LocalScale; }
				else
				{
					copy = c is MonoBehaviour ? (Component)Activator.CreateInstance(c.GetType(), true) : c.CloneComponent();
					copy.destroyed = false;
					copy.m_GameObject = go;
					go.components.Add(copy);
				}
				map[c] = copy;
			}
			if (parent != null) { go.transform.m_Parent = parent; parent.children.Add(go.transform); }
			foreach (Transform child in src.transform.children) CloneObject(child.gameObject, go.transform, map, made);
			return go;
		}

		static void CopyFields(Object src, Object dst, Dictionary<Object, Object> map)
		{
			for (Type t = src.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Only public fields are copied; Unity also copies private fields marked
					// SerializeField, and gives fields of types it does not serialize, such as a
					// Dictionary, the clone's own initial value rather than the original's object.
					if (!f.IsPublic || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), map));
				}
			((Behaviour)dst).m_Enabled = ((Behaviour)src).m_Enabled;
		}

		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			Object o = v as Object;
			if (!ReferenceEquals(o, null)) { Object m; return map.TryGetValue(o, out m) ? m : o; }
			Array a = v as Array;
			if (a != null && a.Rank == 1)
			{
				Array copy = (Array)a.Clone();
				if (!a.GetType().GetElementType().IsValueType)
					for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(copy.GetValue(i), map), i);
				return copy;
			}
			IList l = v as IList;
			if (l != null && v.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in l) copy.Add(CopyValue(e, map));
				return copy;
			}
			return v;
		}

		public static void Destroy(Object obj)
		{
			if (obj) Host.pendingDestroy.Add(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			// An asset GameObject is destroyed here like a scene object; Unity refuses to destroy
			// assets unless allowDestroyingAssets is passed.
			if (!obj) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.children.ToArray()) DestroyImmediate(child.gameObject);
				if (go.transform.m_Parent != null) go.transform.m_Parent.children.Remove(go.transform);
				foreach (Component c in go.components.ToArray()) DestroyComponent(c);
				Host.objects.Remove(go);
				go.destroyed = true;
				return;
			}
			Component comp = obj as Component;
			// A Transform is silently left alone here; Unity logs an error that destroying the
			// Transform is not allowed.
			if (comp != null) { if (!(comp is Transform)) { DestroyComponent(comp); comp.gameObject.components.Remove(comp); } return; }
			obj.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null)
			{
				if (b.awoken) Host.Send(b, "OnDestroy");
				Host.behaviours.Remove(b);
				Host.coroutines.RemoveAll(r => r.owner == b);
			}
			c.destroyed = true;
		}
	}

	public class GameObject : Object
	{
		internal bool m_ActiveSelf = true;
		internal bool isAsset;
		internal List<Component> components = new List<Component>();
		Transform m_Transform;

		public GameObject(string name) : this(name, true) { }

		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			components.Add(m_Transform);
			if (inScene) Host.objects.Add(this);
		}

		public Transform transform { get { return m_Transform; } }

		internal bool inScene { get { Transform t = m_Transform; while (t.m_Parent != null) t = t.m_Parent; return !t.gameObject.isAsset; } }

		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy { get { return m_ActiveSelf && (m_Transform.m_Parent == null || m_Transform.m_Parent.gameObject.activeInHierarchy); } }
		public bool active { get { return activeInHierarchy; } }

		public void SetActive(bool value)
		{
			if (value == m_ActiveSelf) return;
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			if (!was && activeInHierarchy) Activated();
			if (was && !activeInHierarchy) Deactivated();
		}

		// The object became active in a scene: Awake (first time) then OnEnable, down the hierarchy.
		internal void Activated()
		{
			if (!activeInHierarchy || !inScene) return;
			foreach (Component c in components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && b) b.Wake();
			}
			foreach (Transform child in m_Transform.children.ToArray()) child.gameObject.Activated();
		}

		// Unity stops the coroutines of an object that goes inactive.
		internal void Deactivated()
		{
			// No OnDisable is sent when an object goes inactive here, unlike Unity.
			foreach (Component c in components) Host.coroutines.RemoveAll(r => r.owner == c);
			foreach (Transform child in m_Transform.children) child.gameObject.Deactivated();
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject g in Host.objects)
				if (g.m_Name == name && g.activeInHierarchy && g.inScene) return g;
			return null;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = this;
			components.Add(c);
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null)
			{
				Host.behaviours.Add(b);
				if (activeInHierarchy && inScene) b.Wake();
			}
			return c;
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in components) if (c.GetType().Name == type) return c;
			return null;
		}

		public T[] GetComponents<T>() where T : Component
		{
			List<T> l = new List<T>();
			foreach (Component c in components) if (c is T) l.Add((T)c);
			return l.ToArray();
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			List<Component> l = new List<Component>();
			Collect(typeof(T), false, l);
			return l.Count > 0 ? (T)l[0] : null;
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> l = new List<Component>();
			Collect(type, includeInactive, l);
			return l.ToArray();
		}

		void Collect(Type type, bool includeInactive, List<Component> l)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in components) if (type.IsInstanceOfType(c)) l.Add(c);
			foreach (Transform child in m_Transform.children) child.gameObject.Collect(type, includeInactive, l);
		}

		public Camera camera { get { return GetComponent<Camera>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
	}

	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject.transform; } }

		// Engine components are plain data: a field copy is their clone.
		internal virtual Component CloneComponent() { return (Component)ShallowCopy(); }

		public T GetComponent<T>() where T : Component { return m_GameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() where T : Component { return m_GameObject.GetComponents<T>(); }
		public AudioSource audio { get { return m_GameObject.audio; } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }
	}

	public class Transform : Component
	{
		internal Transform m_Parent;
		internal List<Transform> children = new List<Transform>();
		internal Vector3 m_LocalPosition = Vector3.zero;
		internal Quaternion m_LocalRotation = Quaternion.identity;
		internal Vector3 m_LocalScale = Vector3.one;

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

		public Vector3 position
		{
			get { return m_Parent == null ? m_LocalPosition : m_Parent.localToWorldMatrix.MultiplyPoint3x4(m_LocalPosition); }
			set { m_LocalPosition = m_Parent == null ? value : m_Parent.worldToLocalMatrix.MultiplyPoint3x4(value); }
		}

		public Quaternion rotation
		{
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		public Vector3 lossyScale { get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); } }

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
				return m_Parent == null ? m : m_Parent.localToWorldMatrix * m;
			}
		}

		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

		// Unity's parent setter keeps the world position, rotation and scale.
		public Transform parent
		{
			get { return m_Parent; }
			set
			{
				Vector3 pos = position, scale = lossyScale;
				Quaternion rot = rotation;
				bool was = gameObject.activeInHierarchy;
				if (m_Parent != null) m_Parent.children.Remove(this);
				m_Parent = value;
				if (value != null) value.children.Add(this);
				position = pos;
				rotation = rot;
				Vector3 ps = value == null ? Vector3.one : value.lossyScale;
				m_LocalScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
				if (!was && gameObject.activeInHierarchy) gameObject.Activated();
				if (was && !gameObject.activeInHierarchy) gameObject.Deactivated();
			}
		}

		public void Rotate(Vector3 eulers, Space relativeTo) { m_LocalRotation = m_LocalRotation * Quaternion.Euler(eulers); }

		public void Rotate(Vector3 axis, float angle) { m_LocalRotation = m_LocalRotation * Quaternion.AngleAxis(angle, axis); }

		// Unity 4's obsolete overload: about the world axis through the own position, angle in radians.
		public void RotateAround(Vector3 axis, float angle) { rotation = Quaternion.AngleAxis(angle * Mathf.Rad2Deg, axis) * rotation; }
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (value == m_Enabled) return;
				m_Enabled = value;
				MonoBehaviour b = this as MonoBehaviour;
				// Disabling sends nothing here; Unity calls OnDisable.
				if (value && b != null && b.awoken && gameObject.activeInHierarchy) Host.Send(b, "OnEnable");
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		// Its object became active in a scene: Awake the first time, then OnEnable.
		internal void Wake()
		{
			if (!awoken) { awoken = true; Host.Send(this, "Awake"); }
			if (m_Enabled && this) Host.Send(this, "OnEnable");
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine((IEnumerator)Host.Method(GetType(), methodName, 0).Invoke(this, null));
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine();
			c.owner = this;
			c.routine = routine;
			if (c.Step()) Host.coroutines.Add(c);
			return c;
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal int frame;

		// Runs up to the next yield; false once the routine has ended.
		internal bool Step()
		{
			// The yielded value (routine.Current) is ignored: any yield, WaitForEndOfFrame
			// included, resumes at the coroutine pass of the next Frame, whereas Unity waits for
			// what was yielded, such as the end of the frame or another coroutine's finish.
			if (!routine.MoveNext()) return false;
			frame = Time.frameCount;
			return true;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}
}
