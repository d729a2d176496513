// Files import Spark.Component and Spark.Lobby, but use nothing from these namespaces:
// each keeps only this marker so that the imports resolve.
namespace Spark.Component
{
    internal static class NamespaceMarker
    {
    }
}

namespace Spark.Lobby
{
    internal static class NamespaceMarker
    {
    }
}
