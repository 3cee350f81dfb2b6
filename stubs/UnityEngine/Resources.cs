// Stand-in for the Unity engine (not Unity itself): assets and Resources.Load.
//
// Resources.Load(path) reads the file under Resources/ (beside the build output; src/Resources in the
// repository) with that path and any extension, typed by its extension: .prefab -> GameObject (an asset,
// not in the scene until instantiated; format in Prefab.cs), .txt/.xml/.json/.bytes -> TextAsset,
// .wav/.ogg/.mp3 -> AudioClip, .ttf/.otf -> Font, .physicmaterial -> PhysicMaterial (plain
// "name=value" pairs), .png/.jpg -> Texture2D, .mat -> Material. No file -> null.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static partial class Resources
    {
        static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

        internal static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path)
        {
            if (s_cache.TryGetValue(path, out Object cached)) return cached;
            string dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
            string file = Directory.Exists(dir)
                ? Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path))
                : null;
            Object asset = file == null ? null : LoadFile(file);
            if (asset != null) asset.name = Path.GetFileName(path);
            s_cache[path] = asset;
            return asset;
        }

        static Object LoadFile(string file)
        {
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".prefab": return Prefab.Parse(File.ReadAllLines(file), file);
                case ".txt": case ".xml": case ".json": case ".bytes": return new TextAsset(File.ReadAllText(file));
                case ".wav": case ".ogg": case ".mp3": return new AudioClip();
                case ".ttf": case ".otf": return new Font();
                case ".png": case ".jpg": return new Texture2D(0, 0);
                case ".mat": return new Material();
                case ".physicmaterial":
                    var mat = new PhysicMaterial();
                    foreach (string pair in File.ReadAllText(file).Split(new[] { ' ', '\n', '\r', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        string[] kv = pair.Split('=');
                        float v = float.Parse(kv[1], CultureInfo.InvariantCulture);
                        if (kv[0] == "dynamicFriction") mat.dynamicFriction = v;
                        else if (kv[0] == "bounciness") mat.bounciness = v;
                    }
                    return mat;
                default: return null;
            }
        }
    }

    public partial class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; private set; }
    }

    public partial class AudioClip : Object
    {
        public float length { get { return 0f; } }
    }

    public partial class Font : Object { }

    public partial class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public partial class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public partial class Material : Object
    {

        /// <summary>Nothing is drawn, so a texture offset is not kept.</summary>
        public void SetTextureOffset(string propertyName, Vector2 offset) { }
    }

    public partial class PhysicMaterial : Object
    {
        public float dynamicFriction = 0.6f;
        public float bounciness;
    }
}
