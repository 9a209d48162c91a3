// Stand-in for Unity's rendering, plain: renderers hold materials, materials hold named values,
// cameras project points, and Graphics.Blit records what it was asked to draw. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Materials keep named values in a dictionary that the copy constructor duplicates, and
    /// Renderer uses that copy to hand out its own materials; assigning sharedMaterial or
    /// sharedMaterials makes it copy again on the next read.
    /// </summary>
    public enum FilterMode { Point, Bilinear, Trilinear }

    public class Material : Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public Texture mainTexture;

        public Material() { name = "Material"; }
        public Material(Material source)
        {
            name = source.name;
            mainTexture = source.mainTexture;
            values = new Dictionary<string, object>(source.values);
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

        public void SetInt(string name, int value) => values[name] = value;
        /// <summary>
        /// A value stored with SetFloat throws InvalidCastException when read here, since unboxing
        /// needs the exact type, while Unity converts between int and float properties.
        /// </summary>
        public int GetInt(string name) => values.TryGetValue(name, out object v) ? (int)v : 0;
        public void SetFloat(string name, float value) => values[name] = value;
        public float GetFloat(string name) => values.TryGetValue(name, out object v) ? (float)v : 0;
        public void SetColor(string name, Color value) => values[name] = value;
        public Color GetColor(string name) => values.TryGetValue(name, out object v) ? (Color)v : name == "_Color" ? Color.white : Color.black;
    }

    /// <summary>material and materials give this renderer's own copies, made on first use.</summary>
    public class Renderer : Component
    {
        Material[] shared = { new Material() };
        bool instanced;

        public bool enabled = true;

        public Material sharedMaterial { get => shared[0]; set { shared = new[] { value }; instanced = false; } }
        public Material[] sharedMaterials { get => (Material[])shared.Clone(); set { shared = (Material[])value.Clone(); instanced = false; } }

        public Material material
        {
            get { Instance(); return shared[0]; }
            set { shared = new[] { value }; instanced = true; }
        }

        public Material[] materials
        {
            get { Instance(); return (Material[])shared.Clone(); }
            set { shared = (Material[])value.Clone(); instanced = true; }
        }

        void Instance()
        {
            if (instanced) return;
            for (int i = 0; i < shared.Length; i++)
                if (shared[i] != null) shared[i] = new Material(shared[i]) { name = shared[i].name + " (Instance)" };
            instanced = true;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Sprite : Object { }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode;
    }

    /// <summary>Built by the host; plays along with its audio clip.</summary>
    public class MovieTexture : Texture
    {
        public AudioClip audioClip { get; }
        public float duration { get; }
        public bool loop;
        public bool isPlaying { get; private set; }

        public MovieTexture(int width, int height, float duration, AudioClip audioClip)
        {
            this.width = width;
            this.height = height;
            this.duration = duration;
            this.audioClip = audioClip;
        }

        public void Play() { isPlaying = true; }
        public void Pause() { isPlaying = false; }
        public void Stop() { isPlaying = false; }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height) { this.width = width; this.height = height; }

        /// <summary>
        /// Always a new texture, while Unity may return one from its pool of released temporaries.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height) => new RenderTexture(width, height);
        public static void ReleaseTemporary(RenderTexture temp) { temp.destroyed = true; }
    }

    public static class Graphics
    {
        /// <summary>Every blit asked for, in order, for the host to read; a null destination is the screen.</summary>
        public static readonly List<(Texture source, RenderTexture dest, Material mat)> blits = new List<(Texture, RenderTexture, Material)>();

        public static void Blit(Texture source, RenderTexture dest) => blits.Add((source, dest, null));
        public static void Blit(Texture source, RenderTexture dest, Material mat) => blits.Add((source, dest, mat));
    }

    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5;
        public float fieldOfView = 60;

        /// <summary>The enabled camera on an active object tagged MainCamera.</summary>
        public static Camera main => Host.Live<Camera>().Find(c => c.gameObject.tag == "MainCamera");

        /// <summary>
        /// Always the full screen, unlike Unity, which scales it by the camera's viewport rect.
        /// </summary>
        public Rect pixelRect => new Rect(0, 0, Screen.width, Screen.height);
        public float aspect => (float)Screen.width / Screen.height;

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = orthographic ? orthographicSize : local.z * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            float sx = local.x / (halfHeight * aspect), sy = local.y / halfHeight;
            return new Vector3((sx * 0.5f + 0.5f) * Screen.width, (sy * 0.5f + 0.5f) * Screen.height, local.z);
        }
    }

    /// <summary>Keeps the parameters the scripts set, for the host to read.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public float speed = 1;

        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0;
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
    }

    /// <summary>Editor drawing; nothing is drawn here.</summary>
    public static class Gizmos
    {
        public static Color color;
        public static void DrawRay(Vector3 from, Vector3 direction) { }
    }

    public static class GUI
    {
        /// <summary>The labels the host pressed for the next OnGUI pass.</summary>
        public static readonly HashSet<string> pressed = new HashSet<string>();

        public static bool Button(Rect position, string text) => pressed.Contains(text);
        public static void Label(Rect position, string text) { }
    }
}
