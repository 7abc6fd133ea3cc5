// Stand-in for Unity's textures (Texture, Texture2D, RenderTexture, TextureFormat): they carry only
// their size, read from the PNG or JPEG header; pixels are not kept.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

		// Takes the size from a PNG or JPEG header; false (size unchanged) for other data.
		public bool LoadImage(byte[] data)
		{
			if (data == null) return false;
			if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				width = BigEndian(data, 16, 4);
				height = BigEndian(data, 20, 4);
				return true;
			}
			if (data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8) return false;
			for (int i = 2; i + 9 < data.Length;)
			{
				if (data[i] != 0xFF) { i++; continue; }
				int marker = data[i + 1];
				if (marker == 0xFF) { i++; continue; }
				// Start-of-frame markers C0..CF, except DHT (C4), JPG (C8) and DAC (CC), hold the size.
				if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
				{
					height = BigEndian(data, i + 5, 2);
					width = BigEndian(data, i + 7, 2);
					return true;
				}
				if (marker == 0xD8 || (marker >= 0xD0 && marker <= 0xD7)) { i += 2; continue; }
				i += 2 + BigEndian(data, i + 2, 2);
			}
			return false;
		}

		static int BigEndian(byte[] d, int at, int n)
		{
			int v = 0;
			for (int k = 0; k < n; k++) v = (v << 8) | d[at + k];
			return v;
		}

		// Nothing is rendered, so there are no pixels to read or upload.
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }

		// A blank (black, opaque) RGB PNG of the texture's size.
		public byte[] EncodeToPNG()
		{
			var png = new MemoryStream();
			png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 });
			byte[] ihdr = new byte[13];
			PutBigEndian(ihdr, 0, (uint)width);
			PutBigEndian(ihdr, 4, (uint)height);
			ihdr[8] = 8; ihdr[9] = 2; // 8 bits per channel, RGB
			WriteChunk(png, "IHDR", ihdr);
			var pixels = new MemoryStream();
			using (var z = new ZLibStream(pixels, CompressionLevel.Optimal, true))
			{
				byte[] row = new byte[1 + width * 3]; // filter byte 0, then black pixels
				for (int y = 0; y < height; y++) z.Write(row);
			}
			WriteChunk(png, "IDAT", pixels.ToArray());
			WriteChunk(png, "IEND", Array.Empty<byte>());
			return png.ToArray();
		}

		static void PutBigEndian(byte[] d, int at, uint v)
		{
			d[at] = (byte)(v >> 24); d[at + 1] = (byte)(v >> 16); d[at + 2] = (byte)(v >> 8); d[at + 3] = (byte)v;
		}

		static void WriteChunk(Stream s, string type, byte[] body)
		{
			byte[] head = new byte[8];
			PutBigEndian(head, 0, (uint)body.Length);
			for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
			uint crc = 0xFFFFFFFF;
			void Crc(byte[] d, int from)
			{
				for (int i = from; i < d.Length; i++)
				{
					crc ^= d[i];
					for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
				}
			}
			Crc(head, 4);
			Crc(body, 0);
			byte[] tail = new byte[4];
			PutBigEndian(tail, 0, ~crc);
			s.Write(head); s.Write(body); s.Write(tail);
		}
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
		// The render target that ReadPixels would read from.
		public static RenderTexture active { get; set; }
	}
}
