// Stand-in for UnityEngine's textures (Texture, Texture2D, RenderTexture and their formats): sizes and pixel buffers only; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        RGB565 = 7
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Depth = 1,
        ARGBHalf = 2,
        Default = 7
    }

    public enum RenderTextureReadWrite
    {
        Default = 0,
        Linear = 1,
        sRGB = 2
    }

    public partial class Texture : Object
    {
        protected int m_Width;
        protected int m_Height;

        public virtual int width
        {
            get { return m_Width; }
            set { m_Width = value; }
        }

        public virtual int height
        {
            get { return m_Height; }
            set { m_Height = value; }
        }
    }

    public partial class Texture2D : Texture
    {
        private Color[] m_Pixels;

        public TextureFormat format;

        public Texture2D(int width, int height)
            : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// The mipmap flag is ignored and no mip levels are kept. Unity allocates a mip chain when
        /// the flag is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            m_Width = width;
            m_Height = height;
            this.format = format;
            m_Pixels = new Color[Math.Max(0, width) * Math.Max(0, height)];
        }

        private void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < m_Width && y < m_Height)
            {
                m_Pixels[y * m_Width + x] = color;
            }
        }

        // Reads the active render target; nothing is ever drawn, so the area reads as opaque black.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            int w = (int)source.width;
            int h = (int)source.height;
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    SetPixel(destX + x, destY + y, new Color(0f, 0f, 0f, 1f));
                }
            }
        }

        /// <summary>
        /// An empty body. Unity uploads changed pixels to the GPU here.
        /// </summary>
        public void Apply()
        {
        }

        // There is no image encoder in the stand-in: the result is an empty byte array.
        public byte[] EncodeToJPG()
        {
            return new byte[0];
        }

    }

    public partial class RenderTexture : Texture
    {
        private static readonly List<RenderTexture> s_Pool = new List<RenderTexture>();

        public int depth;
        public RenderTextureFormat format;
        public int antiAliasing = 1;

        public static RenderTexture active;

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_Width = width;
            m_Height = height;
            this.depth = depth;
            this.format = format;
        }

        public static RenderTexture GetTemporary(int width, int height)
        {
            return GetTemporary(width, height, 0, RenderTextureFormat.Default, RenderTextureReadWrite.Default, 1);
        }

        /// <summary>
        /// readWrite is ignored and plays no part in matching a pooled texture. Unity uses it to
        /// choose sRGB or linear conversion.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer,
            RenderTextureFormat format = RenderTextureFormat.Default,
            RenderTextureReadWrite readWrite = RenderTextureReadWrite.Default, int antiAliasing = 1)
        {
            // Reuse a released texture of the same description, as Unity's pool does.
            for (int i = 0; i < s_Pool.Count; i++)
            {
                RenderTexture rt = s_Pool[i];
                if (rt != null && rt.m_Width == width && rt.m_Height == height && rt.depth == depthBuffer
                    && rt.format == format && rt.antiAliasing == antiAliasing)
                {
                    s_Pool.RemoveAt(i);
                    return rt;
                }
            }
            RenderTexture created = new RenderTexture(width, height, depthBuffer, format);
            created.antiAliasing = antiAliasing;
            return created;
        }

        /// <summary>
        /// A released texture stays in the pool until it is reused. Unity also frees temporaries
        /// that go unused for a few frames.
        /// </summary>
        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp != null && !s_Pool.Contains(temp))
            {
                s_Pool.Add(temp);
            }
        }
    }
}
