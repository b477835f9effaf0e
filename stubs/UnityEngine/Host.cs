// Stand-in of the Unity engine: the frame loop and the host's side (not Unity API). The host program builds the scene,
// registers the assets that Resources.Load returns, then calls Frame() once per frame.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Object> pendingDestroy = new List<Object>();
		internal static Dictionary<string, Object> resources = new Dictionary<string, Object>();
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		public static bool QuitRequested;

		public static void Reset()
		{
			foreach (GameObject g in objects)
			{
				foreach (Component c in g.components) c.destroyed = true;
				g.destroyed = true;
			}
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			pendingDestroy.Clear();
			resources.Clear();
			Time.Reset();
			Random.Reset();
			Input.Reset();
			Screen.width = 800;
			Screen.height = 1280;
			Application.targetFrameRate = -1;
			Application.systemLanguage = SystemLanguage.English;
			QuitRequested = false;
		}

		// What Resources.Load(name) returns. A GameObject registered here is a prefab: an asset, out of the scene
		// (no Awake/Update, not found by GameObject.Find); register it before adding its children and scripts.
		public static void Register(string name, Object asset)
		{
			resources[name] = asset;
			if (asset is GameObject) ((GameObject)asset).isAsset = true;
		}

		public static void Frame()
		{
			Time.frameCount++;
			Time.now += 1.0 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30);
			MonoBehaviour[] list = behaviours.ToArray();
			foreach (MonoBehaviour b in list)
				if (Runs(b) && !b.started) { b.started = true; Send(b, "Start"); }
			foreach (MonoBehaviour b in list)
				if (Runs(b) && b.started) Send(b, "Update");
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (!coroutines.Contains(c) || c.frame >= Time.frameCount) continue;
				bool more;
				try { more = c.Step(); }
				catch (Exception e) { Debug.LogError(e); more = false; }
				if (!more) coroutines.Remove(c);
			}
			foreach (MonoBehaviour b in list)
				if (Runs(b) && b.started) Send(b, "LateUpdate");
			while (pendingDestroy.Count > 0)
			{
				Object o = pendingDestroy[0];
				pendingDestroy.RemoveAt(0);
				Object.DestroyImmediate(o);
			}
		}

		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (b && b.awoken && b.gameObject.activeInHierarchy && b.gameObject.inScene) Send(b, "OnApplicationPause", paused);
		}

		static bool Runs(MonoBehaviour b)
		{
			return b && b.awoken && b.m_Enabled && b.gameObject.activeInHierarchy && b.gameObject.inScene;
		}

		// Unity calls its messages by name, private ones too; a script's exception is logged and the frame goes on.
		internal static void Send(MonoBehaviour b, string message, params object[] args)
		{
			MethodInfo m = Method(b.GetType(), message, args.Length);
			if (m == null) return;
			try { m.Invoke(b, args); }
			catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
		}

		internal static MethodInfo Method(Type type, string name, int parameters)
		{
			string key = type.FullName + ":" + name + ":" + parameters;
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == parameters) { found = m; break; }
			methods[key] = found;
			return found;
		}
	}
}
