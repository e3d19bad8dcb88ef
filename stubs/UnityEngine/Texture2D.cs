// Stand-in for the engine: textures held in memory, with PNG encoding and decoding.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    /// <summary>Pixels row by row from the bottom, as the engine stores them.</summary>
    public class Texture2D : Texture
    {
        private Color[] pixels;

        public Texture2D(int width, int height, TextureFormat textureFormat = TextureFormat.RGBA32, bool mipChain = false)
        {
            SetSize(width, height);
        }

        private void SetSize(int newWidth, int newHeight)
        {
            width = newWidth;
            height = newHeight;
            pixels = new Color[newWidth * newHeight];
        }

        public Color GetPixel(int x, int y) => pixels[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)];

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height)
            {
                pixels[y * width + x] = color;
            }
        }

        public Color[] GetPixels() => (Color[])pixels.Clone();
        public void SetPixels(Color[] colors) => pixels = (Color[])colors.Clone();

        public void Apply()
        {
        }

        /// <summary>The headless screen shows nothing: the texture becomes opaque black.</summary>
        public void ReadPixels(Rect source, int destX, int destY) => Array.Fill(pixels, Color.black);

        /// <summary>An 8-bit RGBA PNG, rows unfiltered.</summary>
        public byte[] EncodeToPNG()
        {
            byte[] raw = new byte[height * (width * 4 + 1)];
            int index = 0;
            for (int y = height - 1; y >= 0; y--)
            {
                index++;
                for (int x = 0; x < width; x++)
                {
                    Color p = pixels[y * width + x];
                    foreach (float channel in new[] { p.r, p.g, p.b, p.a })
                    {
                        raw[index++] = (byte)Mathf.RoundToInt(Mathf.Clamp01(channel) * 255f);
                    }
                }
            }

            MemoryStream compressed = new MemoryStream();
            using (ZLibStream zlib = new ZLibStream(compressed, CompressionLevel.Optimal, true))
            {
                zlib.Write(raw, 0, raw.Length);
            }

            byte[] header = new byte[13];
            WriteInt(header, 0, width);
            WriteInt(header, 4, height);
            header[8] = 8;
            header[9] = 6;
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", compressed.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        /// <summary>Reads PNGs as EncodeToPNG writes them (8-bit RGBA, unfiltered) and takes their size.</summary>
        public bool LoadImage(byte[] data)
        {
            MemoryStream idat = new MemoryStream();
            int offset = 8;
            while (offset + 8 <= data.Length)
            {
                int length = ReadInt(data, offset);
                string type = Encoding.ASCII.GetString(data, offset + 4, 4);
                if (type == "IHDR")
                {
                    if (data[offset + 16] != 8 || data[offset + 17] != 6)
                    {
                        return false;
                    }

                    SetSize(ReadInt(data, offset + 8), ReadInt(data, offset + 12));
                }
                else if (type == "IDAT")
                {
                    idat.Write(data, offset + 8, length);
                }

                offset += length + 12;
            }

            idat.Position = 0;
            byte[] raw = new byte[height * (width * 4 + 1)];
            using (ZLibStream zlib = new ZLibStream(idat, CompressionMode.Decompress))
            {
                zlib.ReadExactly(raw);
            }

            int index = 0;
            for (int y = height - 1; y >= 0; y--)
            {
                if (raw[index++] != 0)
                {
                    return false;
                }

                for (int x = 0; x < width; x++, index += 4)
                {
                    pixels[y * width + x] = new Color(raw[index] / 255f, raw[index + 1] / 255f, raw[index + 2] / 255f, raw[index + 3] / 255f);
                }
            }

            return true;
        }

        private static void WriteChunk(Stream stream, string type, byte[] body)
        {
            byte[] chunk = new byte[body.Length + 12];
            WriteInt(chunk, 0, body.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
            body.CopyTo(chunk, 8);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < body.Length + 8; i++)
            {
                crc ^= chunk[i];
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }

            WriteInt(chunk, body.Length + 8, (int)~crc);
            stream.Write(chunk);
        }

        private static void WriteInt(byte[] buffer, int offset, int value)
        {
            for (int i = 0; i < 4; i++)
            {
                buffer[offset + i] = (byte)(value >> (24 - 8 * i));
            }
        }

        private static int ReadInt(byte[] buffer, int offset) =>
            buffer[offset] << 24 | buffer[offset + 1] << 16 | buffer[offset + 2] << 8 | buffer[offset + 3];
    }
}
