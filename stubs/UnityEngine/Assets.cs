// Stand-in for the Unity engine: textures, materials, renderers, the camera, sound and particle
// devices (recorded for the host to show) and Resources read from the project's Resources folders.
// Not Unity's code; written from what the scripts call.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum TextureFormat { ARGB32 }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        Color[] pixels;
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            name = string.Empty;
            pixels = new Color[width * height];
        }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
        public void SetPixel(int x, int y, Color c) { pixels[y * width + x] = c; }
        /// <summary>
        /// This does nothing, whereas Unity's Apply uploads the set pixels to the graphics card.
        /// </summary>
        public void Apply() { }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
        public Material(string name) { this.name = name; }
        public Material(Material source) : this(source.name)
        {
            color = source.color;
            mainTexture = source.mainTexture;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material shared, own;

        /// <summary>The renderer's own copy of the material it was given.</summary>
        public Material material
        {
            get
            {
                if (own == null) own = shared != null ? new Material(shared) : new Material("Default");
                return own;
            }
            set { shared = value; own = null; }
        }

        internal override void CopyFrom(Component src, Func<object, object> remap)
        {
            Renderer r = (Renderer)src;
            enabled = r.enabled;
            shared = r.own ?? r.shared;
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public static Camera main
        {
            get
            {
                GameObject go = GameObject.FindGameObjectWithTag("MainCamera");
                return go ? go.camera : null;
            }
        }
    }

    public class AudioSource : Behaviour
    {
        public float pitch = 1;
        /// <summary>
        /// This only records the source's name for the host to print. Unlike Unity, nothing is
        /// heard and pitch has no effect.
        /// </summary>
        public void Play() { Host.Sounds.Add(name); }
    }

    public class ParticleEmitter : Component
    {
        public float minEmission = 10, maxEmission = 10, maxSize = 1, maxEnergy = 1;
        public void Emit() { Host.Particles.Add(name + " x" + maxEmission + " size " + maxSize + " energy " + maxEnergy); }
    }

    public class GUITexture : Behaviour
    {
        public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
    }

    /// <summary>Assets under the Resources folders, by path without extension; editor assets by path.</summary>
    public static class Resources
    {
        static Dictionary<string, Object> loaded;
        internal static readonly Dictionary<string, Object> editorAssets = new Dictionary<string, Object>();

        static Dictionary<string, Object> All()
        {
            if (loaded != null) return loaded;
            loaded = new Dictionary<string, Object>();
            string root = Path.Combine(AppContext.BaseDirectory, "Resources");
            if (!Directory.Exists(root)) return loaded;
            List<string> files = new List<string>(Directory.GetFiles(root, "*", SearchOption.AllDirectories));
            files.Sort(StringComparer.Ordinal);
            foreach (string file in files)
            {
                string key = Path.ChangeExtension(Path.GetRelativePath(root, file), null).Replace('\\', '/');
                string name = Path.GetFileNameWithoutExtension(file);
                if (file.EndsWith(".png"))
                {
                    byte[] b = File.ReadAllBytes(file);
                    // Only the width and height are read, and no pixel data is loaded, unlike
                    // Unity, which loads the whole image.
                    loaded[key] = new Texture2D(Int(b, 16), Int(b, 20)) { name = name };
                }
                else loaded[key] = new Material(name);
            }
            return loaded;
        }

        static int Int(byte[] b, int at) { return b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3]; }

        public static Object Load(string path, Type type)
        {
            Object o;
            return All().TryGetValue(path, out o) && type.IsInstanceOfType(o) ? o : null;
        }

        public static Object[] LoadAll(string path, Type type)
        {
            List<Object> list = new List<Object>();
            foreach (KeyValuePair<string, Object> pair in All())
                if (pair.Key.StartsWith(path + "/") && type.IsInstanceOfType(pair.Value)) list.Add(pair.Value);
            return list.ToArray();
        }

        public static Object LoadAssetAtPath(string path, Type type)
        {
            Object o;
            return editorAssets.TryGetValue(path, out o) && type.IsInstanceOfType(o) ? o : null;
        }
    }
}
