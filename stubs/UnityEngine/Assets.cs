// Stand-in of the Unity engine: meshes, materials, shaders, textures, text assets, audio, renderers, animation and
// particles. Not Unity: only what Matchiiz's scripts and its host call. Nothing is drawn, heard or simulated (a particle
// system only emits a burst that dies out); meshes and textures keep their data, and EncodeToJPG really encodes (BitMiracle.LibJpeg.NET).
using System;
using System.Collections.Generic;
using System.IO;
using BitMiracle.LibJpeg;

namespace UnityEngine
{
	public class Mesh : Object
	{
		Color[] m_Colors = new Color[0];

		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];
		public Bounds bounds;

		public Color[] colors { get { return m_Colors; } set { m_Colors = value; } }

		public Color32[] colors32
		{
			get { Color32[] c = new Color32[m_Colors.Length]; for (int i = 0; i < c.Length; i++) c[i] = m_Colors[i]; return c; }
			set { m_Colors = new Color[value.Length]; for (int i = 0; i < value.Length; i++) m_Colors[i] = value[i]; }
		}

		public void Clear()
		{
			vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; triangles = new int[0]; m_Colors = new Color[0];
		}

		public void RecalculateBounds()
		{
			if (vertices.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
			Vector3 min = vertices[0], max = vertices[0];
			foreach (Vector3 v in vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
			bounds.SetMinMax(min, max);
		}

		public void MarkDynamic() { }
		public void Optimize() { }
	}

	public class Shader : Object
	{
		static Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

		/// <summary>
		/// Any name gives a shader here, made and cached on first use, so Find never returns null;
		/// Unity returns null for a shader it does not have.
		/// </summary>
		public static Shader Find(string name)
		{
			Shader s;
			if (!shaders.TryGetValue(name, out s)) { s = new Shader(); s.name = name; shaders[name] = s; }
			return s;
		}

		public static void WarmupAllShaders() { }
	}

	public class Material : Object
	{
		Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

		public Shader shader;
		public Color color = Color.white;
		public Texture mainTexture;
		public Vector2 mainTextureScale = Vector2.one;
		public int renderQueue = 2000;

		public Material(Shader shader) { this.shader = shader; if (shader != null) name = shader.name; }

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			color = source.color;
			mainTexture = source.mainTexture;
			mainTextureScale = source.mainTextureScale;
			renderQueue = source.renderQueue;
			offsets = new Dictionary<string, Vector2>(source.offsets);
		}

		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }

		public Vector2 GetTextureOffset(string propertyName)
		{
			Vector2 v;
			return offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero;
		}

