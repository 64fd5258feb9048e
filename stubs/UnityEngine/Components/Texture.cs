// Stand-in of the Unity engine (UnityEngine.Texture, Texture2D): a size and the pixels set on it; nothing is uploaded or drawn.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    /// <summary>
    /// Apply is empty here. In Unity, Apply uploads the pixels set to the GPU; here the pixels set
    /// are kept and read whether it is called or not.
    /// </summary>
    public abstract class Texture : Object
    {
        [SerializeField] internal int m_Width;
        [SerializeField] internal int m_Height;

        public int width { get { return m_Width; } }
        public int height { get { return m_Height; } }
    }

    public sealed class Texture2D : Texture
    {
        [NonSerialized] Color[] m_Pixels;

        /// <summary>A blank 8x8 texture, such as a placeholder for art this build does not hold.</summary>
        internal Texture2D() : this(8, 8) { }

        public Texture2D(int width, int height)
        {
            m_Width = width;
            m_Height = height;
        }

        /// <summary>Rows from the bottom, as Unity orders them.</summary>
        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != m_Width * m_Height)
            {
                Debug.LogError("SetPixels called with invalid number of pixels in the array");
                return;
            }
            m_Pixels = (Color[])colors.Clone();
        }

        public void Apply() { }

        /// <summary>An RGBA PNG of the pixels set (transparent black where none were).</summary>
        public byte[] EncodeToPNG()
        {
            int w = m_Width, h = m_Height;
            byte[] raw = new byte[(w * 4 + 1) * h];
            for (int y = 0; y < h; y++)
            {
                int row = y * (w * 4 + 1);
                for (int x = 0; x < w && m_Pixels != null; x++)
                {
                    Color32 c = m_Pixels[(h - 1 - y) * w + x];
                    raw[row + 1 + x * 4] = c.r;
                    raw[row + 2 + x * 4] = c.g;
                    raw[row + 3 + x * 4] = c.b;
                    raw[row + 4 + x * 4] = c.a;
                }
            }
            MemoryStream packed = new MemoryStream();
            using (ZLibStream z = new ZLibStream(packed, CompressionLevel.Optimal, true)) z.Write(raw, 0, raw.Length);

            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] header = new byte[13];
            WriteInt(header, 0, w);
            WriteInt(header, 4, h);
            header[8] = 8;      // bits per channel
            header[9] = 6;      // RGBA
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", packed.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteInt(byte[] buffer, int at, int value)
        {
            buffer[at] = (byte)(value >> 24);
            buffer[at + 1] = (byte)(value >> 16);
            buffer[at + 2] = (byte)(value >> 8);
            buffer[at + 3] = (byte)value;
        }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] chunk = new byte[data.Length + 12];
            WriteInt(chunk, 0, data.Length);
            for (int i = 0; i < 4; i++) chunk[4 + i] = (byte)type[i];
            Array.Copy(data, 0, chunk, 8, data.Length);
            uint crc = 0xFFFFFFFFu;
            for (int i = 4; i < data.Length + 8; i++)
            {
                crc ^= chunk[i];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            WriteInt(chunk, data.Length + 8, (int)~crc);
            s.Write(chunk, 0, chunk.Length);
        }
    }
}
