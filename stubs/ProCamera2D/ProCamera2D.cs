// Stand-in for the ProCamera2D plug-in's core (Com.LuisPedroFonseca.ProCamera2D): a camera component that follows a
// weighted set of targets, each fading in or out over a duration; no rendering, it only moves its own transform.
using System.Collections.Generic;
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    public enum EaseType { EaseInOut, EaseOut, EaseIn, Linear }

    public class CameraTarget
    {
        /// <summary>
        /// The plug-in's CameraTarget has public TargetInfluenceH, TargetInfluenceV and
        /// TargetOffset fields; here they are internal, so outside scripts can set only
        /// TargetTransform directly.
        /// </summary>
        public Transform TargetTransform;
        internal float influenceH, influenceV;
        internal Vector2 offset;
        internal float fromH, fromV, toH, toV, fadeTime, fadeDuration;
        internal bool removeWhenFaded;
    }

    /// <summary>
    /// The plug-in's class requires a Camera component on its object; this stub sets no such
    /// requirement and moves any transform.
    /// </summary>
    public class ProCamera2D : MonoBehaviour
    {
        static ProCamera2D instance;
        public static ProCamera2D Instance
        {
            get
            {
                if (instance == null) instance = FindObjectOfType<ProCamera2D>();
                return instance;
            }
        }

        public List<CameraTarget> CameraTargets = new List<CameraTarget>();
        public float HorizontalFollowSmoothness = 0.15f;
        public float VerticalFollowSmoothness = 0.15f;
        public Vector2 OverallOffset;
        public bool CenterTargetOnStart;

        internal Vector2? positionOverride;   // set by Cinematics while it drives the camera
        internal Vector2 influence;           // offsets the extensions (Shake) add for this frame
        Vector2 appliedInfluence;
        float velocityX, velocityY;

        void Awake()
        {
            if (instance == null) instance = this;
        }

        void Start()
        {
            if (CenterTargetOnStart && FollowPoint(out Vector2 point))
                transform.position = new Vector3(point.x, point.y, transform.position.z);
        }

        public CameraTarget AddCameraTarget(Transform targetTransform, float targetInfluenceH = 1f, float targetInfluenceV = 1f,
            float duration = 0f, Vector2 targetOffset = default)
        {
            var target = new CameraTarget { TargetTransform = targetTransform, offset = targetOffset };
            CameraTargets.Add(target);
            Fade(target, targetInfluenceH, targetInfluenceV, duration, false);
            return target;
        }

        public void AddCameraTargets(IList<Transform> targetsTransforms, float targetsInfluenceH = 1f, float targetsInfluenceV = 1f,
            float duration = 0f, Vector2 targetOffset = default)
        {
            foreach (Transform t in targetsTransforms) AddCameraTarget(t, targetsInfluenceH, targetsInfluenceV, duration, targetOffset);
        }

        public void RemoveCameraTarget(Transform targetTransform, float duration = 0f)
        {
            foreach (CameraTarget target in CameraTargets.ToArray())
                if (target.TargetTransform == targetTransform) Fade(target, 0f, 0f, duration, true);
        }

        public void RemoveAllCameraTargets(float duration = 0f)
        {
            foreach (CameraTarget target in CameraTargets.ToArray()) Fade(target, 0f, 0f, duration, true);
        }

        void Fade(CameraTarget target, float h, float v, float duration, bool remove)
        {
            target.fromH = target.influenceH;
            target.fromV = target.influenceV;
            target.toH = h;
            target.toV = v;
            target.fadeTime = 0f;
            target.fadeDuration = duration;
            target.removeWhenFaded = remove;
            if (duration <= 0f) EndFade(target);
        }

        void EndFade(CameraTarget target)
        {
            target.influenceH = target.toH;
            target.influenceV = target.toV;
            target.fadeDuration = 0f;
            if (target.removeWhenFaded) CameraTargets.Remove(target);
        }

        void Update()
        {
            foreach (CameraTarget target in CameraTargets.ToArray())
            {
                if (target.fadeDuration <= 0f) continue;
                target.fadeTime += Time.deltaTime;
                float t = target.fadeTime / target.fadeDuration;
                target.influenceH = Mathf.Lerp(target.fromH, target.toH, t);
                target.influenceV = Mathf.Lerp(target.fromV, target.toV, t);
                if (t >= 1f) EndFade(target);
            }
        }

        // The point the targets pull the camera to: their positions weighted by influence, plus the overall offset.
        internal bool FollowPoint(out Vector2 point)
        {
            float sumX = 0f, sumY = 0f, weightH = 0f, weightV = 0f;
            foreach (CameraTarget target in CameraTargets)
            {
                if (target.TargetTransform == null) continue;
                Vector3 p = target.TargetTransform.position;
                sumX += (p.x + target.offset.x) * target.influenceH;
                sumY += (p.y + target.offset.y) * target.influenceV;
                weightH += target.influenceH;
                weightV += target.influenceV;
            }
            Vector2 here = (Vector2)transform.position - appliedInfluence;
            point = new Vector2(weightH > 0f ? sumX / weightH + OverallOffset.x : here.x,
                                weightV > 0f ? sumY / weightV + OverallOffset.y : here.y);
            return weightH > 0f || weightV > 0f;
        }

        void LateUpdate()
        {
            float z = transform.position.z;
            Vector2 at = (Vector2)transform.position - appliedInfluence;
            if (positionOverride.HasValue) at = positionOverride.Value;
            else if (FollowPoint(out Vector2 goal))
            {
                at.x = Follow(at.x, goal.x, ref velocityX, HorizontalFollowSmoothness);
                at.y = Follow(at.y, goal.y, ref velocityY, VerticalFollowSmoothness);
            }
            appliedInfluence = influence;
            influence = Vector2.zero;
            transform.position = new Vector3(at.x + appliedInfluence.x, at.y + appliedInfluence.y, z);
        }

        static float Follow(float from, float to, ref float velocity, float smoothness)
        {
            if (smoothness <= 0f || Time.deltaTime <= 0f) { velocity = 0f; return to; }
            return Mathf.SmoothDamp(from, to, ref velocity, smoothness, float.PositiveInfinity, Time.deltaTime);
        }

        void OnDisable()
        {
            transform.position -= (Vector3)appliedInfluence;
            appliedInfluence = Vector2.zero;
            velocityX = velocityY = 0f;
        }

        void OnDestroy()
        {
            if (instance == this) instance = null;
        }
    }
}
