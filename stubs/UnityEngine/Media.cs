// Stands in for the Unity engine's media types: AudioClip and AudioSource (nothing is heard), Texture,
// Texture2D (LoadImage reads a PNG's or JPEG's size, EncodeToPNG writes a PNG), RenderTexture, Sprite,
// SpriteRenderer and CanvasGroup.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        [SerializeField] private float m_Length;

        /// <summary>Seconds; a new clip is silent with length 0.</summary>
        public float length { get { return m_Length; } }

        /// <summary>A silent clip of lengthSamples / frequency seconds.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, m_Length = (float)lengthSamples / frequency };
        }

        /// <summary>No samples are held here, so there is nothing to free; reports success as Unity does.</summary>
        public bool UnloadAudioData() { return true; }
    }

    /// <summary>Holds its clip; nothing is heard (AudioManager times a clip by its length).</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;

        public void Play() { }
        public void Stop() { }
    }

    public class Texture : Object
    {
        [SerializeField] protected int m_Width, m_Height;

        public int width { get { return m_Width; } }
        public int height { get { return m_Height; } }
    }

    public class Texture2D : Texture
    {
        [SerializeField] private byte[] m_Png;

        public Texture2D() { }
        public Texture2D(int width, int height) { m_Width = width; m_Height = height; }

        /// <summary>Takes the size of a PNG (IHDR) or JPEG (SOF) image; other data gives Unity's 8x8
        /// error image and false.</summary>
        public bool LoadImage(byte[] data)
        {
            m_Png = null;
            if (data != null && data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                m_Width = BigEndian(data, 16, 4);
                m_Height = BigEndian(data, 20, 4);
                m_Png = (byte[])data.Clone();
                return true;
            }
            for (int i = 2; data != null && data.Length > 3 && data[0] == 0xFF && data[1] == 0xD8 && i + 9 < data.Length; )
            {
                if (data[i] != 0xFF) break;
                int marker = data[i + 1];
                if (marker == 0xFF) { i++; continue; }
                // SOF0..SOF15 except DHT (C4), JPG (C8) and DAC (CC): [length][precision][height][width]
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    m_Height = BigEndian(data, i + 5, 2);
                    m_Width = BigEndian(data, i + 7, 2);
                    return true;
                }
                i += 2 + BigEndian(data, i + 2, 2);
            }
            m_Width = m_Height = 8;
            return false;
        }

        static int BigEndian(byte[] d, int at, int count)
        {
            int v = 0;
            for (int i = 0; i < count; i++) v = (v << 8) | d[at + i];
            return v;
        }

        /// <summary>The PNG it was loaded from, else a transparent PNG of its size (at least 1x1).</summary>
        public byte[] EncodeToPNG()
        {
            if (m_Png != null) return (byte[])m_Png.Clone();
            int w = Math.Max(1, m_Width), h = Math.Max(1, m_Height);
            var raw = new byte[(w * 4 + 1) * h];   // each row: filter byte 0, then RGBA zeros
            var pixels = new MemoryStream();
            using (var z = new ZLibStream(pixels, CompressionLevel.Optimal, true)) z.Write(raw, 0, raw.Length);
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 });
            var ihdr = new byte[13];
            Put(ihdr, 0, w);
            Put(ihdr, 4, h);
            ihdr[8] = 8;   // bit depth
            ihdr[9] = 6;   // colour type RGBA
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", pixels.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Put(byte[] d, int at, int v)
        {
            d[at] = (byte)(v >> 24); d[at + 1] = (byte)(v >> 16); d[at + 2] = (byte)(v >> 8); d[at + 3] = (byte)v;
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            Put(head, 0, data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= i < 8 ? head[i] : data[i - 8];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            var tail = new byte[4];
            Put(tail, 0, (int)~crc);
            s.Write(tail, 0, 4);
        }
    }

    public class RenderTexture : Texture
    {
        /// <summary>Frees the texture's GPU memory in Unity; nothing is held on a GPU here.</summary>
        public void Release() { }
    }

    public class Sprite : Object
    {
        [SerializeField] private Rect m_Rect;

        public Rect rect { get { return m_Rect; } }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { m_Rect = rect, name = texture != null ? texture.name : "" };
        }
    }

    public class Renderer : Component { }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite m_Sprite;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;

        /// <summary>Clamped to 0..1, so stepping it by 0.05 reaches exactly 0 or 1.</summary>
        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
    }
}