		public void SetTextureOffset(string propertyName, Vector2 offset) { offsets[propertyName] = offset; }
	}

	public enum FilterMode { Bilinear }

	public enum TextureFormat { RGB24 = 3, ARGB32 = 5 }

	public class Texture : Object
	{
		public FilterMode filterMode = FilterMode.Bilinear;
	}

	// Keeps its pixels, row 0 at the bottom as in Unity.
	public class Texture2D : Texture
	{
		Color[] pixels;

		public int width { get; private set; }
		public int height { get; private set; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height, format, mipmap, false) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
		{
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}

		public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color; }

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			Color[] c = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++) c[j * blockWidth + i] = pixels[(y + j) * width + x + i];
			return c;
		}

		public Color32[] GetPixels32()
		{
			Color32[] c = new Color32[pixels.Length];
			for (int i = 0; i < c.Length; i++) c[i] = pixels[i];
			return c;
		}

		public void SetPixels32(Color32[] colors) { for (int i = 0; i < pixels.Length; i++) pixels[i] = colors[i]; }

		/// <summary>
		/// Empty here, since the pixels are already the texture's data; in Unity, Apply uploads the
		/// changed pixels to the GPU.
		/// </summary>
		public void Apply() { }

		// There is no screen: what is read is black.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int j = 0; j < (int)source.height; j++)
				for (int i = 0; i < (int)source.width; i++) SetPixel(destX + i, destY + j, Color.black);
		}

		public byte[] EncodeToJPG()
		{
			SampleRow[] rows = new SampleRow[height];
			for (int j = 0; j < height; j++)
			{
				byte[] row = new byte[width * 3];
				for (int i = 0; i < width; i++)
				{
					Color32 c = pixels[(height - 1 - j) * width + i];
					row[i * 3] = c.r; row[i * 3 + 1] = c.g; row[i * 3 + 2] = c.b;
				}
				rows[j] = new SampleRow(row, width, 8, 3);
			}
			using (JpegImage image = new JpegImage(rows, Colorspace.RGB))
			using (MemoryStream stream = new MemoryStream())
			{
				image.WriteJpeg(stream, new CompressionParameters { Quality = 75 });
				return stream.ToArray();
			}
		}
	}

	public class TextAsset : Object
	{
		byte[] m_Bytes;

		public TextAsset(byte[] bytes) { m_Bytes = bytes; }
		public byte[] bytes { get { return m_Bytes; } }
	}

	public class AudioClip : Object
	{
		// Seconds; the host may set it.
		public float length = 1f;
	}

	// Plays silence: isPlaying from Play() until Stop(), Pause(), or the end of a clip that does not loop.
	public class AudioSource : Behaviour
	{
		bool m_Playing;
		float m_Start, m_Time;

		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
		public float pitch = 1f;
		public float pan;

		public bool isPlaying { get { return m_Playing && clip != null && (loop || Time.time - m_Start < clip.length); } }

		public float time
		{
			get { return m_Playing ? Time.time - m_Start : m_Time; }
			set { if (m_Playing) m_Start = Time.time - value; else m_Time = value; }
		}

		public void Play() { if (m_Playing) m_Time = 0f; m_Start = Time.time - m_Time; m_Playing = true; }
		public void Pause() { if (m_Playing) { m_Time = time; m_Playing = false; } }
		public void Stop() { m_Playing = false; m_Time = 0f; }

		/// <summary>
		/// Always fills samples with zeros here; Unity gives the samples of the audio that is
		/// playing.
		/// </summary>
		public void GetOutputData(float[] samples, int channel) { Array.Clear(samples, 0, samples.Length); }
	}

	public class Renderer : Component
	{
		bool m_Instanced;
		Material m_Material;

		public bool enabled = true;
		public Bounds bounds;

		// As in Unity, reading material gives this renderer its own copy of the shared material.
		public Material material
		{
			get { if (!m_Instanced && m_Material != null) { m_Material = new Material(m_Material); m_Instanced = true; } return m_Material; }
			set { m_Material = value; m_Instanced = true; }
		}

		internal override Component CloneComponent() { Renderer r = (Renderer)base.CloneComponent(); r.m_Instanced = false; return r; }
	}

	public class MeshRenderer : Renderer
	{
	}

	public class AnimationClip : Object
	{
	}

	public class AnimationState
	{
		public bool enabled;
		public float length = 1f;
		public float time;
	}

	// Does not animate.
	public class Animation : Behaviour
	{
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		public AnimationClip clip;

		public AnimationState this[string name]
		{
			// Any name gets a new empty state here; Unity gives null for a name with no clip.
			get { AnimationState s; if (!states.TryGetValue(name, out s)) states[name] = s = new AnimationState(); return s; }
		}

		public void Rewind() { foreach (AnimationState s in states.Values) s.time = 0f; }
		public void Sample() { }

		internal override Component CloneComponent() { Animation a = (Animation)base.CloneComponent(); a.states = new Dictionary<string, AnimationState>(); return a; }
	}

	// Does not simulate: no particle is ever alive.
	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position;
			public float lifetime;
		}

		public int maxParticles = 1000;
		public float time;
		// Not simulated: Play emits a small burst whose lifetimes run down with Time, so scripts see it live and die.
		System.Collections.Generic.List<Particle> live = new System.Collections.Generic.List<Particle>();
		float last;

		public void Play()
		{
			live.Clear();
			for (int n = 0; n < 3; n++) live.Add(new Particle { position = transform.position, lifetime = 1f + n * 0.5f });
			last = Time.time;
		}
		void Step()
		{
			float dt = Time.time - last;
			last = Time.time;
			for (int n = 0; n < live.Count; n++) { Particle q = live[n]; q.lifetime -= dt; live[n] = q; }
			live.RemoveAll(q => q.lifetime <= 0);
		}
		public bool IsAlive(bool withChildren) { Step(); return live.Count > 0; }
		public int GetParticles(Particle[] particles)
		{
			Step();
			int n = System.Math.Min(live.Count, particles.Length);
			live.CopyTo(0, particles, 0, n);
			return n;
		}
		public void SetParticles(Particle[] particles, int size)
		{
			live.Clear();
			for (int n = 0; n < size; n++) if (particles[n].lifetime > 0) live.Add(particles[n]);
		}
	}

	public class ParticleEmitter : Component
	{
		public bool emit = true;
		/// <summary>
		/// Does nothing here; in Unity it advances the emitter's particles by deltaTime.
		/// </summary>
		public void Simulate(float deltaTime) { }
	}

	public class EllipsoidParticleEmitter : ParticleEmitter
	{
	}

	public class ParticleAnimator : Component
	{
	}
}
