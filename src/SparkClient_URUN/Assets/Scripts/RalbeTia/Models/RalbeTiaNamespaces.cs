// Files import these RalbeTia namespaces, but use nothing from them:
// each keeps only this marker so that the imports resolve.
namespace RalbeTia.Utils
{
    internal static class NamespaceMarker
    {
    }
}

namespace RalbeTia.Model
{
    internal static class NamespaceMarker
    {
    }
}

namespace RalbeTia.Manager
{
    internal static class NamespaceMarker
    {
    }
}

namespace RalbeTia.Responses
{
    internal static class NamespaceMarker
    {
    }
}

namespace RalbeTia.ServiceRequest.Request
{
    internal static class NamespaceMarker
    {
    }
}

namespace RalbeTia.ServiceRequest.Response
{
    internal static class NamespaceMarker
    {
    }
}

namespace RalbeTia.REST
{
    internal static class NamespaceMarker
    {
    }
}

namespace RalbeTia.PageParam
{
    internal static class NamespaceMarker
    {
    }
}
