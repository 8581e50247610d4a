// Stand-in for the Unity engine (renderers, materials, textures, lights, particles, Animator): they hold state; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.IO.Compression;

namespace UnityEngine.Rendering
{
	/// <summary>
	/// Renderer state is kept as plain fields and nothing is drawn. Renderer.bounds builds a world
	/// box from the size field and the transform's lossy scale and rotation. Texture2D stores Color
	/// pixels row by row, starting from the bottom row, and can write them out as a PNG.
	/// LineRenderer, Animator, ParticleSystem and MovieTexture only record the values and play
	/// states set on them.
	/// </summary>
	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public UnityEngine.Rendering.ShadowCastingMode shadowCastingMode { get; set; } = UnityEngine.Rendering.ShadowCastingMode.On;
		public bool receiveShadows { get; set; } = true;

		// Stand-in only: the local size of the drawn shape (a sprite's size in units); x and y are used.
		public Vector3 size = Vector3.one;

		Material mat;
		public Material sharedMaterial { get { return mat; } set { mat = value; } }
		/// <summary>
		/// On first use the getter creates a blank Material when none is set, and otherwise returns
		/// the same object as sharedMaterial, so edits to it reach every holder of that material.
		/// Unity's material getter instead gives this renderer its own copy of the shared material.
		/// </summary>
		public Material material { get { if (mat == null) mat = new Material(); return mat; } set { mat = value; } }

		public bool isVisible { get { return enabled && gameObject != null && gameObject.activeInHierarchy; } }

