// Stand-in for Unity's Camera: draws nothing; keeps its settings and maps world, viewport and screen points with a plain
// orthographic view (orthographicSize high, orthographicSize * aspect wide, around the camera's position).
using System.Linq;

namespace UnityEngine
{
    public enum TransparencySortMode { Default = 0, Perspective = 1, Orthographic = 2, CustomAxis = 3 }

    public class Camera : Behaviour
    {
        float aspectValue = -1f;

        public static Camera main
        {
            get { return allCameras.FirstOrDefault(c => c.CompareTag("MainCamera")); }
        }
        public static Camera[] allCameras { get { return FindObjectsOfType<Camera>().OrderBy(c => c.depth).ToArray(); } }

        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public TransparencySortMode transparencySortMode { get; set; }
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public Rect pixelRect
        {
            get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
            set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
        }
        public int pixelWidth { get { return (int)pixelRect.width; } }
        public int pixelHeight { get { return (int)pixelRect.height; } }
        public float aspect
        {
            get { return aspectValue > 0f ? aspectValue : pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; }
            set { aspectValue = value; }
        }

        /// <summary>
        /// Always maps orthographically: fieldOfView is stored but never read, where Unity projects
        /// in perspective unless the camera is set to orthographic.
        /// </summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = orthographicSize, w = orthographicSize * aspect;
            return new Vector3((local.x + w) / (2f * w), (local.y + h) / (2f * h), local.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = orthographicSize, w = orthographicSize * aspect;
            var local = new Vector3(position.x * 2f * w - w, position.y * 2f * h - h, position.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

        // Whether a world box overlaps what this camera shows.
        internal bool Sees(Bounds b)
        {
            Vector3 min = WorldToViewportPoint(b.min), max = WorldToViewportPoint(b.max);
            return Mathf.Max(min.x, max.x) >= 0f && Mathf.Min(min.x, max.x) <= 1f && Mathf.Max(min.y, max.y) >= 0f && Mathf.Min(min.y, max.y) <= 1f;
        }
    }
}
