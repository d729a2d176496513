// Stand-in for DOTween (DG.Tweening). The scripts import the namespace (5 files) but call nothing from it,
// so it holds only a marker that makes the namespace exist.
namespace DG.Tweening
{
    internal static class NamespaceMarker { }
}
