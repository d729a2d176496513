// Stand-in for HOTween (Holoville.HOTween). The scripts import the namespace (class_Player.cs) but call nothing
// from it, so it holds only a marker that makes the namespace exist.
namespace Holoville.HOTween
{
    internal static class NamespaceMarker { }
}
