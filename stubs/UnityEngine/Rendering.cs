// Stand-in for Unity's rendering side: Camera (orthographic, WorldToScreenPoint), renderers whose
// isVisible means "inside the main camera's view", text meshes, fonts with a fixed glyph advance,
// and textures with real pixels that RenderTexture, Graphics and GL really scale. The screen is a
// plain background-coloured frame of Screen.width x Screen.height.
using System;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        static Camera mainCamera;
        public float orthographicSize = 5f;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 1f);

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                if (mainCamera == null || !mainCamera.gameObject.activeInHierarchy)
                    mainCamera = FindMain();
                return mainCamera;
            }
            internal set { mainCamera = value; }
        }

        static Camera FindMain() { return Engine.Active<Camera>().Find(c => c.CompareTag("MainCamera")); }

        /// <summary>
        /// Only an unrotated orthographic view is handled, centred on the camera's position with a
        /// half-height of orthographicSize. Unity applies the camera's full transform and
        /// projection, perspective included.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            float halfH = orthographicSize, halfW = orthographicSize * Screen.width / Screen.height;
            return new Vector3((p.x - c.x) / halfW * Screen.width / 2f + Screen.width / 2f,
                (p.y - c.y) / halfH * Screen.height / 2f + Screen.height / 2f, p.z - c.z);
        }

        internal bool Sees(Vector3 p)
        {
            Vector3 c = transform.position;
            return Math.Abs(p.x - c.x) <= orthographicSize * Screen.width / Screen.height && Math.Abs(p.y - c.y) <= orthographicSize;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;

        public bool isVisible
        {
            get
            {
                Camera cam = Camera.main;
                // This is true when the object's position lies in the main camera's view. Unity
                // uses the renderer's bounds and counts every camera, the editor's scene view
                // included.
                return enabled && cam != null && gameObject.activeInHierarchy && cam.Sees(transform.position);
            }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public Vector2 size = new Vector2(1, 1);
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class TrailRenderer : Renderer
    {
        public Color startColor = Color.white;
        public Color endColor = new Color(1, 1, 1, 0);
        public float startWidth;
    }

    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public struct CharacterInfo
    {
        public int advance;
    }

    public sealed class Font : Object
    {
        public int glyphAdvance = 20;

        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style)
        {
            // Every character gets the same advance and true here, where Unity gives per-glyph
            // metrics and false for a character not yet in the font texture.
            info = new CharacterInfo { advance = glyphAdvance };
            return true;
        }
    }

    public sealed class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
        public Font font;
        public int fontSize;
        public FontStyle fontStyle;
    }

    public sealed class Sprite : Object { }

    public enum TextureFormat { RGB24 = 3, ARGB32 = 5 }

    public enum FilterMode { Point, Bilinear }

    public class Texture : Object
    {
        internal Color[] pixels;
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode = FilterMode.Bilinear;

        internal Color Sample(float u, float v)
        {
            // Sampling is always bilinear because filterMode is not read here, whereas Unity
            // samples the nearest pixel with FilterMode.Point.
            float fx = Mathf.Clamp(u * width - 0.5f, 0, width - 1), fy = Mathf.Clamp(v * height - 0.5f, 0, height - 1);
            int x0 = (int)fx, y0 = (int)fy, x1 = Math.Min(x0 + 1, width - 1), y1 = Math.Min(y0 + 1, height - 1);
            float tx = fx - x0, ty = fy - y0;
            Color bottom = Color.Lerp(pixels[y0 * width + x0], pixels[y0 * width + x1], tx);
            Color top = Color.Lerp(pixels[y1 * width + x0], pixels[y1 * width + x1], tx);
            return Color.Lerp(bottom, top, ty);
        }

        internal override void DestroyNow() { pixels = null; base.DestroyNow(); }
    }

    public sealed class Texture2D : Texture
    {
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.format = format;
            Resize(width, height);
        }

        public bool Resize(int w, int h)
        {
            width = w; height = h;
            pixels = new Color[w * h];
            for (int i = 0; i < pixels.Length; i++) pixels[i] = Keep(Color.clear);
            return true;
        }

        Color Keep(Color c) { if (format == TextureFormat.RGB24) c.a = 1f; return c; }

        public Color GetPixel(int x, int y)
        {
            x = Math.Max(0, Math.Min(width - 1, x)); y = Math.Max(0, Math.Min(height - 1, y));
            return pixels[y * width + x];
        }

        public void SetPixel(int x, int y, Color c)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = Keep(c);
        }

        public Color[] GetPixels() { return (Color[])pixels.Clone(); }

        public void SetPixels(Color[] colors) { SetPixels(0, 0, width, height, colors); }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }

        /// <summary>
        /// The body is empty here, since pixel writes are seen at once, while in Unity they reach
        /// rendering only after Apply.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }

        public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, false); }

        /// <summary>Reads from the active render texture, or from the screen when none is set.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            Texture from = RenderTexture.active;
            if (from == null) from = Screen.Frame();
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                {
                    int sx = (int)source.x + i, sy = (int)source.y + j;
                    if (sx < from.width && sy < from.height) SetPixel(destX + i, destY + j, from.pixels[sy * from.width + sx]);
                }
        }
    }

    public sealed class RenderTexture : Texture
    {
        public static RenderTexture active;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width; this.height = height;
            pixels = new Color[width * height];
        }

        internal RenderTexture(int width, int height, Color fill) : this(width, height, 0)
        {
            for (int i = 0; i < pixels.Length; i++) pixels[i] = fill;
        }
    }

    public static class Graphics
    {
        public static void SetRenderTarget(RenderTexture rt) { RenderTexture.active = rt; }

        /// <summary>Scales the texture into the part of the target that the GL pixel matrix maps
        /// the rectangle to.</summary>
        public static void DrawTexture(Rect rect, Texture texture)
        {
            RenderTexture target = RenderTexture.active;
            // With no active render texture nothing is drawn, while Unity draws to the screen.
            if (target == null || texture == null || texture.pixels == null) return;
            float x0 = GL.MapX(rect.x, target), x1 = GL.MapX(rect.x + rect.width, target);
            float y0 = GL.MapY(rect.y, target), y1 = GL.MapY(rect.y + rect.height, target);
            if (x1 < x0) { float t = x0; x0 = x1; x1 = t; }
            if (y1 < y0) { float t = y0; y0 = y1; y1 = t; }
            for (int py = Math.Max(0, (int)y0); py < Math.Min(target.height, (int)Math.Ceiling(y1)); py++)
                for (int px = Math.Max(0, (int)x0); px < Math.Min(target.width, (int)Math.Ceiling(x1)); px++)
                    target.pixels[py * target.width + px] = texture.Sample((px + 0.5f - x0) / (x1 - x0), (py + 0.5f - y0) / (y1 - y0));
        }
    }

    public static class GL
    {
        static float left, right = 1, bottom, top = 1;

        public static void LoadPixelMatrix(float l, float r, float b, float t) { left = l; right = r; bottom = b; top = t; }

        internal static float MapX(float x, Texture target) { return (x - left) / (right - left) * target.width; }
        internal static float MapY(float y, Texture target) { return (y - bottom) / (top - bottom) * target.height; }

        public static void Clear(bool clearDepth, bool clearColor, Color color)
        {
            RenderTexture target = RenderTexture.active;
            if (target != null && clearColor)
                for (int i = 0; i < target.pixels.Length; i++) target.pixels[i] = color;
        }
    }
}
