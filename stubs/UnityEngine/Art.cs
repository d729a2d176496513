// Stand-in for Unity's art assets and renderers: Sprite, Shader, Material, RuntimeAnimatorController, Renderer,
// SpriteRenderer.
// Art is a blank placeholder: no pixels, only the sizes and values that scripts set and read back.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object
    {
        Rect rectValue;
        Vector2 pivotValue;
        float ppu = 100f;

        Sprite() { }

        public Rect rect { get { return rectValue; } }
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
    }

    public class Material : Object
    {
        Material() { shader = Shader.Find("Sprites/Default"); }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            renderQueue = source.renderQueue;
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = -1;
    }

    public class RuntimeAnimatorController : Object
    {
        protected RuntimeAnimatorController() { }
    }

    public class Renderer : Component
    {
        Material[] shared = new Material[0];
        [NonSerialized] bool instanced;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        public Material[] sharedMaterials { get { return (Material[])shared.Clone(); } set { shared = value ?? new Material[0]; instanced = false; } }
        // Like Unity: the first use of materials gives this renderer its own copies of the shared materials.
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
}
