// Stand-in for Unity's assets and their loading (Resources, TextAsset, Texture2D, Mesh, Material,
// Shader, Font, AudioClip, AudioSource, MeshFilter/MeshRenderer). Resources.Load reads the files of
// the Resources folder beside the program; images are decoded and encoded by StbImageSharp and
// StbImageWriteSharp. Nothing is drawn or played.
using System;
using System.IO;
using System.Linq;
using System.Text;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public byte[] bytes { get; }
        public string text => Encoding.UTF8.GetString(bytes);
        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text), string.Empty) { }
        internal TextAsset(byte[] bytes, string name) { this.bytes = bytes; this.name = name; }
    }

    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public TextureWrapMode wrapMode;
    }

    public class Texture2D : Texture
    {
        byte[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new byte[width * height * 4];
        }

        /// <summary>Replaces size and pixels with a PNG or JPG image; false when the data is no image.</summary>
        public bool LoadImage(byte[] data)
        {
            try
            {
                var image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
                width = image.Width;
                height = image.Height;
                pixels = image.Data;
                return true;
            }
            catch (Exception) { return false; }
        }

        public byte[] EncodeToPNG()
        {
            using var stream = new MemoryStream();
            new ImageWriter().WritePng(pixels, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }
    }

    public class Shader : Object { }

    public class Font : Object { }

    public class AudioClip : Object { }

    public class Material : Object
    {
        public Shader shader;
        public Texture mainTexture;
        public Color color = Color.white;
        public Material(Shader shader) { this.shader = shader; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];
        public Color[] colors = new Color[0];

        public void Clear()
        {
            vertices = new Vector3[0];
            uv = new Vector2[0];
            triangles = new int[0];
            colors = new Color[0];
        }

        /// <summary>
        /// Does nothing here, whereas Unity recomputes the mesh's bounds from its vertices.
        /// </summary>
        public void RecalculateBounds() { }
    }

    public class MeshFilter : Component
    {
        Mesh m;
        public Mesh mesh => m ??= new Mesh();
    }

    public class Renderer : Component
    {
        public Material material;
    }

    public class MeshRenderer : Renderer { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying becomes true only when a clip is set and goes false again only through Stop.
        /// In Unity a clip that is not looped stops by itself at its end.
        /// </summary>
        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
    }

    public static class Resources
    {
        /// <summary>The Resources folder beside the program.</summary>
        public static string Folder = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>The asset at a path without extension, typed by its file's extension; null when there is none.</summary>
        public static Object Load(string path)
        {
            var full = Path.Combine(Folder, path);
            var dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            var file = Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)
                .FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(full));
            if (file == null) return null;
            var name = Path.GetFileNameWithoutExtension(file);
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".png":
                case ".jpg":
                    var texture = new Texture2D(1, 1) { name = name };
                    return texture.LoadImage(File.ReadAllBytes(file)) ? texture : null;
                case ".wav":
                case ".ogg":
                case ".mp3":
                    return new AudioClip { name = name };
                case ".ttf":
                case ".otf":
                    return new Font { name = name };
                case ".shader":
                    return new Shader { name = name };
                default:
                    return new TextAsset(File.ReadAllBytes(file), name);
            }
        }

        public static Object Load(string path, Type type)
        {
            var asset = Load(path);
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        /// <summary>
        /// Does nothing in this stub, whereas Unity frees the assets nothing refers to any more and
        /// returns an AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets() { }

        /// <summary>
        /// Does nothing in this stub, while Unity unloads the given asset from memory.
        /// </summary>
        public static void UnloadAsset(Object asset) { }
    }
}