		// World box around the local rectangle size.x by size.y, centred on the position, scaled by lossyScale and rotated.
		public Bounds bounds
		{
			get
			{
				Transform t = transform;
				Vector3 s = t.lossyScale;
				float hx = Math.Abs(s.x) * size.x * 0.5f, hy = Math.Abs(s.y) * size.y * 0.5f;
				Quaternion q = t.rotation;
				Vector3 ax = q * new Vector3(hx, 0f, 0f), ay = q * new Vector3(0f, hy, 0f);
				Vector3 ext = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x), Math.Abs(ax.y) + Math.Abs(ay.y), Math.Abs(ax.z) + Math.Abs(ay.z));
				return new Bounds(t.position, ext * 2f);
			}
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public bool flipX;
		public bool flipY;
	}

	public class LineRenderer : Renderer
	{
		Vector3[] positions = new Vector3[0];
		public bool useWorldSpace = true;
		public float startWidth = 1f;
		public float endWidth = 1f;
		public Color startColor = Color.white;
		public Color endColor = Color.white;

		public int positionCount
		{
			get { return positions.Length; }
			set { Vector3[] p = new Vector3[Math.Max(0, value)]; Array.Copy(positions, p, Math.Min(p.Length, positions.Length)); positions = p; }
		}

		public void SetVertexCount(int count) { positionCount = count; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }

		// Copy on write, so that a clone made by a shallow field copy never shares the points.
		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= positions.Length) { Debug.Log("LineRenderer.SetPosition index out of bounds!"); return; }
			Vector3[] p = (Vector3[])positions.Clone();
			p[index] = position;
			positions = p;
		}
		public Vector3 GetPosition(int index) { return index >= 0 && index < positions.Length ? positions[index] : Vector3.zero; }
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;

		public Material() { }
		public Material(Material source)
		{
			if (source == null) return;
			name = source.name; color = source.color; mainTexture = source.mainTexture;
		}
	}

	public class Sprite : Object { }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture2D : Texture
	{
		Color[] pixels;
		int w, h;
		public TextureFormat format { get; private set; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			w = Math.Max(1, width); h = Math.Max(1, height); format = textureFormat;
			pixels = new Color[w * h];
		}

		public override int width { get { return w; } set { } }
		public override int height { get { return h; } set { } }

		public Color GetPixel(int x, int y)
		{
			x = Math.Clamp(x, 0, w - 1); y = Math.Clamp(y, 0, h - 1);
			return pixels[y * w + x];
		}
		public void SetPixel(int x, int y, Color c)
		{
			if (x < 0 || y < 0 || x >= w || y >= h) return;
			if (format == TextureFormat.RGB24) c.a = 1f;
			pixels[y * w + x] = c;
		}
		public Color[] GetPixels() { return (Color[])pixels.Clone(); }
		public void SetPixels(Color[] colors) { for (int i = 0; i < pixels.Length && i < colors.Length; i++) pixels[i] = colors[i]; }

		// The screen is blank: the region read becomes opaque black.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			int rw = (int)source.width, rh = (int)source.height;
			for (int y = 0; y < rh; y++)
				for (int x = 0; x < rw; x++)
					SetPixel(destX + x, destY + y, Color.black);
		}
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { ReadPixels(source, destX, destY); }

		/// <summary>
		/// Both Apply overloads are empty here, whereas Unity's Apply uploads the changed pixels to
		/// the GPU.
		/// </summary>
		public void Apply() { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }

		// A real PNG: 8-bit RGB (RGB24) or RGBA, rows top to bottom (the texture's row 0 is the bottom).
		public byte[] EncodeToPNG()
		{
			bool alpha = format != TextureFormat.RGB24;
			int bpp = alpha ? 4 : 3;
			byte[] raw = new byte[h * (1 + w * bpp)];
			int o = 0;
			for (int y = h - 1; y >= 0; y--)
			{
				raw[o++] = 0;
				for (int x = 0; x < w; x++)
				{
					Color c = pixels[y * w + x];
					raw[o++] = ToByte(c.r); raw[o++] = ToByte(c.g); raw[o++] = ToByte(c.b);
					if (alpha) raw[o++] = ToByte(c.a);
				}
			}
			MemoryStream z = new MemoryStream();
			using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw, 0, raw.Length);

			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] ihdr = new byte[13];
			WriteBE(ihdr, 0, (uint)w); WriteBE(ihdr, 4, (uint)h);
			ihdr[8] = 8; ihdr[9] = (byte)(alpha ? 6 : 2); ihdr[10] = 0; ihdr[11] = 0; ihdr[12] = 0;
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static byte ToByte(float f) { return (byte)Math.Round(Math.Clamp(f, 0f, 1f) * 255f); }

		static void WriteBE(byte[] b, int at, uint v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] len = new byte[4]; WriteBE(len, 0, (uint)data.Length);
			s.Write(len, 0, 4);
			byte[] body = new byte[4 + data.Length];
			for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
			Array.Copy(data, 0, body, 4, data.Length);
			s.Write(body, 0, body.Length);
			byte[] crc = new byte[4]; WriteBE(crc, 0, Crc32(body));
			s.Write(crc, 0, 4);
		}

		static uint[] crcTable;
		static uint Crc32(byte[] data)
		{
			if (crcTable == null)
			{
				uint[] t = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					t[n] = c;
				}
				crcTable = t;
			}
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in data) crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
			return crc ^ 0xFFFFFFFFu;
		}
	}

	public class MovieTexture : Texture
	{
		public bool isPlaying { get; private set; }
		public bool loop;
		public void Play() { isPlaying = true; }
		public void Pause() { isPlaying = false; }
		public void Stop() { isPlaying = false; }
	}

	public class Light : Behaviour
	{
		public float intensity = 1f;
		public Color color = Color.white;
		public float range = 10f;
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public bool isPaused { get; private set; }
		public bool isStopped { get { return !isPlaying && !isPaused; } }
		public void Play() { isPlaying = true; isPaused = false; }
		/// <summary>
		/// The withChildren argument is ignored by all three overloads (Play, Stop and Pause),
		/// whereas Unity's overloads also act on child particle systems when it is true.
		/// </summary>
		public void Play(bool withChildren) { Play(); }
		public void Stop() { isPlaying = false; isPaused = false; }
		public void Stop(bool withChildren) { Stop(); }
		public void Pause() { if (isPlaying) { isPlaying = false; isPaused = true; } }
		public void Pause(bool withChildren) { Pause(); }
		/// <summary>
		/// This stub has no particles to remove, whereas Unity's Clear removes all live particles.
		/// </summary>
		public void Clear() { }
	}

	// Parameters are kept in immutable dictionaries, replaced on each change, so that a clone made by a shallow
	// field copy never shares state with its original.
	public class Animator : Behaviour
	{
		ImmutableDictionary<string, bool> bools = ImmutableDictionary<string, bool>.Empty;
		ImmutableDictionary<string, int> ints = ImmutableDictionary<string, int>.Empty;
		ImmutableDictionary<string, float> floats = ImmutableDictionary<string, float>.Empty;

		public float speed = 1f;
		public bool applyRootMotion;
		// Stand-in only: the last state name given to Play.
		public string playedState;

		public void SetBool(string name, bool value) { bools = bools.SetItem(name ?? "", value); }
		public bool GetBool(string name) { return bools.TryGetValue(name ?? "", out bool v) && v; }
		public void SetInteger(string name, int value) { ints = ints.SetItem(name ?? "", value); }
		public int GetInteger(string name) { return ints.TryGetValue(name ?? "", out int v) ? v : 0; }
		public void SetFloat(string name, float value) { floats = floats.SetItem(name ?? "", value); }
		public float GetFloat(string name) { return floats.TryGetValue(name ?? "", out float v) ? v : 0f; }
		// A trigger is a bool that stays set until reset (nothing here consumes it).
		public void SetTrigger(string name) { SetBool(name, true); }
		public void ResetTrigger(string name) { SetBool(name, false); }

		public void Play(string stateName) { playedState = stateName; }
		/// <summary>
		/// The layer and normalizedTime arguments are ignored, whereas Unity's Animator uses them
		/// to choose the layer and the start point of the state.
		/// </summary>
		public void Play(string stateName, int layer) { playedState = stateName; }
		public void Play(string stateName, int layer, float normalizedTime) { playedState = stateName; }
	}
}
