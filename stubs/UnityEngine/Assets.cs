// Stand-in of Unity's assets (Resources, AssetBundle, TextAsset, textures, sprites, materials, shaders, meshes, audio clips): text is read from files, art is a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly string[] textExtensions = { "", ".txt", ".json", ".bytes" };

        // A text file under StandIn.resourcesFolder (path, or with .txt/.json/.bytes) is a TextAsset;
        // otherwise a prefab (see StandIn.LoadPrefab); otherwise null.
        public static Object Load(string path)
        {
            return (Object)LoadText(StandIn.resourcesFolder, path) ?? StandIn.LoadPrefab(path);
        }

        // As Load for TextAsset and GameObject; other asset types (art) are a blank placeholder.
        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) == typeof(TextAsset)) return LoadText(StandIn.resourcesFolder, path) as T;
            if (typeof(T) == typeof(GameObject) || typeof(T) == typeof(Object)) return Load(path) as T;
            return Placeholder(typeof(T), path) as T;
        }

        // A whole sheet: as many blank frames as the map's berry sheet is indexed by (BerryInMap).
        public static T[] LoadAll<T>(string path) where T : Object
        {
            return BlankSheet<T>(path, 512);
        }

        public static void UnloadUnusedAssets() { }

        internal static TextAsset LoadText(string folder, string path)
        {
            foreach (string ext in textExtensions)
            {
                string file = Path.Combine(folder, path + ext);
                if (File.Exists(file))
                    return new TextAsset { m_Name = Path.GetFileNameWithoutExtension(file), m_Text = File.ReadAllText(file) };
            }
            return null;
        }

        internal static Object Placeholder(Type t, string name)
        {
            if (t == typeof(GameObject)) return StandIn.NewTemplate(name);
            Object o = (Object)Activator.CreateInstance(t, true);
            o.m_Name = name;
            return o;
        }

        // A sprite sheet as the scripts index one: 16 frames (4 directions x 4 steps), each blank.
        internal static T[] BlankSheet<T>(string name, int frames = 16) where T : Object
        {
            return Enumerable.Range(0, frames).Select(i => (T)Placeholder(typeof(T), name + "_" + i)).ToArray();
        }
    }

    public class TextAsset : Object
    {
        internal string m_Text;
        public string text { get { return m_Text; } }
    }

    // A folder is a bundle: a TextAsset is the file of that name in it; other assets are blank placeholders.
    // A file (ResMgr checks File.Exists first) is a bundle whose assets are all blank placeholders.
    public class AssetBundle : Object
    {
        internal string m_Folder;

        internal AssetBundle() { }

        public static AssetBundle LoadFromFile(string path)
        {
            if (!Directory.Exists(path) && !File.Exists(path)) return null;
            return new AssetBundle { m_Folder = path, m_Name = Path.GetFileName(path) };
        }

        public Object LoadAsset(string name)
        {
            if (name == "AssetBundleManifest") return new AssetBundleManifest { m_Name = name };
            return (Object)Resources.LoadText(m_Folder, name) ?? StandIn.NewTemplate(Path.GetFileNameWithoutExtension(name));
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            if (typeof(T) == typeof(TextAsset)) return Resources.LoadText(m_Folder, name) as T;
            if (typeof(T) == typeof(Object)) return LoadAsset(name) as T;
            return Resources.Placeholder(typeof(T), name) as T;
        }

        public T[] LoadAllAssets<T>() where T : Object
        {
            if (typeof(T) == typeof(TextAsset) && Directory.Exists(m_Folder))
                return Directory.GetFiles(m_Folder).Select(f => Resources.LoadText(m_Folder, Path.GetFileName(f)) as T).ToArray();
            return Resources.BlankSheet<T>(m_Name);
        }

        public T[] LoadAssetWithSubAssets<T>(string name) where T : Object
        {
            return Resources.BlankSheet<T>(name);
        }

        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public class AssetBundleManifest : Object
    {
        internal AssetBundleManifest() { }

        // No bundle depends on another here.
        public string[] GetAllDependencies(string assetBundleName) { return new string[0]; }
    }

    public class Texture : Object
    {
        internal int m_Width, m_Height;
        public int width { get { return m_Width; } set { m_Width = value; } }
        public int height { get { return m_Height; } set { m_Height = value; } }
    }

    public class Texture2D : Texture
    {
        internal Texture2D() { }
    }

    public enum RenderTextureFormat { Default = 7 }

    public class RenderTexture : Texture
    {
        internal readonly int m_Depth;
        internal readonly RenderTextureFormat m_Format;

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_Width = width;
            m_Height = height;
            m_Depth = depth;
            m_Format = format;
        }

        public int antiAliasing { get; set; } = 1;
        public bool Create() { return true; }
        public void Release() { }
    }

    public sealed class Sprite : Object
    {
        internal Sprite() { }
    }

    public class Shader : Object
    {
        internal Shader() { }
        public static Shader Find(string name) { return new Shader { m_Name = name }; }
    }

    public class Material : Object
    {
        internal readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();

        public Material(Shader shader) { this.shader = shader; }

        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public int renderQueue { get; set; }
        public void SetFloat(string name, float value) { m_Floats[name] = value; }
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        public void SetColor(string name, Color value) { m_Colors[name] = value; }
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; }
        public Vector2[] uv { get; set; }
        public int[] triangles { get; set; }
    }

    public sealed class AudioClip : Object
    {
        internal AudioClip() { }
    }
}
