// Stand-in of the Unity engine: Camera, Light, Input, Time, Screen, Application, Resources, Debug, SystemInfo,
// RenderSettings, Graphics. Not Unity: only what Matchiiz's scripts and its host call; the host sets input and screen.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public int eventMask = -1;
		public int cullingMask = -1;

		public float aspect { get { return (float)Screen.width / Screen.height; } }
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }

		// Half the view height at distance z along the view direction.
		float HalfHeight(float z) { return orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

		// Screen: pixels from the bottom-left corner; z = distance along the camera's +z.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float h = HalfHeight(p.z);
			return new Vector3((p.x / (h * aspect) + 1f) * 0.5f * pixelWidth, (p.y / h + 1f) * 0.5f * pixelHeight, p.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float h = HalfHeight(position.z);
			Vector3 p = new Vector3((position.x / pixelWidth * 2f - 1f) * h * aspect, (position.y / pixelHeight * 2f - 1f) * h, position.z);
			return transform.position + transform.rotation * p;
		}
	}

	public enum LightType { Directional, Point }

	public class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1f;
		public float range = 10f;
		public LightType type = LightType.Point;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		Vector2 m_Position;
		TouchPhase m_Phase;

		/// <summary>
		/// fingerId is dropped here and this Touch has no fingerId property; Unity's Touch keeps
		/// it.
		/// </summary>
		public Touch(int fingerId, Vector2 position, TouchPhase phase) { m_Position = position; m_Phase = phase; }
		public Vector2 position { get { return m_Position; } }
		public TouchPhase phase { get { return m_Phase; } }
	}

	public enum KeyCode { Escape = 27 }

	// The host sets the state of each frame; positions are pixels from the bottom-left corner.
	public static class Input
	{
		static Touch[] m_Touches = new Touch[0];
		static bool m_MouseDown;
		static Vector3 m_MousePosition;
		static HashSet<KeyCode> m_Keys = new HashSet<KeyCode>();

		public static void SetTouches(params Touch[] t) { m_Touches = t ?? new Touch[0]; }
		public static int touchCount { get { return m_Touches.Length; } }
		public static Touch GetTouch(int index) { return m_Touches[index]; }

		public static void SetMouse(bool down, Vector3 position) { m_MouseDown = down; m_MousePosition = position; }
		public static bool GetMouseButton(int button) { return button == 0 && m_MouseDown; }
		public static Vector3 mousePosition { get { return m_MousePosition; } }

		public static Vector3 acceleration { get; set; }

		public static void SetKey(KeyCode key, bool down) { if (down) m_Keys.Add(key); else m_Keys.Remove(key); }
		public static bool GetKey(KeyCode key) { return m_Keys.Contains(key); }

		internal static void Reset()
		{
			m_Touches = new Touch[0];
			m_MouseDown = false;
			m_MousePosition = Vector3.zero;
			m_Keys.Clear();
			acceleration = Vector3.zero;
		}
	}

	// Advanced by Host.Frame(): 1 / targetFrameRate a frame (30 when unset).
	public static class Time
	{
		internal static double now;

		public static float time { get { return (float)now; } }
		/// <summary>
		/// Same clock as time here; in Unity it counts from the last level load.
		/// </summary>
		public static float timeSinceLevelLoad { get { return (float)now; } }
		public static int frameCount { get; internal set; }

		internal static void Reset() { now = 0; frameCount = 0; }
	}

	public static class Screen
	{
		public static int width = 800;
		public static int height = 1280;
		public static int sleepTimeout;
	}

	public enum SystemLanguage
	{
		Chinese, English, French, Japanese, Russian, Spanish
	}

	public static class Application
	{
		public static int targetFrameRate = -1;
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static bool genuine { get { return true; } }
		public static bool isEditor { get { return false; } }

		// The folder named by MATCHIIZ_DATA, else ~/.matchiiz; made when asked for.
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("MATCHIIZ_DATA");
				if (string.IsNullOrEmpty(path)) path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".matchiiz");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static void Quit() { Host.QuitRequested = true; }
		public static void OpenURL(string url) { Console.WriteLine("url " + url); }
	}

	public class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// Always true here; in Unity it turns true only once the operation has finished.
		/// </summary>
		public bool isDone { get { return true; } }
	}

	public static class Resources
	{
		// What the host registered; else a blank asset of the asked type (missing art).
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object o;
			if (Host.resources.TryGetValue(path, out o) && systemTypeInstance.IsInstanceOfType(o)) return o;
			// An unknown path gives a new blank asset here, cached under that path; Unity's
			// Resources.Load returns null for it.
			if (systemTypeInstance == typeof(Texture2D)) o = new Texture2D(4, 4);
			else if (systemTypeInstance == typeof(Material)) o = new Material(Shader.Find("Diffuse"));
			else if (systemTypeInstance == typeof(TextAsset)) o = new TextAsset(new byte[0]);
			else if (typeof(Object).IsAssignableFrom(systemTypeInstance) && !typeof(Component).IsAssignableFrom(systemTypeInstance) && systemTypeInstance != typeof(GameObject))
				o = (Object)Activator.CreateInstance(systemTypeInstance, true);
			else return null;
			o.name = path;
			Host.resources[path] = o;
			return o;
		}

		public static Object Load(string path)
		{
			Object o;
			return Host.resources.TryGetValue(path, out o) ? o : null;
		}

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	// Writes to stderr: stdout carries the host's and the bridge's lines.
	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogError(object message) { Console.Error.WriteLine("error: " + message); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}

	public static class SystemInfo
	{
		public static string graphicsDeviceVendor { get { return "stand-in"; } }
		public static int graphicsDeviceVendorID { get { return 0; } }
		public static bool supportsRenderTextures { get { return true; } }
		public static bool supportsRenderToCubemap { get { return true; } }
	}

	public static class RenderSettings
	{
		public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
		public static bool fog;
		public static Color fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
	}

	// Draws nothing: there is no screen.
	public static class Graphics
	{
		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer) { }
		public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer) { }
	}
}
