// Stand-in for Unity's art assets and renderers: Texture, Texture2D, Sprite, Shader, Material, Font, AudioClip,
// AnimationClip, RuntimeAnimatorController, ScriptableObject, Renderer, SpriteRenderer, MeshRenderer.
// Art is a blank placeholder: no pixels, only the sizes and values that scripts set and read back.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

    public class Texture : Object
    {
        internal int widthValue, heightValue;
        public virtual int width { get { return widthValue; } set { widthValue = value; } }
        public virtual int height { get { return heightValue; } set { heightValue = value; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        protected Texture() { }
    }

    public class Texture2D : Texture
    {
        Texture2D() { }
        public Texture2D(int width, int height) { widthValue = width; heightValue = height; }
        public void Apply() { }
    }

    public class Sprite : Object
    {
        Rect rectValue;
        Vector2 pivotValue;
        float ppu = 100f;
        Texture2D textureValue;

        Sprite() { }

        // pivot is given relative to the rect (0..1), as Unity's Sprite.Create takes it.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite
            {
                textureValue = texture,
                rectValue = rect,
                pivotValue = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                ppu = pixelsPerUnit
            };
        }

        public Rect rect { get { return rectValue; } }
        public Rect textureRect { get { return rectValue; } }
        public Vector2 pivot { get { return pivotValue; } }
        public float pixelsPerUnit { get { return ppu; } }
        public Vector4 border { get { return Vector4.zero; } }
        public Texture2D texture
        {
            get
            {
                if (textureValue == null) textureValue = new Texture2D((int)rectValue.width, (int)rectValue.height) { name = name };
                return textureValue;
            }
        }
        // Local bounds in world units around the pivot.
        public Bounds bounds
        {
            get
            {
                Vector2 size = rectValue.size / ppu;
                Vector2 center = (rectValue.size * 0.5f - pivotValue) / ppu;
                return new Bounds(center, new Vector3(size.x, size.y, 0f));
            }
        }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        Shader() { }
        public static Shader Find(string name)
        {
            if (!shaders.TryGetValue(name, out Shader s)) shaders[name] = s = new Shader { name = name };
            return s;
        }
        public int renderQueue { get { return 2000; } }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        Material() { shader = Shader.Find("Sprites/Default"); }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            renderQueue = source.renderQueue;
            foreach (var pair in source.values) values[pair.Key] = pair.Value;
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = -1;
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public bool HasProperty(string propertyName) { return values.ContainsKey(propertyName); }
        public void SetFloat(string propertyName, float value) { values[propertyName] = value; }
        public float GetFloat(string propertyName) { return values.TryGetValue(propertyName, out object v) && v is float f ? f : 0f; }
        public void SetInt(string propertyName, int value) { values[propertyName] = (float)value; }
        public int GetInt(string propertyName) { return (int)GetFloat(propertyName); }
        public void SetColor(string propertyName, Color value) { values[propertyName] = value; }
        public Color GetColor(string propertyName) { return values.TryGetValue(propertyName, out object v) && v is Color c ? c : Color.white; }
        public void SetVector(string propertyName, Vector4 value) { values[propertyName] = value; }
        public Vector4 GetVector(string propertyName) { return values.TryGetValue(propertyName, out object v) && v is Vector4 c ? c : Vector4.zero; }
        public void SetTexture(string propertyName, Texture value) { values[propertyName] = value; }
        public Texture GetTexture(string propertyName) { return values.TryGetValue(propertyName, out object v) ? v as Texture : null; }
    }

    public sealed class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
        public bool dynamic { get { return true; } }
        public int fontSize { get { return 0; } }
        public Material material { get; set; }
    }

    public sealed class AudioClip : Object
    {
        AudioClip() { }
        public float length { get { return 0f; } }
        public int frequency { get { return 44100; } }
        public int channels { get { return 1; } }
        public int samples { get { return 0; } }
    }

    public sealed class AnimationClip : Object
    {
        public AnimationClip() { }
        // Placeholder clips last one second.
        public float length { get { return 1f; } }
        public float frameRate { get; set; } = 60f;
        public bool legacy { get; set; }
    }

    public class RuntimeAnimatorController : Object
    {
        protected RuntimeAnimatorController() { }
        public AnimationClip[] animationClips { get { return new AnimationClip[0]; } }
    }

    public class ScriptableObject : Object
    {
        protected ScriptableObject() { }
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            foreach (string message in new[] { "Awake", "OnEnable" })
            {
                MethodInfo m = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (m == null) continue;
                try { m.Invoke(so, null); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
            return so;
        }
    }

    public class Renderer : Component
    {
        Material[] shared = new Material[0];
        [NonSerialized] bool instanced;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }

        public Material sharedMaterial
        {
            get { return shared.Length > 0 ? shared[0] : null; }
            set { shared = value == null ? new Material[0] : new[] { value }; instanced = false; }
        }
        public Material[] sharedMaterials { get { return (Material[])shared.Clone(); } set { shared = value ?? new Material[0]; instanced = false; } }
        // Like Unity: the first use of material(s) gives this renderer its own copies of the shared materials.
        public Material material
        {
            get { return materials.Length > 0 ? shared[0] : null; }
            set { sharedMaterial = value; }
        }
        public Material[] materials
        {
            get
            {
                if (!instanced)
                {
                    if (shared.Length == 0) shared = new[] { new Material(Shader.Find("Sprites/Default")) { name = "Sprites-Default" } };
                    shared = shared.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
                    instanced = true;
                }
                return (Material[])shared.Clone();
            }
            set { sharedMaterials = value; }
        }

        // World-space box around the renderer's transform (a point when it draws nothing).
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        // Seen by an enabled camera: the bounds overlap the camera's view (plain orthographic view).
        public bool isVisible
        {
            get
            {
                if (!enabled || gameObject == null || !gameObject.activeInHierarchy) return false;
                Bounds b = bounds;
                return Camera.allCameras.Any(c => (c.cullingMask & (1 << gameObject.layer)) != 0 && c.Sees(b));
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }

        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return base.bounds;
                Bounds local = sprite.bounds;
                Vector3 c = local.center;
                if (flipX) c.x = -c.x;
                if (flipY) c.y = -c.y;
                var result = new Bounds(transform.TransformPoint(c), Vector3.zero);
                Vector3 e = local.extents;
                foreach (float sx in new[] { -1f, 1f })
                    foreach (float sy in new[] { -1f, 1f })
                        result.Encapsulate(transform.TransformPoint(c + new Vector3(sx * e.x, sy * e.y, 0f)));
                return result;
            }
        }
    }

    public class MeshRenderer : Renderer { }
}
