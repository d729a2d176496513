// Stand-ins for the ProCamera2D extensions the scripts add to the camera (Shake, Cinematics, SpeedBasedZoom,
// ZoomToFitTargets, LimitDistance2): each keeps its settings and acts on the ProCamera2D beside it; zoom is kept as
// a size factor (1 = the camera's own size), since nothing is rendered.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    /// <summary>
    /// HalfExtents assumes a size of 5 for every camera. ProCamera2D reads the view size from the
    /// actual camera, so the extents here don't follow a changed orthographic size.
    /// </summary>
    static class View
    {
        // Half the width and height the camera sees at zoom 1: Unity's default orthographic size of 5 at the screen's aspect.
        public static Vector2 HalfExtents { get { return new Vector2(5f * Screen.width / Mathf.Max(1, Screen.height), 5f); } }

        public static float Ease(EaseType type, float t)
        {
            t = Mathf.Clamp01(t);
            switch (type)
            {
                case EaseType.EaseIn: return t * t;
                case EaseType.EaseOut: return t * (2f - t);
                case EaseType.EaseInOut: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                default: return t;
            }
        }
    }

    public class ProCamera2DShake : MonoBehaviour
    {
        static ProCamera2DShake instance;
        public static ProCamera2DShake Instance
        {
            get
            {
                if (instance == null) instance = FindObjectOfType<ProCamera2DShake>();
                return instance;
            }
        }

        public float Duration = 0.5f;
        public Vector2 Strength = new Vector2(10f, 10f);
        public int Vibrato = 10;
        public float Randomness = 0.1f;
        public float Smoothness = 0.1f;
        public float InitialAngle;
        public bool UseRandomInitialAngle = true;
        public Vector3 Rotation;
        public bool IgnoreTimeScale;

        Vector2[] points;
        float elapsed = -1f;
        Vector2 offset, velocity;
        Quaternion baseRotation;

        // Builds the shake: Vibrato points around the camera, each turned about half a turn from the last and
        // smaller by the same step, so the shake dies out at the end of Duration.
        public void Shake()
        {
            if (elapsed >= 0f) transform.localRotation = baseRotation;
            int count = Mathf.Max(1, Vibrato);
            points = new Vector2[count];
            float angle = UseRandomInitialAngle ? Random.Range(0f, 360f) : InitialAngle;
            for (int i = 0; i < count; i++)
            {
                float decay = 1f - (float)i / count;
                float rad = angle * Mathf.Deg2Rad;
                points[i] = new Vector2(Mathf.Cos(rad) * Strength.x, Mathf.Sin(rad) * Strength.y) * decay;
                angle += 180f + Random.Range(-180f, 180f) * Randomness;
            }
            baseRotation = transform.localRotation;
            offset = velocity = Vector2.zero;
            elapsed = 0f;
        }

        void Update()
        {
            if (elapsed < 0f) return;
            float dt = IgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
            elapsed += dt;
            float t = Duration > 0f ? elapsed / Duration : 1f;
            if (t >= 1f)
            {
                elapsed = -1f;
                transform.localRotation = baseRotation;
                return;
            }
            int index = Mathf.Min(points.Length - 1, (int)(t * points.Length));
            Vector2 goal = points[index];
            if (Smoothness <= 0f || dt <= 0f) offset = goal;
            else
            {
                offset.x = Mathf.SmoothDamp(offset.x, goal.x, ref velocity.x, Smoothness, float.PositiveInfinity, dt);
                offset.y = Mathf.SmoothDamp(offset.y, goal.y, ref velocity.y, Smoothness, float.PositiveInfinity, dt);
            }
            float turn = (index % 2 == 0 ? 1f : -1f) * (1f - t);
            transform.localRotation = baseRotation * Quaternion.Euler(Rotation * turn);
            ProCamera2D camera = GetComponent<ProCamera2D>();
            if (camera != null) camera.influence += offset;
        }

        void OnDestroy()
        {
            if (instance == this) instance = null;
        }
    }

    public class CinematicTarget
    {
        public Transform TargetTransform;
        public float EaseInDuration = 1f;
        public float HoldDuration = 1f;
        public float Zoom = 1f;
        public EaseType EaseType = EaseType.EaseOut;
        public string SendMessageName;
        public string SendMessageParam;
    }

    // Plays its targets in order (ease to each, send its message, hold), then eases back to the ProCamera2D targets.
    public class ProCamera2DCinematics : MonoBehaviour
    {
        public List<CinematicTarget> CinematicTargets = new List<CinematicTarget>();
        public float EndDuration = 1f;
        /// <summary>
        /// Only kept here and never read. ProCamera2D's cinematics show letterbox bars while they
        /// play when this is set.
        /// </summary>
        public bool UseLetterbox = true;

        internal float zoom = 1f;
        bool playing;
        Coroutine routine;
        Vector2 current;

        public void AddCinematicTarget(Transform targetTransform, float easeInDuration = 1f, float holdDuration = 1f, float zoom = 1f,
            EaseType easeType = EaseType.EaseOut, string sendMessageName = "", string sendMessageParam = "")
        {
            CinematicTargets.Add(new CinematicTarget
            {
                TargetTransform = targetTransform, EaseInDuration = easeInDuration, HoldDuration = holdDuration, Zoom = zoom,
                EaseType = easeType, SendMessageName = sendMessageName, SendMessageParam = sendMessageParam
            });
        }

        public void Play()
        {
            if (playing) return;
            playing = true;
            current = transform.position;
            routine = StartCoroutine(PlayTargets());
        }

        public void Stop()
        {
            if (!playing) return;
            if (routine != null) StopCoroutine(routine);
            routine = StartCoroutine(GoBack());
        }

        IEnumerator PlayTargets()
        {
            for (int i = 0; i < CinematicTargets.Count; i++)
            {
                CinematicTarget target = CinematicTargets[i];
                if (target.TargetTransform == null) continue;
                Vector2 from = current;
                float fromZoom = zoom;
                for (float time = 0f; time < target.EaseInDuration; time += Time.deltaTime)
                {
                    float k = View.Ease(target.EaseType, time / target.EaseInDuration);
                    Place(Vector2.Lerp(from, target.TargetTransform.position, k));
                    zoom = Mathf.Lerp(fromZoom, target.Zoom, k);
                    yield return null;
                }
                zoom = target.Zoom;
                Place(target.TargetTransform.position);
                if (!string.IsNullOrEmpty(target.SendMessageName))
                    target.TargetTransform.gameObject.SendMessage(target.SendMessageName, target.SendMessageParam, SendMessageOptions.DontRequireReceiver);
                for (float time = 0f; time < target.HoldDuration; time += Time.deltaTime)
                {
                    if (target.TargetTransform != null) Place(target.TargetTransform.position);
                    yield return null;
                }
            }
            yield return GoBack();
        }

        IEnumerator GoBack()
        {
            ProCamera2D camera = GetComponent<ProCamera2D>();
            Vector2 from = current;
            float fromZoom = zoom;
            for (float time = 0f; time < EndDuration; time += Time.deltaTime)
            {
                Vector2 goal = current;
                if (camera != null) camera.FollowPoint(out goal);
                float k = View.Ease(EaseType.EaseOut, time / EndDuration);
                Place(Vector2.Lerp(from, goal, k));
                zoom = Mathf.Lerp(fromZoom, 1f, k);
                yield return null;
            }
            Finish();
        }

        void Place(Vector2 point)
        {
            current = point;
            ProCamera2D camera = GetComponent<ProCamera2D>();
            if (camera != null && camera.isActiveAndEnabled) camera.positionOverride = point;
            else transform.position = new Vector3(point.x, point.y, transform.position.z);
        }

        void Finish()
        {
            playing = false;
            routine = null;
            zoom = 1f;
            ProCamera2D camera = GetComponent<ProCamera2D>();
            if (camera != null) camera.positionOverride = null;
        }

        void OnDisable()
        {
            if (playing) Finish();
        }
    }

    // Zooms out as the camera moves faster than CamVelocityForZoomIn, up to MaxZoomOutAmount at CamVelocityForZoomOut,
    // and back in (down to 1 / MaxZoomInAmount) when it is slower.
    public class ProCamera2DSpeedBasedZoom : MonoBehaviour
    {
        public float CamVelocityForZoomOut = 5f;
        public float CamVelocityForZoomIn = 2f;
        public float ZoomInSpeed = 2f;
        public float ZoomOutSpeed = 2f;
        public float ZoomInSmoothness = 1f;
        public float ZoomOutSmoothness = 1f;
        public float MaxZoomInAmount = 2f;
        public float MaxZoomOutAmount = 2f;

        internal float zoom = 1f;
        float zoomVelocity;
        Vector2 lastPosition;
        bool measured;

        void LateUpdate()
        {
            if (Time.deltaTime <= 0f) return;
            Vector2 position = transform.position;
            float speed = measured ? (position - lastPosition).magnitude / Time.deltaTime : 0f;
            lastPosition = position;
            measured = true;
            float goal = speed <= CamVelocityForZoomIn
                ? 1f / Mathf.Max(MaxZoomInAmount, 0.0001f)
                : Mathf.Lerp(1f, MaxZoomOutAmount, Mathf.InverseLerp(CamVelocityForZoomIn, CamVelocityForZoomOut, speed));
            bool zoomingOut = goal > zoom;
            zoom = Mathf.SmoothDamp(zoom, goal, ref zoomVelocity, zoomingOut ? ZoomOutSmoothness : ZoomInSmoothness,
                zoomingOut ? ZoomOutSpeed : ZoomInSpeed, Time.deltaTime);
        }
    }

    // Zooms out (up to MaxZoomOutAmount) so that every camera target stays in view.
    public class ProCamera2DZoomToFitTargets : MonoBehaviour
    {
        public float MaxZoomOutAmount = 2f;

        internal float zoom = 1f;
        float zoomVelocity;

        void LateUpdate()
        {
            ProCamera2D camera = GetComponent<ProCamera2D>();
            if (camera == null || Time.deltaTime <= 0f) return;
            Vector2 center = transform.position;
            Vector2 half = View.HalfExtents;
            float needed = 1f;
            foreach (CameraTarget target in camera.CameraTargets)
            {
                if (target.TargetTransform == null || (target.influenceH <= 0f && target.influenceV <= 0f)) continue;
                Vector2 d = (Vector2)target.TargetTransform.position - center;
                needed = Mathf.Max(needed, Mathf.Abs(d.x) / half.x, Mathf.Abs(d.y) / half.y);
            }
            // The smoothing is fixed at half a second here, and there is no border around the
            // targets. ProCamera2D's version has its own zoom-in and zoom-out smoothness and
            // borders.
            zoom = Mathf.SmoothDamp(zoom, Mathf.Min(needed, MaxZoomOutAmount), ref zoomVelocity, 0.5f, float.PositiveInfinity, Time.deltaTime);
        }
    }

    // Keeps the point the camera follows within 80% of the view from the camera's centre, so fast targets never leave the view.
    public class ProCamera2DLimitDistance2 : MonoBehaviour
    {
        const float Limit = 0.8f;

        void LateUpdate()
        {
            ProCamera2D camera = GetComponent<ProCamera2D>();
            if (camera == null || !camera.isActiveAndEnabled || camera.positionOverride.HasValue) return;
            if (!camera.FollowPoint(out Vector2 goal)) return;
            Vector3 position = transform.position;
            Vector2 max = View.HalfExtents * Limit;
            position.x = Mathf.Clamp(position.x, goal.x - max.x, goal.x + max.x);
            position.y = Mathf.Clamp(position.y, goal.y - max.y, goal.y + max.y);
            transform.position = position;
        }
    }
}
