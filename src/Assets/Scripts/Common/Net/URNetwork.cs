// TaskBarMenu.cs imports the namespace URNetwork, but uses nothing from it: only this marker keeps the import
// resolving.
namespace URNetwork
{
    internal static class NamespaceMarker
    {
    }
}
