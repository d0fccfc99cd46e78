// Part of the plain stand-in of the Unity engine that runs the game's scripts outside Unity: pictures,
// sprites and materials.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum TextureFormat { RGBA32 }

    public class Texture : Object
    {
        protected int w, h;

        public virtual int width => w;
        public virtual int height => h;
    }

    public class Texture2D : Texture
    {
        private readonly Color[] pixels;

        public Texture2D(int width, int height)
        {
            if (width < 0 || height < 0) throw new ArgumentException("Texture size must not be negative.");
            w = width;
            h = height;
            pixels = new Color[width * height];
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            var result = new Color[blockWidth * blockHeight];
            for (int row = 0; row < blockHeight; row++)
                Array.Copy(pixels, (y + row) * w + x, result, row * blockWidth, blockWidth);
            return result;
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != pixels.Length)
                throw new ArgumentException("SetPixels needs exactly width*height colors.");
            Array.Copy(colors, pixels, pixels.Length);
        }

        /// <summary>
        /// Does nothing, unlike Unity, which uploads the pixels to the GPU; here the pixel array is
        /// the only copy, so SetPixels takes effect at once.
        /// </summary>
        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            var bytes = new byte[w * h * 4];
            int i = 0;
            for (int y = h - 1; y >= 0; y--)
                for (int x = 0; x < w; x++)
                {
                    Color c = pixels[y * w + x];
                    bytes[i++] = ToByte(c.r);
                    bytes[i++] = ToByte(c.g);
                    bytes[i++] = ToByte(c.b);
                    bytes[i++] = ToByte(c.a);
                }
            using var stream = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WritePng(bytes, w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }

        private static byte ToByte(float v)
        {
            if (!(v > 0f)) return 0;
            if (v > 1f) v = 1f;
            return (byte)Math.Round(v * 255f);
        }

        private void CheckBlock(int x, int y, int blockWidth, int blockHeight)
        {
            if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > w || y + blockHeight > h)
                throw new ArgumentException("Block (" + x + ", " + y + ", " + blockWidth + ", " + blockHeight +
                                            ") is not inside the " + w + "x" + h + " texture.");
        }
    }

    public class Sprite : Object
    {
        private Sprite(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            this.texture = texture;
            this.rect = rect;
            this.pivot = pivot;
            this.pixelsPerUnit = pixelsPerUnit;
        }

        public Texture2D texture { get; }
        public Rect rect { get; }
        public float pixelsPerUnit { get; }
        public Vector2 pivot { get; }

        public Bounds bounds
        {
            get
            {
                var size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
                var center = new Vector3((0.5f - pivot.x) * size.x, (0.5f - pivot.y) * size.y, 0f);
                return new Bounds(center, size);
            }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            var sprite = new Sprite(texture, rect, pivot, pixelsPerUnit);
            sprite.name = texture != null ? texture.name : "";
            return sprite;
        }

    }

    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            // Any name gives a new shader, unlike Unity, which returns null when no shader has
            // that name.
            var shader = new Shader();
            shader.name = name;
            return shader;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        private readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        private readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();

        public Material(Shader shader) { this.shader = shader; }

        public Shader shader { get; }

        public void SetTexture(string name, Texture t) { textures[name] = t; }
        public void SetTextureOffset(string name, Vector2 v) { offsets[name] = v; }
        public void SetTextureScale(string name, Vector2 v) { scales[name] = v; }
    }
}
