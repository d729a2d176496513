// Stand-in for Unity's 3D colliders, as the UI uses them (NGUI buttons carry a BoxCollider): no 3D physics runs; they keep
// their settings.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
    }
}
