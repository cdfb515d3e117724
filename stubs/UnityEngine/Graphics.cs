// Stand-in of the Unity engine (not the engine): textures that hold pixels, blits that copy them (no shader runs),
// cameras that see a depth picture of the boxes in front of them, meshes, lights, materials and terrain.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24
    }

    public class Texture : Object
    {
        public readonly int width, height;
        internal readonly Color[] pixels;

        internal Texture(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = Enumerable.Repeat(Color.black, width * height).ToArray();
        }

        public Color GetPixel(int x, int y)
        {
            return pixels[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && x < width && y >= 0 && y < height)
            {
                pixels[y * width + x] = color;
            }
        }

        // Nearest-pixel copy of the whole source.
        internal void CopyFrom(Texture source)
        {
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    pixels[y * width + x] = source.GetPixel(x * source.width / width, y * source.height / height);
                }
            }
        }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) : base(width, height)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : base(width, height)
        {
        }

        // Reads the active render texture's pixels in the rectangle.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    SetPixel(destX + x, destY + y, RenderTexture.active.GetPixel((int)source.x + x, (int)source.y + y));
                }
            }
        }

        /// <summary>
        /// Does nothing here. In Unity, Apply uploads the pixels set on the CPU to the GPU; this
        /// stub keeps a single pixel array that readers see at once.
        /// </summary>
        public void Apply()
        {
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        public RenderTexture(int width, int height, int depth) : base(width, height)
        {
        }

        public static RenderTexture GetTemporary(int width, int height) { return new RenderTexture(width, height, 0); }

        /// <summary>
        /// Does nothing here, unlike Unity, which returns the texture to its temporary pool.
        /// </summary>
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public static class Graphics
    {
        // What reached the screen last; the host reads it.
        public static RenderTexture screen;

        /// <summary>
        /// The material and pass are ignored here, so no shader runs, unlike Unity. A null
        /// destination makes a new texture, kept in screen, instead of drawing to the screen or the
        /// camera's target.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1)
        {
            if (dest is null)
            {
                dest = screen = new RenderTexture(source.width, source.height, 0);
            }
            dest.CopyFrom(source);
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }

        public Color GetColor(string propertyName) { return colors.TryGetValue(propertyName, out Color color) ? color : Color.black; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Color[] colors = new Color[0];
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        Mesh instance;

        // The filter's own copy, made on first use, as the engine does.
        public Mesh mesh
        {
            get { return instance ?? (instance = new Mesh { name = sharedMesh.name, vertices = sharedMesh.vertices.ToArray(), colors = sharedMesh.colors.ToArray() }); }
        }
    }

    public class Renderer : Component
    {
        /// <summary>
        /// Always a zero-size box at the object's position here; in Unity it encloses the rendered
        /// mesh in world space.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Light : Behaviour
    {
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public float farClipPlane = 1000f;
        public Rect rect = new Rect(0, 0, 1, 1);
        public int cullingMask = -1;
        public RenderTexture targetTexture;

        public static Camera main
        {
            get { return SceneManager.Live().Where(g => g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled); }
        }

        // Each active camera with an OnRenderImage behaviour hands it its picture and its target.
        internal static void RenderAll()
        {
            List<(BoxCollider box, Bounds bounds)> boxes = null;
            foreach (Camera camera in SceneManager.Live().SelectMany(g => g.GetComponents<Camera>()).Where(c => c.enabled))
            {
                foreach (MonoBehaviour effect in camera.gameObject.GetComponents<MonoBehaviour>().Where(b => b.enabled && b.GetType().GetMethod("OnRenderImage", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null))
                {
                    RenderTexture picture = camera.DepthPicture(boxes ?? (boxes = Physics.Boxes()));
                    SceneManager.Call(effect, "OnRenderImage", picture, camera.targetTexture);
                }
            }
        }

        // Each pixel: 1 - distance / farClipPlane to the first box along forward from its point on the
        // orthographic grid, black where nothing is hit. The screen's picture is 16x16.
        RenderTexture DepthPicture(List<(BoxCollider box, Bounds bounds)> boxes)
        {
            var picture = new RenderTexture(targetTexture?.width ?? 16, targetTexture?.height ?? 16, 0);
            Quaternion rotation = transform.rotation;
            Vector3 right = rotation * Vector3.right, up = rotation * Vector3.up, forward = rotation * Vector3.forward;
            float aspect = (float)picture.width / picture.height;
            for (int y = 0; y < picture.height; y++)
            {
                for (int x = 0; x < picture.width; x++)
                {
                    Vector3 origin = transform.position
                        + right * (((x + 0.5f) / picture.width * 2 - 1) * orthographicSize * aspect)
                        + up * (((y + 0.5f) / picture.height * 2 - 1) * orthographicSize);
                    float depth = Physics.Cast(boxes, origin, forward, out RaycastHit hit, farClipPlane) ? 1 - hit.distance / farClipPlane : 0;
                    picture.SetPixel(x, y, new Color(depth, depth, depth));
                }
            }
            return picture;
        }
    }

    public class TerrainData : Object
    {
        public int heightmapResolution = 33;
        public Vector3 size;
        float[,] heights;

        public float[,] GetHeights(int xBase, int yBase, int width, int height)
        {
            heights = heights ?? new float[heightmapResolution, heightmapResolution];
            var part = new float[height, width];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    part[y, x] = heights[yBase + y, xBase + x];
                }
            }
            return part;
        }

        public void SetHeights(int xBase, int yBase, float[,] values)
        {
            heights = heights ?? new float[heightmapResolution, heightmapResolution];
            for (int y = 0; y < values.GetLength(0); y++)
            {
                for (int x = 0; x < values.GetLength(1); x++)
                {
                    heights[yBase + y, xBase + x] = values[y, x];
                }
            }
        }
    }

    public class Terrain : Component
    {
        public TerrainData terrainData;
    }
}
