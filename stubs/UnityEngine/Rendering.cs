// Stand-in for Unity's rendering (renderers, materials, textures, sprites, cameras, particles, gizmos, screen): keeps values, draws nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public class Material : Object
	{
		public Color color = Color.white;
		Dictionary<string, float> floats = new Dictionary<string, float>();

		public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
	}

	public class Texture : Object
	{
		public virtual int width { get { return 0; } }
		public virtual int height { get { return 0; } }
	}

	public class Texture2D : Texture
	{
		int w;
		int h;
		byte[] png;

		public Texture2D(int width, int height)
		{
			w = width;
			h = height;
		}

		public override int width { get { return w; } }
		public override int height { get { return h; } }

		// Takes the size from a PNG header; the pixels are kept as given.
		public bool LoadImage(byte[] data)
		{
			// Only PNG data is accepted and no pixels are decoded; Unity's LoadImage also reads
			// JPG.
			if (data == null || data.Length < 24 || data[1] != (byte)'P' || data[2] != (byte)'N' || data[3] != (byte)'G')
			{
				return false;
			}
			w = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
			h = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			png = data;
			return true;
		}

		// The loaded PNG, or a blank (transparent) PNG of this size.
		public byte[] EncodeToPNG()
		{
			if (png != null)
			{
				return png;
			}
			MemoryStream raw = new MemoryStream();
			using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Fastest, true))
			{
				byte[] row = new byte[1 + w * 4];
				for (int y = 0; y < h; y++)
				{
					z.Write(row, 0, row.Length);
				}
			}
			MemoryStream o = new MemoryStream();
			o.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			Chunk(o, "IHDR", new byte[] { (byte)(w >> 24), (byte)(w >> 16), (byte)(w >> 8), (byte)w, (byte)(h >> 24), (byte)(h >> 16), (byte)(h >> 8), (byte)h, 8, 6, 0, 0, 0 });
			Chunk(o, "IDAT", raw.ToArray());
			Chunk(o, "IEND", new byte[0]);
			return o.ToArray();
		}

		static void Chunk(Stream o, string type, byte[] data)
		{
			byte[] body = new byte[4 + data.Length];
			Encoding.ASCII.GetBytes(type, 0, 4, body, 0);
			Array.Copy(data, 0, body, 4, data.Length);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in body)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
				{
					crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
				}
			}
			crc ^= 0xFFFFFFFF;
			int n = data.Length;
			o.Write(new byte[] { (byte)(n >> 24), (byte)(n >> 16), (byte)(n >> 8), (byte)n }, 0, 4);
			o.Write(body, 0, body.Length);
			o.Write(new byte[] { (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc }, 0, 4);
		}

		// Shelf packing into this texture, which takes the atlas size; rectangles in 0..1.
		public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize)
		{
			int x = 0, y = 0, rowHeight = 0, right = 1, top = 1;
			Rect[] px = new Rect[textures.Length];
			for (int i = 0; i < textures.Length; i++)
			{
				int tw = textures[i] == null ? 0 : textures[i].width, th = textures[i] == null ? 0 : textures[i].height;
				if (x > 0 && x + tw > maximumAtlasSize)
				{
					x = 0;
					y += rowHeight + padding;
					rowHeight = 0;
				}
				px[i] = new Rect(x, y, tw, th);
				x += tw + padding;
				rowHeight = Math.Max(rowHeight, th);
				right = Math.Max(right, x);
				top = Math.Max(top, y + th);
			}
			// No pixels are copied, so the atlas encodes as blank. Textures that overflow
			// maximumAtlasSize keep their size and can give rectangles beyond 1, where Unity
			// shrinks them to fit.
			w = Math.Min(Pow2(right), maximumAtlasSize);
			h = Math.Min(Pow2(top), maximumAtlasSize);
			png = null;
			for (int i = 0; i < px.Length; i++)
			{
				px[i] = new Rect(px[i].x / w, px[i].y / h, px[i].width / w, px[i].height / h);
			}
			return px;
		}

		static int Pow2(int n)
		{
			int p = 1;
			while (p < n)
			{
				p *= 2;
			}
			return p;
		}
	}

	public class Sprite : Object
	{
	}

	public enum TextAnchor
	{
		UpperLeft,
		UpperCenter,
		UpperRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		LowerLeft,
		LowerCenter,
		LowerRight
	}

	public class Renderer : Behaviour
	{
		[SerializeField] Material m_Material;

		public Material material
		{
			get
			{
				if (m_Material == null)
				{
					m_Material = new Material();
				}
				return m_Material;
			}
			set { m_Material = value; }
		}

		public Material sharedMaterial
		{
			// Gives the same instance as material, which is never copied here; Unity's material
			// getter makes a per-renderer copy of the shared one.
			get { return material; }
			set { m_Material = value; }
		}

		// Nothing is drawn, so nothing has a size: an empty box at the object's position.
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class LineRenderer : Renderer
	{
		[SerializeField] Vector3[] positions = new Vector3[2];

		public void SetPosition(int index, Vector3 position)
		{
			if (index >= positions.Length)
			{
				Array.Resize(ref positions, index + 1);
			}
			positions[index] = position;
		}
	}

	public class TrailRenderer : Renderer
	{
		public float startWidth = 1f;
		public float time = 5f;
	}

	public class ParticleSystem : Component
	{
		public float startSpeed = 5f;
		public float startSize = 1f;
		public float duration = 5f;
		// Unknown effects default to one shot, so waits on IsAlive end.
		public bool loop;
		public int maxParticles = 1000;
		public float emissionRate = 10f;
		public bool enableEmission = true;
		public float playbackSpeed = 1f;
		[NonSerialized] bool playing;
		[NonSerialized] float playedAt;

		public bool isPlaying { get { return playing && (loop || Time.time - playedAt < duration); } }

		public void Play()
		{
			playing = true;
			playedAt = Time.time;
		}

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem p in withChildren ? GetComponentsInChildren<ParticleSystem>() : new ParticleSystem[] { this })
			{
				p.Play();
			}
		}

		public bool IsAlive() { return isPlaying; }

		public bool IsAlive(bool withChildren)
		{
			foreach (ParticleSystem p in withChildren ? GetComponentsInChildren<ParticleSystem>() : new ParticleSystem[] { this })
			{
				if (p.isPlaying)
				{
					return true;
				}
			}
			return false;
		}
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;

		// The enabled camera tagged MainCamera.
		public static Camera main
		{
			get
			{
				foreach (Camera c in FindObjectsOfType<Camera>())
				{
					if (c.enabled && c.CompareTag("MainCamera"))
					{
						return c;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Screen is a fixed 1280 by 800, so the aspect is always 1.6 here, whereas Unity reports
		/// the real window.
		/// </summary>
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		// An orthographic camera: the ray starts on the near plane and runs along the view.
		public Ray ScreenPointToRay(Vector3 p)
		{
			float nx = p.x / Screen.width * 2f - 1f;
			float ny = p.y / Screen.height * 2f - 1f;
			Transform t = transform;
			Vector3 right = t.rotation * Vector3.right;
			Vector3 origin = t.position + right * (nx * orthographicSize * aspect) + t.up * (ny * orthographicSize) + t.forward * nearClipPlane;
			return new Ray(origin, t.forward);
		}
	}

	public static class Screen
	{
		public static int width { get { return 1280; } }
		public static int height { get { return 800; } }
	}

	public static class Gizmos
	{
		public static Color color;

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}

		public static void DrawWireCube(Vector3 center, Vector3 size)
		{
		}
	}

	public static class SystemInfo
	{
		/// <summary>
		/// A fixed value here, whereas Unity reports the device's memory.
		/// </summary>
		public static int graphicsMemorySize { get { return 1024; } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
	}

	public static class QualitySettings
	{
		public static int masterTextureLimit;
	}
}
