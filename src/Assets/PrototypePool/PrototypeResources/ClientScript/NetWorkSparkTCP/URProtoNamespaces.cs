// Files import these namespaces of the game's protobuf data and messages, but use nothing from them (the TCP
// messages are in RalbeTia.Models, numbered by Serializer): each keeps only this marker so that the imports resolve.
namespace URProtoData
{
    internal static class NamespaceMarker
    {
    }
}

namespace URProtoDataSerializer
{
    internal static class NamespaceMarker
    {
    }
}

namespace URProto
{
    internal static class NamespaceMarker
    {
    }
}

namespace URunProto
{
    internal static class NamespaceMarker
    {
    }
}
