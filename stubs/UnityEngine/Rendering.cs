// Stand-in for Unity's rendering types: meshes, renderers, materials, textures (PNG through StbImageSharp), render textures,
// and the camera (rays at a 60 degree perspective; Render fills the target with the background colour).
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];

        /// <summary>Stand-in helper: a cube of the given size centred on its pivot.</summary>
        public static Mesh Cube(float size = 1)
        {
            float h = size / 2;
            var mesh = new Mesh { name = "Cube" };
            mesh.vertices = Enumerable.Range(0, 8).Select(i => new Vector3((i & 1) == 0 ? -h : h, (i & 2) == 0 ? -h : h, (i & 4) == 0 ? -h : h)).ToArray();
            mesh.uv = mesh.vertices.Select(v => new Vector2(v.x > 0 ? 1 : 0, v.y > 0 ? 1 : 0)).ToArray();
            mesh.triangles = new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 };
            return mesh;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public sealed class Shader : Object
    {
        /// <summary>
        /// Returns a new shader with the given name for any string. Unity's Shader.Find returns
        /// null when no shader has that name.
        /// </summary>
        public static Shader Find(string name) => new() { name = name };
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
        public Material(Shader shader) { name = shader?.name ?? ""; }
        public Material(Material source) { name = source.name; color = source.color; mainTexture = source.mainTexture; }
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum RenderTextureFormat { ARGB32 = 0, ARGBHalf = 2, Default = 7 }
    public enum RenderTextureReadWrite { Default, Linear, sRGB }

    public abstract class Texture : Object
    {
        internal Color[] pixels;
        public int width { get; protected set; }
        public int height { get; protected set; }
        protected void Allocate(int w, int h) { width = w; height = h; pixels = new Color[w * h]; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { Allocate(width, height); }
        /// <summary>
        /// The format and mipChain arguments are ignored, and every texture holds a single level of
        /// Color values.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        static int Wrap(int v, int n) => ((v % n) + n) % n;
        public Color GetPixel(int x, int y) => pixels[Wrap(y, height) * width + Wrap(x, width)];
        public void SetPixel(int x, int y, Color c) => pixels[Wrap(y, height) * width + Wrap(x, width)] = c;
        /// <summary>
        /// Does nothing, because readers use the pixel array directly. Unity's Apply uploads the
        /// changes to the GPU.
        /// </summary>
        public void Apply() { }

        /// <summary>Copies pixels from RenderTexture.active, the rect's lower-left corner to (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var rt = RenderTexture.active;
            // With no active render texture, nothing is copied. Unity reads from the screen
            // instead.
            if (rt == null) return;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y;
                    if (sx < rt.width && sy < rt.height && destX + x < width && destY + y < height)
                        pixels[(destY + y) * width + destX + x] = rt.pixels[sy * rt.width + sx];
                }
        }

        public byte[] EncodeToPNG()
        {
            var bytes = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    var c = pixels[(height - 1 - y) * width + x]; // PNG rows run top down; Unity's run bottom up
                    int i = (y * width + x) * 4;
                    bytes[i] = To8(c.r); bytes[i + 1] = To8(c.g); bytes[i + 2] = To8(c.b); bytes[i + 3] = To8(c.a);
                }
            using var ms = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WritePng(bytes, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
            return ms.ToArray();
        }

        public bool LoadImage(byte[] data)
        {
            StbImageSharp.ImageResult img;
            try { img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            Allocate(img.Width, img.Height);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int i = ((height - 1 - y) * width + x) * 4;
                    var d = img.Data;
                    pixels[y * width + x] = new Color(d[i] / 255f, d[i + 1] / 255f, d[i + 2] / 255f, d[i + 3] / 255f);
                }
            return true;
        }

        static byte To8(float v) => (byte)Math.Round(Mathf.Clamp01(v) * 255);
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public RenderTexture(int width, int height, int depth) { Allocate(width, height); }
        /// <summary>
        /// Each call makes a new texture and ignores format and readWrite, and ReleaseTemporary
        /// frees nothing. Unity pools and reuses temporary textures.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite) => new(width, height, depthBuffer);
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public static class Graphics
    {
        /// <summary>Copies the source's pixels into dest, stretched to its size.</summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
            // Takes the nearest source pixel on the CPU. Unity draws through the GPU and filters
            // by the texture's filter mode.
            for (int y = 0; y < dest.height; y++)
                for (int x = 0; x < dest.width; x++)
                    dest.pixels[y * dest.width + x] = source.pixels[(y * source.height / dest.height) * source.width + x * source.width / dest.width];
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public Color backgroundColor = new(0.19f, 0.3f, 0.47f, 0);
        public RenderTexture targetTexture;

        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        public Ray ScreenPointToRay(Vector3 pos)
        {
            float tan = MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2), aspect = (float)Screen.width / Screen.height;
            float nx = pos.x / Screen.width * 2 - 1, ny = pos.y / Screen.height * 2 - 1;
            var dir = transform.rotation * new Vector3(nx * tan * aspect, ny * tan, 1);
            return new Ray(transform.position, dir);
        }

        /// <summary>The plain stand-in renderer: fills the target with the background colour.</summary>
        public void Render()
        {
            if (targetTexture == null) return;
            Array.Fill(targetTexture.pixels, backgroundColor);
        }
    }
}
