// Stand-in for UnityEngine's assets (TextAsset, Texture2D, RenderTexture, Sprite, AudioClip, Material, Shader) and ScreenCapture: blank art that holds its values, PNG files written for real.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly string m_text;

		public TextAsset(string text) { m_text = text; }

		public string text { get { return m_text; } }
	}

	public enum TextureFormat { ARGB32 = 5 }

	public class Texture : Object
	{
		// Blank until something is drawn into it; allocated on first use.
		Color[] m_pixels;

		internal Texture(int width, int height)
		{
			this.width = Math.Max(1, width);
			this.height = Math.Max(1, height);
		}

		public int width { get; }
		public int height { get; }

		internal Color[] Pixels
		{
			get { return m_pixels ?? (m_pixels = new Color[width * height]); }
			set { m_pixels = value; }
		}
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) : base(width, height) { }
		/// <summary>
		/// The format and mipChain arguments are ignored in this stub, unlike Unity, which uses
		/// them to pick the pixel format and whether mipmaps are made.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : base(width, height) { }

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			CheckBlock(x, y, blockWidth, blockHeight);
			var block = new Color[blockWidth * blockHeight];
			for (int row = 0; row < blockHeight; row++)
				Array.Copy(Pixels, (y + row) * width + x, block, row * blockWidth, blockWidth);
			return block;
		}

		public void SetPixels(Color[] colors)
		{
			if (colors == null || colors.Length != width * height)
				throw new ArgumentException("SetPixels needs " + width * height + " colors for a " + width + "x" + height + " texture");
			Pixels = (Color[])colors.Clone();
		}

		// Uploads to the graphics card in Unity; the pixels are already where they are read from.
		public void Apply() { }

		// Copies a block of the active RenderTexture (or of a blank screen) to (destX, destY).
		public void ReadPixels(Rect source, int destX, int destY)
		{
			RenderTexture from = RenderTexture.active;
			int sx = (int)source.x, sy = (int)source.y, w = (int)source.width, h = (int)source.height;
			for (int row = 0; row < h; row++)
				for (int col = 0; col < w; col++)
				{
					int tx = destX + col, ty = destY + row, fx = sx + col, fy = sy + row;
					if (tx < 0 || ty < 0 || tx >= width || ty >= height) continue;
					Color c = default(Color);
					if (from != null && fx >= 0 && fy >= 0 && fx < from.width && fy < from.height) c = from.Pixels[fy * from.width + fx];
					Pixels[ty * width + tx] = c;
				}
		}

		public byte[] EncodeToPNG() { return Png.Encode(width, height, Pixels); }

		void CheckBlock(int x, int y, int w, int h)
		{
			if (x < 0 || y < 0 || w < 0 || h < 0 || x + w > width || y + h > height)
				throw new ArgumentException("Texture rectangle is out of bounds (" + x + " + " + w + " > " + width + ") or (" + y + " + " + h + " > " + height + ")");
		}
	}

	public class RenderTexture : Texture
	{
		internal RenderTexture(int width, int height) : base(width, height) { }

		public static RenderTexture active { get; set; }

		public static RenderTexture GetTemporary(int width, int height) { return new RenderTexture(width, height); }
		/// <summary>
		/// ReleaseTemporary does nothing here, and GetTemporary always makes a new texture. Unity
		/// keeps a pool of temporary render textures and can hand a released one out again.
		/// </summary>
		public static void ReleaseTemporary(RenderTexture temp) { }
	}

	public static class Graphics
	{
		// Copies source into dest, scaled to dest's size (nearest pixel).
		public static void Blit(Texture source, RenderTexture dest)
		{
			if (source == null || dest == null) return;
			for (int y = 0; y < dest.height; y++)
				for (int x = 0; x < dest.width; x++)
					dest.Pixels[y * dest.width + x] = source.Pixels[(y * source.height / dest.height) * source.width + x * source.width / dest.width];
		}
	}

	public class Sprite : Object
	{
		Sprite() { }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			// The rect and pivot are ignored and no texture is kept: this sprite only copies the
			// texture's name. Unity's sprite shows that rectangle of the texture around the pivot.
			return new Sprite { name = texture != null ? texture.name : "" };
		}
	}

	public class AudioClip : Object
	{
		internal AudioClip(string name) { this.name = name; }
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

		internal Shader(string name) { this.name = name; }

		// Every shader "exists": a blank one named as asked.
		public static Shader Find(string name)
		{
			if (name == null) return null;
			if (!s_shaders.TryGetValue(name, out Shader s) || s == null) s_shaders[name] = s = new Shader(name);
			return s;
		}
	}

	public class Material : Object
	{
		readonly Shader m_shader;
		readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();

		public Material(Shader shader)
		{
			m_shader = shader;
			name = shader != null ? shader.name : "";
		}

		public Material(Material source)
		{
			m_shader = source.m_shader;
			name = source.name;
			m_colors = new Dictionary<string, Color>(source.m_colors);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		// Nothing here gives a material a texture.
		public Texture mainTexture { get { return null; } }

		public void SetColor(string name, Color value) { m_colors[name] = value; }
		Color GetColor(string name) { return m_colors.TryGetValue(name, out Color c) ? c : Color.white; }
	}

	public static class ScreenCapture
	{
		// Nothing is drawn, so the shot is a blank 1x1 PNG. A relative path is taken from persistentDataPath, as Unity does on a phone.
		public static void CaptureScreenshot(string filename)
		{
			File.WriteAllBytes(Path.Combine(Application.persistentDataPath, filename), Png.Encode(1, 1, new Color[1]));
		}

		/// <summary>
		/// Gives a blank texture the size of Screen, not an image of what is on screen as Unity
		/// does.
		/// </summary>
		public static Texture2D CaptureScreenshotAsTexture() { return new Texture2D(Screen.width, Screen.height); }
	}

	// A plain PNG encoder: 8-bit RGBA, no filtering, zlib-compressed.
	static class Png
	{
		static readonly uint[] s_crcTable = MakeCrcTable();

		internal static byte[] Encode(int width, int height, Color[] pixels)
		{
			var raw = new MemoryStream();
			// PNG rows run top to bottom; Unity's pixel rows run bottom to top.
			for (int y = height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < width; x++)
				{
					Color c = pixels[y * width + x];
					raw.WriteByte(ToByte(c.r));
					raw.WriteByte(ToByte(c.g));
					raw.WriteByte(ToByte(c.b));
					raw.WriteByte(ToByte(c.a));
				}
			}
			var zipped = new MemoryStream();
			using (var z = new ZLibStream(zipped, CompressionLevel.Optimal, true)) raw.WriteTo(z);

			var png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
			var header = new byte[13];
			PutUInt(header, 0, (uint)width);
			PutUInt(header, 4, (uint)height);
			header[8] = 8;  // bit depth
			header[9] = 6;  // colour type: RGBA
			Chunk(png, "IHDR", header);
			Chunk(png, "IDAT", zipped.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static byte ToByte(float v) { return (byte)Math.Round(Math.Clamp(v, 0.0f, 1.0f) * 255.0f); }

		static void Chunk(Stream s, string type, byte[] data)
		{
			var buf = new byte[4];
			PutUInt(buf, 0, (uint)data.Length);
			s.Write(buf);
			byte[] typeAndData = new byte[4 + data.Length];
			for (int i = 0; i < 4; i++) typeAndData[i] = (byte)type[i];
			Array.Copy(data, 0, typeAndData, 4, data.Length);
			s.Write(typeAndData);
			PutUInt(buf, 0, Crc(typeAndData));
			s.Write(buf);
		}

		static void PutUInt(byte[] b, int at, uint v)
		{
			b[at] = (byte)(v >> 24);
			b[at + 1] = (byte)(v >> 16);
			b[at + 2] = (byte)(v >> 8);
			b[at + 3] = (byte)v;
		}

		static uint[] MakeCrcTable()
		{
			var table = new uint[256];
			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
				table[n] = c;
			}
			return table;
		}

		static uint Crc(byte[] data)
		{
			uint c = 0xFFFFFFFFu;
			foreach (byte b in data) c = s_crcTable[(c ^ b) & 0xFF] ^ (c >> 8);
			return c ^ 0xFFFFFFFFu;
		}
	}
}
