// Stand-in for the Unity engine (not Unity's code): textures, sprites, meshes, materials, camera,
// GUI, resources and WWW, with only the members the game calls. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using StbImageSharp;

namespace UnityEngine
{
    public class Texture2D : Object
    {
        // Bottom row first, as in Unity.
        internal Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = Enumerable.Repeat(Color.white, width * height).ToArray();
        }

        public int width { get; internal set; }
        public int height { get; internal set; }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > width || y + blockHeight > height)
                throw new ArgumentException("Texture rectangle is out of bounds");
            var block = new Color[blockWidth * blockHeight];
            for (var row = 0; row < blockHeight; row++)
                Array.Copy(pixels, (y + row) * width + x, block, row * blockWidth, blockWidth);
            return block;
        }

        internal static Texture2D Decode(byte[] bytes)
        {
            var image = ImageResult.FromMemory(bytes, ColorComponents.RedGreenBlueAlpha);
            var texture = new Texture2D(image.Width, image.Height);
            for (var i = 0; i < texture.pixels.Length; i++)
            {
                var at = ((image.Height - 1 - i / image.Width) * image.Width + i % image.Width) * 4;
                var d = image.Data;
                texture.pixels[i] = new Color(d[at] / 255f, d[at + 1] / 255f, d[at + 2] / 255f, d[at + 3] / 255f);
            }
            return texture;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        /// <summary>
        /// The rect and pivot are ignored, so the sprite stands for the whole texture; Unity's
        /// sprite covers only the given rect.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
    }

    public class SpriteRenderer : Component
    {
        public Color color { get; set; } = Color.white;
    }

    // Keeps the triggers set; no animation runs.
    public class Animator : Component
    {
        readonly HashSet<string> triggers = new HashSet<string>();

        public void SetTrigger(string name) { triggers.Add(name); }
        /// <summary>
        /// Reports whether a trigger of that name was ever set; Unity's GetBool reads a bool
        /// parameter, and a trigger resets once a transition consumes it.
        /// </summary>
        public bool GetBool(string name) => triggers.Contains(name);
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors;

        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
        }

        // Reads the colour properties of a Unity .mat file.
        internal Material(string text)
        {
            colors = Regex.Matches(text, @"(\w+): \{r: ([-\d.]+), g: ([-\d.]+), b: ([-\d.]+), a: ([-\d.]+)\}").ToDictionary(
                m => m.Groups[1].Value,
                m => new Color(Number(m, 2), Number(m, 3), Number(m, 4), Number(m, 5)));
        }

        static float Number(Match m, int group) => float.Parse(m.Groups[group].Value, CultureInfo.InvariantCulture);

        public Color GetColor(string property) => colors[property];
        public void SetColor(string property, Color color) { colors[property] = color; }
    }

    public class Renderer : Component
    {
        Material shared;
        bool own;

        // Gives the renderer its own copy of the material, as in Unity.
        public Material material
        {
            get
            {
                if (!own && shared != null)
                {
                    shared = new Material(shared);
                    own = true;
                }
                return shared;
            }
            set
            {
                shared = value;
                own = false;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        Mesh shared;

        public Mesh mesh => shared ?? (shared = new Mesh());
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];

        public void Clear()
        {
            vertices = new Vector3[0];
            triangles = new int[0];
            uv = new Vector2[0];
            colors = new Color[0];
        }

        // Both only serve drawing, which the stand-in does not do.
        public void Optimize() { }
        public void RecalculateNormals() { }
    }

    // Orthographic, looking along z.
    public class Camera : Component
    {
        public float orthographicSize { get; set; } = 5;

        /// <summary>
        /// Takes the first active object with a Camera, in creation order; Unity returns the first
        /// enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => PlayerLoop.objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        float PixelsPerUnit => Screen.height / (2 * orthographicSize);

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var eye = transform.position;
            return new Vector3((p.x - eye.x) * PixelsPerUnit + Screen.width / 2f, (p.y - eye.y) * PixelsPerUnit + Screen.height / 2f, p.z - eye.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var eye = transform.position;
            return new Vector3((p.x - Screen.width / 2f) / PixelsPerUnit + eye.x, (p.y - Screen.height / 2f) / PixelsPerUnit + eye.y, p.z + eye.z);
        }
    }

    public enum TextAnchor { MiddleLeft }

    public enum FontStyle { Bold }

    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public class GUIStyle
    {
        public static GUIStyle none => new GUIStyle();

        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public GUIStyleState normal { get; } = new GUIStyleState();
        public FontStyle fontStyle { get; set; }
    }

    // Rectangles count y from the top of the screen.
    public static class GUI
    {
        public static bool RepeatButton(Rect position, Texture2D image, GUIStyle style)
        {
            var x = Input.mousePosition.x;
            var y = Screen.height - Input.mousePosition.y;
            return Input.GetMouseButton(0) && x >= position.x && x <= position.x + position.width && y >= position.y && y <= position.y + position.height;
        }

        public static void Label(Rect position, string text, GUIStyle style) { }
    }

    // Loads from the Resources folder beside the build; an asset is loaded once.
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type type)
        {
            Object asset;
            if (!loaded.TryGetValue(path, out asset))
            {
                var folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
                // GetFiles throws if the folder is missing; Unity's Load gives null for any path
                // it cannot find.
                var file = Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault();
                if (file == null) return null;
                asset = file.EndsWith(".mat") ? new Material(File.ReadAllText(file)) : Texture2D.Decode(File.ReadAllBytes(file));
                asset.name = Path.GetFileName(path);
                loaded[path] = asset;
            }
            return type.IsInstanceOfType(asset) ? asset : null;
        }
    }

    // A real HTTP GET through the proxy that http_proxy names, finished when constructed.
    public class WWW
    {
        readonly byte[] bytes = new byte[0];

        public WWW(string url)
        {
            var proxy = Environment.GetEnvironmentVariable("http_proxy");
            var handler = new HttpClientHandler { UseProxy = !string.IsNullOrEmpty(proxy), Proxy = string.IsNullOrEmpty(proxy) ? null : new WebProxy(proxy) };
            using (var client = new HttpClient(handler))
            {
                try
                {
                    var response = client.GetAsync(url).Result;
                    bytes = response.Content.ReadAsByteArrayAsync().Result;
                    if (!response.IsSuccessStatusCode)
                        error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
                catch (Exception e)
                {
                    error = e.GetBaseException().Message;
                }
            }
        }

        public string error { get; private set; }
        public string text => Encoding.UTF8.GetString(bytes);
        public Texture2D texture => Texture2D.Decode(bytes);
    }
}
