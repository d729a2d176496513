// TaskBarMenu.cs imports the namespace URNetwork, but nothing of the first commit is left in it: only this marker
// keeps the import resolving.
namespace URNetwork
{
    internal static class NamespaceMarker
    {
    }
}
