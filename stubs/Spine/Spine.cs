// Stand-in for the Spine runtime (namespace Spine). The scripts import the namespace (class_Player.cs) but call
// nothing from it, so it holds only a marker that makes the namespace exist.
namespace Spine
{
    internal static class NamespaceMarker { }
}
